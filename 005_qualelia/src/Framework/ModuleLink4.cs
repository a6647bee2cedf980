/*
 * ModuleLink4: the input link of the L2B/S7 CPU and Dig512 modules.
 */
using System;

[Serializable]
public class ModuleLink4 : SignalLink
{
    public ModuleLink4(ModuleBase module, string name, LinkDirection direction)
        : base(module, name, direction)
    {
    }
}
