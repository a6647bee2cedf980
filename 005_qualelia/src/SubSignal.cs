/*
 * A signal that splits its index into a base signal i / 16 and a sub-signal number i % 16; index
 * 37 gives signal 2, sub-signal 5.
 */
using System;
using System.Windows.Forms;

[Serializable]
public class SubSignal : SignalBase, ILabeled
{
	public SubSignal(SignalLink ml, int i)
		: base(ml, i / 16, true)
	{
		signalId.IsSubSignal = true;
		signalId.SubSignalNr = (uint)(i % 16);
	}

	public virtual string ConnectorName
	{
		get
		{
			return "";
		}
	}


}
