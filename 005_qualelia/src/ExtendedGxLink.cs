/*
 * A component labelled "GX" with a caller-given link count; its GetValue passes straight through
 * to the base.
 */
using System;
using System.Windows.Forms;

[Serializable()]
public class ExtendedGxLink : ComponentBase
{
    public ExtendedGxLink(ModuleHost host, IoConfig config, int nLinks)
        : base(host, config, "GX", nLinks)
    {
    }

    public override Int32 GetValue(bool flag)
    {
        return base.GetValue(flag);
    }
}
