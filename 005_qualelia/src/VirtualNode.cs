/*
 * Interface node with a single primary VirtualLink at index 0, whose validation always succeeds.
 */
using System;
using System.Collections;

[Serializable()]
public class VirtualNode : InterfaceNode
{
  public VirtualNode(ModuleHost newid, IoConfig parentconfig)
    : base(newid, parentconfig)
  {
    links = new ArrayList(1);
    links.Add(new VirtualLink(0, this));
  }

  public override bool Validate(ValidationContext configForm, bool bCopied)
  {
    return true;
  }
}
