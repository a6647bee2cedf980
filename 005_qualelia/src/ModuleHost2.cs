/*
 * A primary link that cannot be deleted and starts with an empty module link list.
 */
using qualelia;
using System;
using System.Collections.Generic;

[Serializable]
public class ModuleHost2 : LinkBase
{
	public ModuleHost2 (int InitNr, InterfaceNode Config) : base(InitNr, Config, LinkDirection.Primary)
	{
		moduleLinks = new List<SignalLink>(0);
	}

	public override bool IsDeletable
	{
		get { return false; }
	}
}
