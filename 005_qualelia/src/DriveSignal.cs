/*
 * A signal whose Drive number is its signal number divided by 8, so signal 19 reports drive 2.
 */
using System;
using System.Windows.Forms;

[Serializable]
public class DriveSignal : SignalBase
{
	public DriveSignal(SignalLink ml, int i)
		: base(ml, i, true)
	{
	}

	public int Drive
	//NONVIRTUAL
	{
		get
		{
			int i;

			i = (int)(signalId.SignalNr / 8);
			return i;
		}
	}
}
