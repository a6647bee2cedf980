/*
 * Holds the bus, slot, I/O and memory ranges, device id, vendor name and interrupt level of one
 * PCI card as plain serializable fields.
 */
using System;

namespace qualelia.Driver
{
    [Serializable]
    public class PciInfo
    {
        public int BusNr;
        public int SlotNr;
        public int IO_Address;
        public int IO_Length;
        public int Mem_Address;
        public int Mem_Length;
        public Int16 DeviceId;
        public string VendorName;
        public int IrqLevel;

        public PciInfo() { }
    }
}
