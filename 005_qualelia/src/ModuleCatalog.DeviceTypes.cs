/*
 * The missing half of ModuleCatalog: the catalog entry of a device type by its number.
 */
using System;

public partial class ModuleCatalog
{
	public static readonly DeviceTypeTable deviceTypes = new DeviceTypeTable();

	public class DeviceTypeTable
	{
		/// <summary>the entry of the device type in the current catalog, null if it has none</summary>
		public ModuleInfo this[int type]
		{
			get
			{
				foreach (ModuleInfo info in Modules)
					if ((int)info.Type == type)
						return info;
				return null;
			}
		}
	}
}
