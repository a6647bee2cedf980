using System;

/// <summary>
/// Represents a single bit of a S7 digital signal.
/// </summary>
[Serializable()]
public partial class S7DigitalSubSignal : S7DigitalSignal, ILabeled
{
    
    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="parent">Parent object of the signal.</param>
    /// <param name="index">Index of the signal.</param>
    public S7DigitalSubSignal(SignalLink parent, int index)
        : base(parent, index / 16)
    {
        this.signalId.IsSubSignal = true;
        this.signalId.SubSignalNr = (uint)(index % 16);
    }

}
