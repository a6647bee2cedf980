/*
 * A bit signal whose input number packs a parent signal index and a sub-signal index from 0 to 15.
 */
using System;
using System.Drawing.Design;

[Serializable()]
public partial class SubSignal2 : BitSignal, ILabeled
{
    /// <summary>
    /// For example, inNr 35 passes input 2 to the base and sets sub-signal 3.
    /// </summary>
    public SubSignal2(SignalLink parent, int inNr, int outNr, int ts)
        : base(parent, inNr / 16, outNr, ts)
	{
		signalId.IsSubSignal = true;
		signalId.SubSignalNr = (uint)(inNr % 16);
	}

    public virtual string ConnectorNameColumn
    {
        // For example, signal 2 gives "02. " followed by the connector name.
        get { return string.Format("{0}. {1}", signalId.SignalNr.ToString("d2"), ConnectorName); }
    }
}
