/*
 * A signal link with a name and direction, adding nothing beyond the base constructor.
 */
using qualelia;
using System;

[Serializable]
public class NamedModule : SignalLink
{
	public NamedModule (ModuleBase Config, string Name, LinkDirection Direction) : base(Config, Name, Direction)
	{
	}
}
