/*
 * The missing half of FobLink: the input link an output link belongs to, the check after its
 * modules changed, and the link's record on the FOB board. The board is a device: its link
 * records live in the FOBF-PCI block of the IO-map stand-in (Module1), one 4-byte record per
 * link pair: [0] status (bit 0: the box sends valid data), [1] message cycle, [2] processor mode,
 * [3] output link in use.
 */
using System;

public partial class FobLink
{
    /// <summary>the input (primary) link of the same number on the board; an input link is its own</summary>
    public FobLink GetLink()
    {
        if (dir == LinkDirection.Primary || itf == null)
            return this;
        return nr < itf.Links.Count ? itf.Links[nr] as FobLink : null;
    }

    /// <summary>a module was added to or removed from the link pair: the configuration changed</summary>
    public void CheckConnections()
    {
        if (itf != null && itf.Config != null)
            itf.Config.ConfigurationXDocumentChanged(true);
    }

    /// <summary>the record of this link (pair) on the board</summary>
    internal unsafe byte* GetLinkRecord()
    {
        int board = itf != null && itf.Id != null ? itf.Id.Instance & 0xF : 0;
        return (byte*)Module1.OntGetFobfPciManual() + (board * 8 + (nr & 7)) * 4;
    }

    /// <summary>resets the link's event mask on the board (clearEvents: drop the status first);
    /// true when the board reports valid data with the mask</summary>
    protected unsafe bool ResetMask(bool clearEvents)
    {
        byte* rec = GetLinkRecord();
        if (clearEvents)
            rec[0] = 0;
        rec[2] = (byte)procMode;
        return (rec[0] & 1) != 0;
    }
}
