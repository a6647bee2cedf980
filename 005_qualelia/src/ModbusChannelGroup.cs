/*
 * Modbus channel group that lists four Modbus data types, ordered by LinkBase.SortTypes, while
 * fewer than 64 module links exist.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

[Serializable]
public class ModbusChannelGroup : ModuleLinkBase
{
	public ModbusChannelGroup(int moduleNr, InterfaceNode node)
		: base(moduleNr, node)
	{
	}

	public override DeviceType[] GetModuleTypes()
	{
		List<DeviceType> list = null;
		// At 63 links the sorted list is still returned, but at 64 or more the caller gets null
		// rather than an empty array.
		if (moduleLinks.Count >= 64)
		{
			return null;
		}
		list = new List<DeviceType>(4);
		list.Add(DeviceType.Modbus_Int);
		list.Add(DeviceType.Modbus_Real);
		list.Add(DeviceType.Modbus_Dig512);
		list.Add(DeviceType.Modbus_Gen);
		return LinkBase.SortTypes(list);
	}
}
