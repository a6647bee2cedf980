/*
 * Gives a digital signal an identifier of 16 bits per signal number, so i = 35 becomes signal 2,
 * sub-signal 3.
 */
using System;

[Serializable]
public class DpDigital512Signal : DigitalSignal7, ILabeled
{
	public DpDigital512Signal(SignalLink link, int i)
		:base(link, i)
	{
		signalId.SignalNr = (uint)(i / 16);
		signalId.IsSubSignal = true;
		signalId.SubSignalNr = (uint)(i % 16);
	}

	public virtual string ConnectorName { get { return null; } }
}
