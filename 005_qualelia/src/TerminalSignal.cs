/*
 * A signal built with the base's third argument set to true and bound to the terminal given at
 * construction. Terminal returns that terminal, and TerminalTypeNr is empty at this level.
 */
using System;
using System.Windows.Forms;

using qualelia.Utility;

[Serializable]
public class TerminalSignal : SignalBase, ITerminalSignal
{
	protected ModuleTerminal  terminal;

	public TerminalSignal(SignalLink ml, int i, ModuleTerminal t)
		: base(ml, i, true)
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
