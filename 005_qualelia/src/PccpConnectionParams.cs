/*
 * Serializable PCCP connection settings. The constructor sets a 5000 timeout, empty access point
 * and destination, and zero types, rack and slot; PLCNr stays at its default zero.
 */
using System;
using qualelia.Utility;

[Serializable]
public class PccpConnectionParams
{
	public string AccessPoint;
	public int Timeout;
	public int ConnTyp;
	public int ProtType;
	public int PLCNr;
	public string Dest;
	public int Rack;
	public int Slot;

	public PccpConnectionParams()
	{
		this.AccessPoint = string.Empty;
		this.Timeout = 5000;
		this.ConnTyp = 0;
		this.ProtType = 0;
		this.Dest = string.Empty;
		this.Rack = 0;
		this.Slot = 0;
	}
}
