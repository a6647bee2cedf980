/*
 * Primary link of an interface node that offers the X-Pact protocols it finds and cannot be
 * deleted.
 */
using System;
using System.Collections.Generic;

[Serializable]
[System.Reflection.Obfuscation(Exclude=true)]
public class XPactModule : LinkBase
{
	public XPactModule(int number, InterfaceNode crate) : base(number, crate, LinkDirection.Primary)
	{
		moduleLinks = new List<SignalLink>(0);
	}

	/// <summary>
	/// Lists XPact, then XPactRfm, each only when IndexOfDeviceType finds it, so the result may be
	/// empty.
	/// </summary>
	public override DeviceType[] GetModuleTypes()
	{
		List<DeviceType> protocols = new List<DeviceType>(2);
		if(this.IndexOfDeviceType(DeviceType.XPact) >= 0)
			protocols.Add(DeviceType.XPact);
		if(this.IndexOfDeviceType(DeviceType.XPactRfm) >= 0)
			protocols.Add(DeviceType.XPactRfm);
		return LinkBase.ToDeviceTypeArray(protocols);
	}

	public override bool IsDeletable
	{
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]get { return false; }
	}
}
