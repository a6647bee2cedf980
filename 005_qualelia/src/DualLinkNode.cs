/*
 * Interface node with one primary input link and one secondary output link, both at index 0.
 */
using System;
using System.Collections;

[Serializable()]
public class DualLinkNode : InterfaceNode
{
  public DualLinkNode(ModuleHost newid, IoConfig parentconfig)
    : base(newid, parentconfig)
  {
    links = new ArrayList(1);
    links.Add(new ModuleLinkEntry(0, this, LinkDirection.Primary));

    outputLinks = new ArrayList(1);
    outputLinks.Add(new ModuleLinkEntry(0, this, LinkDirection.Secondary));
  }
}
