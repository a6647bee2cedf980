/*
 * The missing half of IoMap and the native pieces it reaches. The IO map lives in the kernel
 * driver "PdaDrv" and its PCI boards, a device not present here: this stand-in keeps the map in
 * memory (zeroed native blocks), reports no boards (no version record) and keeps the UDP
 * connection locks in a table.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Threading;

public unsafe partial class IoMap
{
    private static readonly Hashtable udpLocks = new Hashtable();

    public IoMap()
    {
        syncRoot = new object();
        nativeHandle = (void*)-1;
        MapPointer = (IoMapLayout*)Module1.ManageIoMap();
    }

    /// <summary>frees the connections this map has locked</summary>
    public void Release(bool all)
    {
        FreeUdpLocks(all);
    }

    private void FreeUdpLocks(bool all)
    {
        lock (udpLocks)
        {
            if (all)
                udpLocks.Clear();
        }
    }

    /// <summary>reads the version record of the driver: no driver, no record</summary>
    private DeviceRecord ReadVersionRecord()
    {
        return null;
    }

    /// <summary>the firmware section of a PCLink card: none without boards</summary>
    private void* GetFirmwareSection(int card)
    {
        return null;
    }

    /// <summary>loads the driver keys stored with the driver service over the defaults</summary>
    private static void LoadDriverKeys()
    {
        Microsoft.Win32.RegistryKey key = null;
        try
        {
            key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Services\\PdaDrv");
            if (key == null)
                return;
            foreach (string name in key.GetValueNames())
            {
                SettingEntry entry = (SettingEntry)settings[name];
                if (entry == null)
                    continue;
                object v = key.GetValue(name);
                if (entry.numeric && v is int)
                    entry.value = (int)v;
                else if (!entry.numeric && v is string)
                    entry.str = (string)v;
            }
        }
        catch (Exception)
        {
        }
        finally
        {
            if (key != null)
                key.Close();
        }
    }

    private static void ClearLastMessage()
    {
        LastMessage = string.Empty;
    }

    /// <summary>locks a UDP source/port for one reader; returns its connection index or -1</summary>
    public int LockUdpConnection(uint sourceAddr, uint portNr, uint multicastAddr, System.Collections.Generic.List<uint> localIps)
    {
        string k = sourceAddr.ToString("X8") + ":" + portNr.ToString() + ":" + multicastAddr.ToString("X8");
        lock (udpLocks)
        {
            if (udpLocks.ContainsKey(k))
                return -1;
            int index = udpLocks.Count;
            if (index >= 64)
                return -1;
            udpLocks[k] = index;
            return index;
        }
    }

    /// <summary>is a board slot of the given kind free: without boards no slot is</summary>
    public bool CheckFreeMask(ConnectionType type, int index)
    {
        return IsPortAvailable(type, index);
    }

    public byte* GetStatusBuffer(int board)
    {
        if (board < 0 || board >= 4)
            return null;
        return GetStatusBuffer();
    }

    // Port I/O of the PCLink boards (ports 0..3 of each board). No board answers here: the
    // stand-in keeps the written registers and reads them back (0 until written).
    private static readonly byte[,] ports = new byte[5, 4];

    /// <summary>writes a port register of a board</summary>
    public void WritePort(ushort board, ushort port, byte value)
    {
        lock (ports)
            ports[board, port & 3] = value;
    }

    /// <summary>reads a port register of a board</summary>
    public byte ReadPort(ushort board, ushort port)
    {
        lock (ports)
            return ports[board, port & 3];
    }

    // Configuration registers of the boards in the bus slots (e.g. the PLX bridge's EEPROM
    // control at 0x84/0x88), kept like the ports.
    private static readonly System.Collections.Generic.Dictionary<long, uint> slotRegisters = new System.Collections.Generic.Dictionary<long, uint>();

    /// <summary>reads a 32 bit configuration register of the board in the slot</summary>
    public uint ReadSlotRegister(uint slot, int register)
    {
        uint value;
        lock (slotRegisters)
            slotRegisters.TryGetValue(((long)slot << 32) | (uint)register, out value);
        return value;
    }

    /// <summary>writes a 32 bit configuration register of the board in the slot</summary>
    public void WriteSlotRegister(uint slot, int register, uint value)
    {
        lock (slotRegisters)
            slotRegisters[((long)slot << 32) | (uint)register] = value;
    }
}

/// <summary>stand-in of the native driver interface: the map's buffers in zeroed memory</summary>
internal static unsafe class Module1
{
    private const int BlockSize = 0x10000;
    private static readonly IntPtr[] blocks = new IntPtr[8];
    private static readonly object sync = new object();

    private static byte* Block(int i)
    {
        lock (sync)
        {
            if (blocks[i] == IntPtr.Zero)
            {
                blocks[i] = Marshal.AllocHGlobal(BlockSize);
                byte* p = (byte*)blocks[i];
                for (int k = 0; k < BlockSize; k++)
                    p[k] = 0;
            }
            return (byte*)blocks[i];
        }
    }

    public static void* ManageIoMap() { return Block(0); }
    public static void UnmanageIoMap(void* map) { }
    public static ConfigTable* OntGetFdaV36Manual() { return (ConfigTable*)Block(1); }
    public static ChannelTable* OntGetFobfPciManual() { return (ChannelTable*)Block(2); }
    public static byte* OntGetL2bPciManual() { return Block(3); }
    public static byte* OntGetRe2Manual() { return Block(4); }
    public static byte* OntGetPcLinkManual() { return Block(5); }
    public static DescriptorTable* OntGetCiplinkSnmpManual() { return (DescriptorTable*)Block(6); }
    public static byte* OntGetFreewareManual() { return Block(7); }

    /// <summary>waits the given number of milliseconds</summary>
    public static void Sleep(uint ms)
    {
        Thread.Sleep((int)ms);
    }

    /// <summary>true when the configuration table's link mode byte says real values</summary>
    public static bool InByteRange(ConfigTable* table)
    {
        return (*(byte*)table & 1) != 0;
    }
}

[StructLayout(LayoutKind.Sequential, Size = 48)]
public struct IoMapLayout
{
}

[StructLayout(LayoutKind.Sequential, Size = 86)]
public struct NativeHeader
{
}

[StructLayout(LayoutKind.Sequential, Size = 256)]
public struct ConfigTable
{
}

[StructLayout(LayoutKind.Sequential, Size = 256)]
public struct ChannelTable
{
}

[StructLayout(LayoutKind.Sequential, Size = 256)]
public struct DescriptorTable
{
}

[StructLayout(LayoutKind.Sequential, Size = 64)]
public struct FirmwareSection
{
}

/// <summary>holds a lock for the lifetime of a using block</summary>
public sealed class ScopeGuard : IDisposable
{
    private object lockObject;

    public ScopeGuard(object lockObject)
    {
        this.lockObject = lockObject;
        Monitor.Enter(lockObject);
    }

    public void Dispose()
    {
        if (lockObject != null)
        {
            Monitor.Exit(lockObject);
            lockObject = null;
        }
    }
}

/// <summary>HPCi time-of-day (TOC) settings of the IO configuration</summary>
[Serializable]
public class TocSettings
{
    public bool TimeSync;

    public void LoadDefault()
    {
        TimeSync = false;
    }
}

namespace qualelia.Capture
{
    /// <summary>defaults of the capture servers: ports, service id and discovery address
    /// (appSettings "CaptureDiscoveryAddress"/"CaptureDiscoveryPort"; default this machine)</summary>
    public static class CaptureServerDefaults
    {
        public const int PortNr = 9119;
        public const int PdaDataPortNr = 9120;
        public static readonly System.Guid ServerGuid = new System.Guid("6f1d2c44-8a3b-4e57-9c2d-3b7e5a1f0c21");

        public static System.Net.IPAddress GroupAddress
        {
            get
            {
                string s = System.Configuration.ConfigurationManager.AppSettings["CaptureDiscoveryAddress"];
                System.Net.IPAddress a;
                return (s != null && System.Net.IPAddress.TryParse(s, out a)) ? a : System.Net.IPAddress.Loopback;
            }
        }

        public static int GroupServerPort
        {
            get
            {
                string s = System.Configuration.ConfigurationManager.AppSettings["CaptureDiscoveryPort"];
                int p;
                return (s != null && int.TryParse(s, out p)) ? p : 12801;
            }
        }
    }
}
