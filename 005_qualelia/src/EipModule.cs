/*
 * A primary link that cannot be deleted and offers the Eip device type only while it holds fewer
 * than 64 module links.
 */
using qualelia;
using System;
using System.Collections.Generic;

[Serializable]
public class EipModule : LinkBase
{
	public EipModule (int InitNr, InterfaceNode Config) : base(InitNr, Config, LinkDirection.Primary)
	{
		moduleLinks = new List<SignalLink>(8);
	}

	public override bool IsDeletable
	{
		get { return false; }
	}

	public override DeviceType[] GetModuleTypes(int nSelector)
	{
		List<DeviceType> deviceTypes = null;
		DeviceType[] deviceTypeArray;
		DeviceType[] deviceTypeArray1 = null;
		// At 63 links the array {Eip} is still returned; at 64 the method returns null.
		if (moduleLinks.Count < 64)
		{
			deviceTypes = new List<DeviceType>(1);
			deviceTypes.Add(DeviceType.Eip);
			deviceTypeArray1 = ToDeviceTypeArray(deviceTypes);
			deviceTypeArray = deviceTypeArray1;
		}
		else
		{
			deviceTypeArray = null;
		}
		return deviceTypeArray;
	}
}
