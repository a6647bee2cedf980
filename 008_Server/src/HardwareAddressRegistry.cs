/*
 * Turns the hardware device map in the local machine registry into a table from board keys such as
 * FOBD0 to PCI bus and slot numbers, and tracks the BoardOk value of each board subkey. The table
 * is static and filled lazily on the first AssignAddresses call. That call then copies bus and
 * slot onto every interface that can take an address and has a matching key. ReadBoardStates
 * compares current BoardOk values with the boardStates table to report changes, and StopMonitoring
 * detaches from the registry monitor.
 */
using qualelia.Logging;
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

// handles adresses for avaiable modules
// triggered by changes in hardware registry
internal partial class HardwareAddressRegistry
{
  protected qualelia.Utility.RegistryMonitor registryMonitor;
  protected Hashtable boardStates;
  /// <summary>
  /// boardNames and boardPrefixes are parallel: the prefix at an index is used for a board whose
  /// description starts with the name at that index, and the last five names all share FOBD.
  /// </summary>
  protected static string[] boardNames;
  protected static string[] boardPrefixes;
  protected static Dictionary<string, DeviceAddress> addressMap;

  static HardwareAddressRegistry()
  {
    HardwareAddressRegistry.boardNames = new string[15]
    {
      "FOB-4i-PCI",
      "FOB-TDC",
      "L2B-PCI",
      "FOB-SD-PCI",
      "Reflective Memory VMIC",
      "FOB-F PCMCIA",
      "Reliance Automax interface SST 5136-RE2-PCI",
      "Alstom Power Conversion DGM200P",
      "Scramnet+ SC150 PCI",
      "Siemens CP1616",
      "FOB-4i-D",
      "FOB-2io-D",
      "FOB-2i-D",
      "FOB-io-D",
      "FOB-io-ExpressCard"
    };
    HardwareAddressRegistry.boardPrefixes = new string[15]
    {
      "FOBFPCI",
      "FOBTDC",
      "L2BPCI",
      "FOBSDPCI",
      "RM",
      "PCMCIA",
      "PCLINK",
      "DGM",
      "SCRAMNET",
      "CP1616",
      "FOBD",
      "FOBD",
      "FOBD",
      "FOBD",
      "FOBD"
    };
  }

  public void StopMonitoring()
  {
    if (this.registryMonitor != null)
    {
      this.registryMonitor.Stop();
      this.registryMonitor.RegChanged -= new EventHandler(this.OnRegistryChanged);
    }
    this.registryMonitor = null;
  }

  public static void AssignAddresses(IoConfig container)
  {
    // The map is loaded once per process; because LoadAddressMap leaves it non-null even after an
    // error, a failed load is not retried and keeps whatever entries were added before the
    // failure.
    if (HardwareAddressRegistry.addressMap == null)
      HardwareAddressRegistry.LoadAddressMap();
    using (List<InterfaceNode>.Enumerator enumerator = container.Interfaces.GetEnumerator())
    {
      if (!enumerator.MoveNext())
        return;
      do
      {
        IAddressAssignable current = enumerator.Current as IAddressAssignable;
        HardwareAddressRegistry.DeviceAddress address;
        // Interfaces without a key in the map keep their current bus and slot.
        if (current != null && HardwareAddressRegistry.addressMap.TryGetValue(current.GetDeviceKey(), out address))
        {
          current.SetBusNumber(address.BusNumber);
          current.SetSlotNumber(address.SlotNumber);
        }
      }
      while (enumerator.MoveNext());
    }
  }

