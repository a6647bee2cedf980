/*
 * Pairs a protocol's internal name and number with a display name; ToString returns the display
 * name for list display.
 */
using System;

[Serializable]
public class ProtocolChoice
{
	public string Name;
	public string DisplayName;
	public int ProtType;

	public ProtocolChoice(string name, string displayName, int nr)
	{
		this.Name = name;
		this.DisplayName = displayName;
		this.ProtType = nr;
	}
	public override string ToString()
	{
		return this.DisplayName;
	}
}
