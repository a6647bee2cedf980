/*
 * Abstract base for a configured interface that owns one list of input links and one list of
 * output links, all LinkBase objects, and maps them to a "PcInterface" XML element. ToXml writes
 * all input links and then all output links into a single Links element. LoadFromXml gives the
 * n-th Link element to the n-th input link and the n-th OutputLink element to the n-th output
 * link, so list order must match element order. Activity checks and bulk switching walk these same
 * lists.
 */
using System;
using System.Collections;
using System.Xml;

[Serializable]
public abstract partial class InterfaceNode : ComponentBase2, IComparable
{
  public string Name;
  protected bool valid;
  protected ModuleHost id;
  protected ArrayList links;
  protected ArrayList outputLinks;
  protected string lastError;
  protected IoConfig config;

  // Property --------------------------------------------------------------
  public IoConfig Config
  {
    get { return config; }
  }
  public ModuleHost Id
  {
    get { return id; }
  }

  // Property --------------------------------------------------------------
  public ArrayList Links
  {
    get { return links; }
  }

  // Property --------------------------------------------------------------
  public int LinkCount
  {
    // Counts input links only; output links are not included.
    get { return links.Count; }
  }

  // Property --------------------------------------------------------------
  public ArrayList OutputLinks
  {
    get { return outputLinks; }
  }

  public LinkBase GetLinkAt(int module)
  {
    // Module numbers are offset by 256 before the lookup, e.g. module 3 asks GetLinkByNumber for
    // 259.
    return GetLinkByNumber(module + 256);   

  }

  // Property --------------------------------------------------------------
  public bool Valid
  {
    get { return valid; }
  }

  // Property --------------------------------------------------------------
  public virtual string LastError
  {
    get { return lastError; }
    set { lastError = value; }
  }

  // Method ----------------------------------------------------------------
  public virtual bool Validate(ValidationContext configForm, bool bCopied)
  {
    // no actions by default
    return true;
  }

  // Property --------------------------------------------------------------
  public virtual bool InUse
  {
    get { return true; }
    set { }
  }

  /// <summary>
  /// Checks input links first, then output links, and returns true at the first link in use.
  /// Returns false when both lists are empty or no link is in use.
  /// </summary>
  public bool HasAnyActiveLink()
  {

    LinkBase inputLink = null, outputLink = null;

    for (int i = 0; i < links.Count; i++)
    {
      inputLink = (LinkBase)links[i];
      if (inputLink.IsInUse())
        return true;
    }

    for (int i = 0; i < outputLinks.Count; i++)
    {
      outputLink = (LinkBase)outputLinks[i];
      if (outputLink.IsInUse())
        return true;
    }

    return false;
  }

  public virtual DeviceType[] GetModuleTypes()
  {
    // Asks only for the primary link direction.
    return GetLinkModuleTypes(LinkDirection.Primary);
  }

  // Method ----------------------------------------------------------------
  // turn all modules on or off
  public virtual void SetLinksActive(bool enable)
  {
    LinkBase lr = null;

    // Only input links are switched; output links keep their state.
    for (int i = 0; i < links.Count; i++)
    {
      lr = (LinkBase)links[i];
      lr.SetActive(enable);
    }
  }

  // XML export ------------------------------------------------------------
  public virtual XmlElement ToXml(XmlDocument xmlDoc, bool bStore)
  {
    XmlElement el = null;
    el = xmlDoc.CreateElement("PcInterface");
    el.SetAttribute("id", "0x" + id.FormatKey("X8"));

    XmlElement nm = xmlDoc.CreateElement("Name");
    nm.InnerText = Name;
    el.AppendChild(nm);

    XmlElement ls = xmlDoc.CreateElement("Links");
    el.AppendChild(ls);

    LinkBase lr = null;
    for (int i = 0; i < links.Count; i++)
    {
      lr = (LinkBase)links[i];
      ls.AppendChild(lr.ToXml(xmlDoc, bStore));
    }

    LinkBase lrOut = null;
    for (int i = 0; i < outputLinks.Count; i++)
    {
      lrOut = (LinkBase)outputLinks[i];
      ls.AppendChild(lrOut.ToXml(xmlDoc, bStore));
    }

    return el;
  }

  public virtual void LoadFromXml(XmlNode nodeParent, int nAppVersion, bool bStore)
  {
    // Name is read only in store mode or when no shared key provider is set; otherwise the current
    // name is kept.
    if (bStore || IoConfig.SharedKeyProvider == null)
      Name = qualelia.Utility.XmlHelper.LoadElementString(nodeParent, "Name");

    XmlElement nodeRoot = nodeParent as XmlElement;
    // GetElementsByTagName searches all descendants, not only direct children.
    XmlNodeList inputLinkList = nodeRoot.GetElementsByTagName("Link");

    for (int i = 0; i < inputLinkList.Count; i++)
    {
      // Link elements beyond the number of existing links are ignored; no new links are created
      // here.
      if (i < links.Count)
      {
        LinkBase link = (LinkBase)links[i];
        link.LoadXml(inputLinkList.Item(i), nAppVersion, bStore);
      }
    }

    XmlNodeList outputLinkList = nodeRoot.GetElementsByTagName("OutputLink");
    for (int i = 0; i < outputLinkList.Count; i++)
    {
      if (i < outputLinks.Count)
      {
        LinkBase link = (LinkBase)outputLinks[i];
        link.LoadXml(outputLinkList.Item(i), nAppVersion, bStore);
      }
    }
    // Outside store mode and with no shared key provider, surplus links are removed so that each
    // list shrinks to its element count. For example, 4 input links and 2 Link elements leave 2
    // input links.
    if (IoConfig.SharedKeyProvider == null && bStore == false)
    {
      if (inputLinkList.Count < links.Count)
        links.RemoveRange(inputLinkList.Count, links.Count - inputLinkList.Count);

      if (outputLinkList.Count < outputLinks.Count)
        outputLinks.RemoveRange(outputLinkList.Count, outputLinks.Count - outputLinkList.Count);
    }
  }

  // Property --------------------------------------------------------------
  protected virtual string DisplayName
  {
    get { return Name; }
  }
}