  /// <summary>
  /// Returns whether any board subkey appeared with BoardOk 1 or changed its value since the last
  /// call. boardOk receives the state of the last such board, so with several changes only the
  /// final one is visible. A new board with any other value is stored but not reported, and a
  /// missing value counts as 0.
  /// </summary>
  protected unsafe bool ReadBoardStates(RegistryKey key, bool* boardOk)
  {
    bool changed = false;
    try
    {
      string[] subKeyNames = key.GetSubKeyNames();
      for (int index = 0; index < subKeyNames.Length; ++index)
      {
        int boardState = 0;
        RegistryKey registryKey = key.OpenSubKey(subKeyNames[index]);
        object storedValue = registryKey.GetValue("BoardOk");
        if (storedValue != null)
          boardState = Module1.ToInt32(storedValue);
        registryKey.Close();
        object preValue = this.boardStates[subKeyNames[index]];
        if (preValue == null)
        {
          this.boardStates.Add(subKeyNames[index], boardState);
          if (boardState == 1)
          {
            *boardOk = true;
            changed = true;
          }
        }
        else
        {
          int previousState = Module1.ToInt32(preValue);
          if (previousState != boardState)
          {
            this.boardStates[subKeyNames[index]] = boardState;
            changed = true;
            *boardOk = boardState == 1;
          }
        }
      }
    }
    catch (Exception ex)
    {
      // On a registry error the changes found so far stay in boardStates and are still returned.
      Debug.WriteLine(ex.Message);
    }
    return changed;
  }

  protected static string GetResourceKeyPath()
  {
    // Server 2003, Vista and Windows 7 are tested in that order, and any other version uses the XP
    // key.
    return WindowsVersion.IsServer2003() ? "HARDWARE\\DEVICEMAP\\qualelia_2K3_Resources" : (WindowsVersion.IsVista() ? "HARDWARE\\DEVICEMAP\\qualelia_WLH_Resources" : (WindowsVersion.IsWindows7() ? "HARDWARE\\DEVICEMAP\\qualelia_W7_Resources" : "HARDWARE\\DEVICEMAP\\qualelia_XP_Resources"));
  }

  protected static void LoadAddressMap()
  {
    HardwareAddressRegistry.addressMap = new Dictionary<string, DeviceAddress>();
    try
    {
      int[] boardCounts = new int[HardwareAddressRegistry.boardNames.Length];
      string resourceSubKey = HardwareAddressRegistry.GetResourceKeyPath();
      RegistryKey parent = Registry.LocalMachine.OpenSubKey(resourceSubKey);
      using (parent)
      if (parent != null)
      {
        string[] subKeyNames = parent.GetSubKeyNames();
        // Sorting fixes the numbering order; the comparison is textual, so Pci_10_0 sorts before
        // Pci_2_0.
        Array.Sort<string>(subKeyNames);
        foreach (string subKeyName in subKeyNames)
        {
          string[] parts = subKeyName.Split(new char[1]
          {
            '_'
          });
          // Only names of the form Pci_<bus>_<slot> with two integer parts are used.
          if (parts.Length != 3)
            continue;
          if (parts[0] != "Pci")
            continue;
          int busNumber;
          if (!int.TryParse(parts[1], out busNumber))
            continue;
          int slotNumber;
          if (!int.TryParse(parts[2], out slotNumber))
            continue;
          RegistryKey registryKey = parent.OpenSubKey(subKeyName);
          string description = registryKey.GetValue("DeviceDescription") as string;
          registryKey.Close();
          if (description == null)
            continue;
          string trimmedDescription = description.Trim();
          string key = null;
          for (int index = 0; index < HardwareAddressRegistry.boardNames.Length; ++index)
          {
            if (trimmedDescription.StartsWith(HardwareAddressRegistry.boardNames[index]))
            {
              // IndexOf finds the first index using this prefix, so boards sharing a prefix share
              // one counter: a FOB-2i-D followed by a FOB-io-D become FOBD0 and FOBD1.
              int counter = Array.IndexOf<string>(HardwareAddressRegistry.boardPrefixes, HardwareAddressRegistry.boardPrefixes[index]);
              int boardNumber = boardCounts[counter];
              key = HardwareAddressRegistry.boardPrefixes[index] + boardNumber.ToString();
              ++boardCounts[counter];
              break;
            }
          }
          if (key == null)
            continue;
          HardwareAddressRegistry.addressMap.Add(key, new DeviceAddress(busNumber, slotNumber));
        }
        parent.Close();
      }
    }
    catch (Exception ex)
    {
      qualeliaLogger.DebugFormat("Error occurred when initializing device addresses from hardware registry key: {0}", ex.ToString());
    }
  }

  protected class DeviceAddress
  {
    public int BusNumber;
    public int SlotNumber;

    public DeviceAddress(int busNumber, int slotNumber)
    {
      this.BusNumber = busNumber;
      this.SlotNumber = slotNumber;
    }
  }
}
