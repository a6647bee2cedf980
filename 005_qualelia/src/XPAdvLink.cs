using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;


/// <summary>
/// XPAdvLink
/// Represent one XPressPORT ADV link
/// </summary>
[Serializable]
public class XPAdvLink : LinkBase
{

	/// <summary>
	/// constructor
	/// </summary>
	/// <param name="index">index of the link</param>
	/// <param name="module">parent module</param>
	public XPAdvLink(int index, InterfaceNode module)
		: base(index, module, LinkDirection.Primary)
    {
        moduleLinks = new List<SignalLink>(0);
    } // constructor

	#region properties

    /// <summary>
    /// GetSupportedTypes
	/// </summary>
    public override DeviceType[] GetModuleTypes()
    {
        List<DeviceType> arrX = null;
        DeviceType[] xReturn = null;

        // check if link is already full
        if (this.moduleLinks.Count >= MaxModulesPerLink)
        {
            return null;
        }

        // ok
        arrX = new List<DeviceType>(1);
        arrX.Add(DeviceType.XPAdv);

        // result
        xReturn = LinkBase.ToDeviceTypeArray(arrX);
        return (xReturn);
    } // GetSupportedTypes

	/// <summary>
	/// _Deleted
	/// </summary>
	public override bool IsDeletable
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			return (false);
		}
	} // _Deleted
	
	#endregion 
} // class XPAdvLink
