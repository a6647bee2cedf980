/*
 * A signal whose Slave number is its signal number divided by 32, so signal 70 reports slave 2.
 */
using System;
using System.Windows.Forms;

[Serializable]
public class SlaveSignal : SignalBase
{
	public SlaveSignal(SignalLink ml, int i)
		: base(ml, i, true)
	{
	}

	public int Slave
	//NONVIRTUAL
	{
		get
		{
			int i;

			i = (int)(signalId.SignalNr / 32);
			return i;
		}
	}
}
