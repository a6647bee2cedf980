/*
 * The missing half of CanGatewayModule (the CAN gateway device): its constructor. Two CAN
 * buses, each with baud rate, global timeout and acknowledge; the generic CAN modules on it
 * are its sub modules.
 */
using System;
using System.Collections.Generic;
using qualelia.IoConfiguration;

public partial class CanGatewayModule
{
    public CanGatewayModule(IoConfig config)
        : base(config, DeviceType.CanDevice)
    {
        autoUpload = true;
        ipAddress = string.Empty;
        subModules = new List<ModuleBase>();
        baudRates = new int[] { (int)CanBaudrate.BR1000000, (int)CanBaudrate.BR1000000 };
        globalTimeouts = new ushort[] { 10000, 10000 };
        acks = new bool[2];
        cobTimeouts = new List<CCanCobTimeout>();
    }
}
