/*
 * The missing half of PaduModule (the PaduSit device): its constructor.
 */
using System;
using System.Collections.Generic;

public partial class PaduModule
{
	public PaduModule(IoConfig config)
		: base(config, DeviceType.PaduSit)
	{
		ipAddress = "192.168.1.1";
		subModules = new List<ModuleBase>();
		devConfig = new DeviceConfig(16);
	}
}
