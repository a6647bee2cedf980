/*
 * ModuleLinkEntry2: the placeholder module of an empty position on a link; its one module link
 * (no signals) holds the position until a real module takes it.
 */
using System;

[Serializable]
public class ModuleLinkEntry2 : ModuleBase
{
    public ModuleLinkEntry2(int position, LinkDirection direction)
        : base(DeviceType.Dummy)
    {
        moduleNr = -1 - position;
        name = Localizer.GetString("EmptySlot");
        links = new SignalLink[] { new SignalLink(this, name, direction) };
    }

    public override bool IsDeleted
    {
        get { return true; }
    }
}
