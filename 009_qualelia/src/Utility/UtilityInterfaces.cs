using System;

namespace qualelia.Utility
{
  /// <summary>
  /// Callback for discovered network services
  /// </summary>
  public interface IServiceDiscovered
  {
    void ServiceDiscovered(ServiceLocator.HostResponse host);
  }

  /// <summary>
  /// Filter for registry change notifications
  /// </summary>
  [Flags]
  public enum RegChangeNotifyFilter
  {
    Key = 0x1,
    Attribute = 0x2,
    Value = 0x4,
    Security = 0x8
  }

  /// <summary>
  /// Type of a network share
  /// </summary>
  [Flags]
  public enum ShareType
  {
    Disk = 0,
    Printer = 1,
    Device = 2,
    IPC = 3,
    Special = int.MinValue
  }
}
