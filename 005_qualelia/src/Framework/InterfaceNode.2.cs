/*
 * The missing half of InterfaceNode: its constructor and the link helpers InterfaceNode.cs calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public abstract partial class InterfaceNode
{
  protected InterfaceNode(ModuleHost id, IoConfig config)
  {
    this.id = id;
    this.config = config;
    this.valid = true;
    this.lastError = string.Empty;
    this.Name = id != null ? id.ToString() : string.Empty;
    this.links = new ArrayList();
    this.outputLinks = new ArrayList();
  }

  /// <summary>link by number: input links from 256 up, output links from 512 up</summary>
  protected LinkBase h(int nr)
  {
    ArrayList list = nr >= 512 ? outputLinks : links;
    int index = nr >= 512 ? nr - 512 : nr - 256;
    if (index < 0 || index >= list.Count)
      return null;
    return (LinkBase)list[index];
  }

  /// <summary>all module types that the links of one direction accept</summary>
  protected DeviceType[] a(LinkDirection direction)
  {
    List<DeviceType> result = new List<DeviceType>();
    ArrayList list = direction == LinkDirection.Primary ? links : outputLinks;
    foreach (LinkBase link in list)
    {
      DeviceType[] types = link.GetModuleTypes();
      if (types == null)
        continue;
      foreach (DeviceType t in types)
        if (!result.Contains(t))
          result.Add(t);
    }
    return result.ToArray();
  }

  /// <summary>may the user remove this interface: only while one of its links holds modules</summary>
  public virtual bool UserCanDeleteModule()
  {
    foreach (LinkBase link in links)
      if (link.moduleLinks.Count > 0)
        return true;
    foreach (LinkBase link in outputLinks)
      if (link.moduleLinks.Count > 0)
        return true;
    return false;
  }

  public int CompareTo(object obj)
  {
    return id.CompareTo(((InterfaceNode)obj).id);
  }

  public override string ToString()
  {
    return DisplayName;
  }
}
