/*
 * A scaled signal bound to the module terminal passed at construction. Terminal returns that
 * reference, and TerminalTypeNr is empty at this level.
 */
using System;
using System.Windows.Forms;

using qualelia.Utility;

[Serializable]
public class TerminalScaledSignal : ScaledSignal, ITerminalSignal
{


	protected ModuleTerminal  terminal;


	public TerminalScaledSignal(SignalLink ml, int i, ModuleTerminal t)
		: base(ml, i)
	{
		terminal = t;
	}
	public virtual string TerminalTypeNr
	{
		get
		{
			return "";
		}
	}

	public virtual ModuleTerminal Terminal
	{
		get
		{
			ModuleTerminal t;

			t = terminal;
			return t;
		}
	}
}
