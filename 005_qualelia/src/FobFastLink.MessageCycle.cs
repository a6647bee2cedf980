/*
 * The rest of FobFastLink: switching the link's message cycle on the board and probing for
 * data (the board record of FobLink.GetLinkRecord on the IO-map stand-in).
 */
using System;

public partial class FobFastLink
{
    /// <summary>switches the board's link to the given message cycle; keep makes it the link's mode</summary>
    public unsafe void SetFob(MessageCycleTime mode, bool keep)
    {
        GetLinkRecord()[1] = (byte)mode;
        if (keep)
            fastMode = mode;
    }

    /// <summary>switches to the given message cycle and keeps it</summary>
    public void SetFob(MessageCycleTime mode)
    {
        SetFob(mode, true);
    }

    /// <summary>does the box on the link send valid data in the current cycle</summary>
    protected unsafe bool CheckBoxForData()
    {
        return (GetLinkRecord()[0] & 1) != 0;
    }

    /// <summary>must the other fast cycles be tried: only for a fast device (a Fox32 container) on the link</summary>
    protected bool HaveToFobFast()
    {
        return moduleLinks.Count > 0 && moduleLinks[0] is LinkContainer;
    }
}
