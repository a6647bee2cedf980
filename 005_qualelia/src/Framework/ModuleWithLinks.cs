/*
 * ModuleWithLinks: a module whose digital signals are bits of 16- or 32-bit words (bUse32bitMasks)
 * after its analog values; ResetRegion sets the memory region of its links.
 */
using System;

[Serializable]
public abstract class ModuleWithLinks : ModuleBase
{
    protected bool bUse32bitMasks;

    protected ModuleWithLinks(IoConfig config, DeviceType type)
        : base(config, type)
    {
    }

    public virtual void ResetRegion()
    {
        foreach (SignalLink link in links)
            if (link != null)
                link.SetDefaultRegion();
    }

    /// <summary>analog values 4 bytes each, then the digital words; bit i of word i / bits</summary>
    public override void UpdateSignalOffsets()
    {
        ResetRegion();
        int bits = bUse32bitMasks ? 32 : 16;
        foreach (SignalLink link in links)
        {
            if (link == null)
                continue;
            int offset = 0;
            foreach (SignalBase s in link.Analog)
            {
                s.offset = offset;
                offset += 4;
            }
            for (int i = 0; i < link.Digital.Length; i++)
            {
                link.Digital[i].offset = offset + (i / bits) * (bits / 8);
                link.Digital[i].mask = 1 << (i % bits);
            }
        }
    }
}
