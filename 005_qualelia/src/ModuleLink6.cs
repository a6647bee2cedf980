/*
 * A primary signal link that, after the base Apply, offers its index as module index to its
 * AnalogModule when that module has none yet.
 */
using System;

[Serializable]
public class ModuleLink6 : SignalLink
{
#region Constructors

    public ModuleLink6(ModuleBase mod, string loc, LinkDirection region)
        : base(mod, loc, region)
    {
    }
#endregion

    public override void Apply(LinkBase link, int index)
    {
        base.Apply(link, index);
        if (this.link != null)
            ((AnalogModule)module).SetModuleIndexIfUnset(index);
    }
}
