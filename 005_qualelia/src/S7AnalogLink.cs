/*
 * A primary link offering the two S7 analog device types, TCP and PCCP, until sixteen modules are
 * attached. Enabled always reports false.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

[Serializable]
public class S7AnalogLink : LinkBase
{
    #region constructors

	public S7AnalogLink(int nr, InterfaceNode mcs)
		: base(nr, mcs, LinkDirection.Primary)
	{
		moduleLinks = new List<SignalLink>(4);
	}
	#endregion

	#region hw config main members

	public override DeviceType[] GetModuleTypes(int nr)
	{
		// With 16 or more modules attached, null is returned and no further type is offered.
		if (moduleLinks.Count >= 16)
			return null;

		List<DeviceType> modules = new List<DeviceType>(2);
		modules.Add(DeviceType.S7AnaTcp);
		modules.Add(DeviceType.S7AnaPCCP);
		return ToDeviceTypeArray(modules);
	}

	public override bool Enabled
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get { return false; }
	}
	#endregion
}
