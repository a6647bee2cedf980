using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;


/// <summary>
/// DpmsLink
/// Represents one D-PMS link 
/// </summary>
[Serializable]
public class DpmsLink : FobLinkItem, ComponentBase2
{
	#region ### constructors ###
	#region  constructors

	/// <summary>
	/// constructor
	/// </summary>
	/// <param name="_module"></param>
	/// <param name="_name"></param>
	/// <param name="_direction"></param>
	public DpmsLink(ModuleBase _module, string _name, LinkDirection _direction)
        : base(_module, _name, _direction)
	{
	} // constructor

	#endregion constructors
	#endregion ### constructors ###

	#region ### methods ###

	/// <summary>
	/// IsInternalLink
	/// Returns true if the given link is a CPU link
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool IsInternalLink(SignalLink link, ref string message)
	{
		return (link is CpuLink);
	} // IsInternalLink

	/// <summary>
	/// CanAttachLink
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool CanAttachLink(SignalLink link)
	{
		ModuleBase linkModule = link.module;
		return (((DpSnifferModule)module).CanApply(linkModule));
	} // CanAttachLink

	#region static/initializing methods

	/// <summary>
	/// GetSupportedTypes
	/// Returns all possible modules types, which can be assigned a link
	/// </summary>
	/// <returns></returns>
    public virtual DeviceType[] GetSupportedTypes()
    {
        List<DeviceType> arrX = null;
		DeviceType[] xReturn = null;

		// ok
        arrX = new List<DeviceType>(1);
        arrX.Add(DeviceType.DpmsGen);
        arrX.Add(DeviceType.DpmsDig512);
        arrX.Add(DeviceType.DpmsS7Req);
        arrX.Add(DeviceType.DpmsS7ReqDig512);
        arrX.Add(DeviceType.FM458OnDPMS);
        arrX.Add(DeviceType.TDCOnDPMS);
      
        // result
        xReturn = LinkBase.ToDeviceTypeArray(arrX);
		return (xReturn);
	} // GetSupportedTypes

	#endregion static/initializing methods

	/// <summary>
	/// CanDetachLink
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool CanDetachLink(SignalLink link)
	{
		ModuleBase linkModule = link.module;
		return (((DpSnifferModule)module).CanRevert(linkModule));
	} // CanDetachLink

	#endregion ### methods ###
} // class DpmsLink
