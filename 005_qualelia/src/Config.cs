/*
 * Two serializable signal classes, one analog and one bit-based, add no behaviour of their own and
 * only pass their link and index to their base classes.
 */
using System;

[Serializable]
public class SymbolAnalogSignal : PcLinkSymbolSignal, IRegisterSignal
{
    public SymbolAnalogSignal(SignalLink link, int index) : base(link, index) { }
}
    
[Serializable]
public class SymbolDigitalSignal : PcLinkBitSignal, IRegisterSignal
{
    public SymbolDigitalSignal(SignalLink link, int index) : base(link, index) { }
}
