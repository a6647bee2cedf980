/*
 * The rest of FobDevice2 (the FOB-D board): start/stop with the acquisition and the clearing of
 * its links. The board is a device; without it the board is started and stopped in name only.
 */
using System;

public partial class FobDevice2
{
    [NonSerialized]
    private bool started;

    public void Start()
    {
        started = true;
    }

    public void Stop()
    {
        started = false;
    }

    /// <summary>takes the modules off the input links (all: also off the output links)</summary>
    protected void RemoveLinkModules(ValidationContext context, bool all)
    {
        foreach (LinkBase link in links)
            foreach (SignalLink ml in link.moduleLinks.ToArray())
                if (ml.module != null && !(ml.module is ModuleLinkEntry2))
                    link.RemoveModule(ml);
        if (all)
            foreach (LinkBase link in outputLinks)
                foreach (SignalLink ml in link.moduleLinks.ToArray())
                    link.RemoveModule(ml);
    }
}
