/*
 * The rest of FobPciBoard: the board's FOB mode handed to the board with the link bitmask, and
 * reading back the board kind (X board with fast links, M support) that ToXml writes.
 */
using System;
using System.Xml;
using qualelia.Utility;

public partial class FobPciBoard
{
    /// <summary>hands each link's processor mode (fast links: their message cycle) to the board;
    /// complete: also the output links</summary>
    protected unsafe void SetFobMode(bool complete)
    {
        foreach (LinkBase l in links)
        {
            FobLink fob = l as FobLink;
            if (fob == null)
                continue;
            byte* rec = fob.GetLinkRecord();
            FobFastLink fast = fob as FobFastLink;
            rec[2] = (byte)(fast != null ? FobProcessorMode.FOBFAST_Mode : fob.ProcessorMode);
            if (fast != null)
                rec[1] = (byte)fast.FastMode;
        }
        if (complete)
            foreach (LinkBase l in outputLinks)
            {
                FobLink fob = l as FobLink;
                if (fob != null)
                    fob.GetLinkRecord()[3] = (byte)(fob.IsBitmaskSet() ? 0 : 1);
            }
    }

    public override void LoadFromXml(XmlNode nodeParent, int nAppVersion, bool bStore)
    {
        if (XmlHelper.LoadElementString(nodeParent, "IsFobXBoard", "0") == "1")
            ConfigureXBoard();
        else if (XmlHelper.LoadElementString(nodeParent, "IsFobMSupported", "0") == "1")
            ConfigureMSupported();
        base.LoadFromXml(nodeParent, nAppVersion, bStore);
    }
}
