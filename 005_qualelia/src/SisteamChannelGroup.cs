/*
 * Sisteam channel group that returns its Int, Real and Gen data types through LinkBase.SortTypes
 * while fewer than 64 module links exist.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

[Serializable]
public class SisteamChannelGroup : ModuleLinkBase
{
	public SisteamChannelGroup(int moduleNr, InterfaceNode node)
		: base(moduleNr, node)
	{
	}

	public override DeviceType[] GetModuleTypes()
	{
		List<DeviceType> list = null;
		// With 64 or more moduleLinks the method returns null before any list is built.
		if (moduleLinks.Count >= 64)
		{
			return null;
		}
		list = new List<DeviceType>(2);
		list.Add(DeviceType.Sisteam_Int);
		list.Add(DeviceType.Sisteam_Real);
		list.Add(DeviceType.Sisteam_Gen);
		return LinkBase.SortTypes(list);
	}
}
