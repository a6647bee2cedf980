/*
 * A primary link that accepts only raw-Ethernet devices and reports a fixed timebase of 43.
 */
using System;
using System.Collections.Generic;
using qualelia.Utility;
using qualelia.IoConfiguration;


[Serializable]
public class RawEthernetLink : LinkBase
{
    #region constructors

	public RawEthernetLink(int nr, InterfaceNode mcs)
		: base(nr, mcs, LinkDirection.Primary)
	{
		moduleLinks = new List<SignalLink>(3);
	}
	#endregion

	#region hw config main members

	public override int Timebase
	{
		get { return 43; }
	}

	public override DeviceType[] GetModuleTypes(int nr)
	{
		List<DeviceType> modules = null;
		DeviceType[] result;
		DeviceType[] res = null;
		// Once MaxModulesPerLink modules are attached, null is returned and no device type is
		// offered. Otherwise the only choice is RawEth.
		if (moduleLinks.Count >= MaxModulesPerLink)
		{
			result = null;
		}
		else
		{
			modules = new List<DeviceType>(1);
			modules.Add(DeviceType.RawEth);
			res = ToDeviceTypeArray(modules);
			result = res;
		}
		return result;
	}
	#endregion

}
