/*
 * Represents a FOB PCI board whose constructor creates up to four pairs of a primary FobLink and a
 * FobOutputLink2, unless IsFixed is true. ConfigureMSupported and ConfigureXBoard later switch the
 * board variant by setting flags and the name. The X variant also replaces all links with four
 * FobFastLink instances and drops the output links. ToXml records both flags as 0/1 elements
 * placed before the Links child.
 */
using System;
using System.Xml;
using System.Collections;

[Serializable]
public partial class FobPciBoard : ComponentBase
{
    protected bool bFobXBoard = false;  // 1pc X board installed into this fob slot?
    protected bool bFobMSupported = false;  // m-type supported?

    #region constructors
    public FobPciBoard(ModuleHost host, IoConfig ioConfig, int nLinks)
        : base(host, ioConfig, "FOBFPCI", nLinks)
    {
        this.links = new ArrayList(4);

        this.bFobXBoard = false;
        this.bFobMSupported = false;

        if (!IsFixed())
        {
            // Any count outside 0 to 4, negatives included, becomes 4; the base constructor has
            // already received the original nLinks.
            if (nLinks < 0 || nLinks > 4)
                nLinks = 4;
            for (int i = 0; i < nLinks; i++)
            {
                this.links.Add(new FobLink(i, this, LinkDirection.Primary));
                this.outputLinks.Add(new FobOutputLink2(i, this));
            }
        }
    }
    #endregion


    #region Property
    public override int GetValue(bool complete)
    {
        // The base value is taken before SetFobMode runs and is returned unchanged; SetFobMode
        // gets the same complete flag.
        int bitmask = base.GetValue(complete);
        SetFobMode(complete);

        return bitmask;
    }

    public void ConfigureMSupported()
    {
        bFobXBoard = false;
        bFobMSupported = true;
        this.Name = "qualeliaFOB-4io-S";
    }

    /// <summary>
    /// Existing links and output links are discarded, so settings made on them earlier are lost.
    /// bFobMSupported is left as it was.
    /// </summary>
    public void ConfigureXBoard()
    {
        bFobXBoard = true;
        links.Clear();
        outputLinks.Clear();
        for (int i = 0; i < 4; i++)
        {
            links.Add(new FobFastLink(i, this, LinkDirection.Primary));
        }
        this.Name = "qualeliaFOB-4i-X";
    }

    public bool IsFobXBoard
    {
        get { return bFobXBoard; }
    }

    /// <summary>
    /// True as soon as any link is a FobFastLink, which after ConfigureXBoard holds for all four.
    /// </summary>
    public bool IsFob1232
    {
        get 
        {
            for (int i=0; i < links.Count; i++)
            {
                if (links[i] is FobFastLink)
                    return true;
            }
            return false;
        }
    }

    public bool IsFobMSupported
    {
        get { return bFobMSupported; }
    }
    #endregion // Properties

    #region XML
    public override XmlElement ToXml(XmlDocument doc, bool forStorage)
    {
        XmlElement node = null;

        XmlElement ele, ele2 = null;
        XmlNode before = null;

        node = base.ToXml(doc, forStorage);

        // If no Links child exists, before is null and InsertBefore appends the new elements at
        // the end.
        before = node.SelectSingleNode("child::Links");

        // <IsFobMSupported>
        ele = doc.CreateElement("IsFobMSupported");

        ele.InnerText = this.bFobMSupported ? "1" : "0";
        node.InsertBefore(ele, before);

        // <IsFobXBoard>
        ele2 = doc.CreateElement("IsFobXBoard");

        ele2.InnerText = this.bFobXBoard ? "1" : "0";
        node.InsertBefore(ele2, before);

        return node;
    }


    protected override string ModeNodeName
    {
        get { return "qualeliaFOB-F"; }
    }
    #endregion
}
