/*
 * VIP channel group that offers three VIP data types through LinkBase.SortTypes, or null once
 * moduleLinks reaches 64 entries.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

[Serializable]
public class VipChannelGroup : ModuleLinkBase
{
	public VipChannelGroup(int moduleNr, InterfaceNode node)
		: base(moduleNr, node)
	{
	}

	public override DeviceType[] GetModuleTypes()
	{
		List<DeviceType> list = null;
		// Callers must handle a null result here, because no empty array is ever returned.
		if (moduleLinks.Count >= 64)
		{
			return null;
		}
		list = new List<DeviceType>(3);
		list.Add(DeviceType.Vip_Int);
		list.Add(DeviceType.Vip_Real);
		list.Add(DeviceType.Vip_Gen);
		return LinkBase.SortTypes(list);
	}
}
