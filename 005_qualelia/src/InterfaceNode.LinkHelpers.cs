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
  protected LinkBase GetLinkByNumber(int nr)
  {
    ArrayList list = nr >= 512 ? outputLinks : links;
    int index = nr >= 512 ? nr - 512 : nr - 256;
    if (index < 0 || index >= list.Count)
      return null;
    return (LinkBase)list[index];
  }

  /// <summary>all module types that the links of one direction accept</summary>
  protected DeviceType[] GetLinkModuleTypes(LinkDirection direction)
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

  public virtual bool DmaSupported
  {
    get { return false; }
  }

  public virtual bool Used
  {
    get { return HasAnyActiveLink(); }
    set { }
  }

  /// <summary>bit i set: input link i is active; complete adds the output links from bit 16</summary>
  public virtual int GetValue(bool complete)
  {
    int mask = 0;
    for (int i = 0; i < links.Count && i < 16; i++)
      if (((LinkBase)links[i]).IsInUse())
        mask |= 1 << i;
    if (complete)
      for (int i = 0; i < outputLinks.Count && i < 16; i++)
        if (((LinkBase)outputLinks[i]).IsInUse())
          mask |= 1 << (i + 16);
    return mask;
  }

  public virtual bool IsReady()
  {
    return valid;
  }

  public virtual void Reset()
  {
    lastError = string.Empty;
  }



  public virtual bool IsFixedBoard
  {
    get { return false; }
  }

  public virtual int ImageIndex
  {
    get { return 0; }
  }

  protected virtual string DefaultName
  {
    get { return Name; }
  }

  public virtual bool HasLinkError()
  {
    foreach (LinkBase link in links)
      foreach (SignalLink ml in link.moduleLinks)
        if (!string.IsNullOrEmpty(ml.Error))
          return true;
    return false;
  }

  /// <summary>removes a link with its modules; bRenumber numbers the remaining links anew</summary>
  public virtual void RemoveLink(LinkBase link, bool bRenumber)
  {
    foreach (SignalLink ml in link.moduleLinks.ToArray())
      link.RemoveModule(ml);
    links.Remove(link);
    outputLinks.Remove(link);
    if (bRenumber)
    {
      for (int i = 0; i < links.Count; i++)
        ((LinkBase)links[i]).Renumber(i);
      for (int i = 0; i < outputLinks.Count; i++)
        ((LinkBase)outputLinks[i]).Renumber(i);
    }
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
