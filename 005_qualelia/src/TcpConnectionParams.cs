/*
 * Serializable TCP connection settings: a 5000 timeout, type 0, rack and slot 0, and a preset
 * dotted IPv4 destination.
 */
using System;
using qualelia.Utility;
using qualelia.IoConfiguration;

[Serializable]
public class TcpConnectionParams
{
	public int Timeout;
	public int ConnTyp;
	public string Dest;
	public int Rack;
	public int Slot;

	public TcpConnectionParams()
	{
		Timeout = 5000;
		ConnTyp = 0;
		Dest = "192.168.123.001";
		Rack = 0;
		Slot = 0;
	}
}
