/*
 * Rest of DeviceDetectionWindow: registers the window for device arrival/removal messages of all
 * device interface classes (user32 RegisterDeviceNotification).
 */
using System;
using System.Runtime.InteropServices;

internal partial class DeviceDetectionWindow
{
  /// <summary>
  /// Handle returned by RegisterDeviceNotificationNative. IntPtr.Zero means nothing is registered:
  /// UnregisterDeviceNotification checks for it and resets to it, so a second unregister call does
  /// nothing.
  /// </summary>
  private IntPtr notificationHandle;

  /// <summary>
  /// Sequential layout matches the native device-interface broadcast header. Size must hold the
  /// marshalled size of this struct before the struct is passed to the native call.
  /// </summary>
  [StructLayout(LayoutKind.Sequential)]
  private struct DeviceBroadcastInterface
  {
    public int Size;
    public int DeviceType;
    public int Reserved;
    public Guid ClassGuid;
    public short Name;
  }

  private const int DBT_DEVTYP_DEVICEINTERFACE = 5;
  private const int DEVICE_NOTIFY_WINDOW_HANDLE = 0;
  private const int DEVICE_NOTIFY_ALL_INTERFACE_CLASSES = 4;

  [DllImport("user32.dll", EntryPoint = "RegisterDeviceNotificationW", SetLastError = true)]
  private static extern IntPtr RegisterDeviceNotificationNative(IntPtr recipient, ref DeviceBroadcastInterface filter, int flags);

  [DllImport("user32.dll", EntryPoint = "UnregisterDeviceNotification", SetLastError = true)]
  private static extern bool UnregisterDeviceNotificationNative(IntPtr handle);

  private void RegisterDeviceNotification()
  {
    DeviceBroadcastInterface filter = new DeviceBroadcastInterface();
    filter.Size = Marshal.SizeOf(typeof(DeviceBroadcastInterface));
    filter.DeviceType = DBT_DEVTYP_DEVICEINTERFACE;
    // With DEVICE_NOTIFY_ALL_INTERFACE_CLASSES the window receives arrivals and removals of every
    // interface class, so ClassGuid is left empty. A failed registration returns IntPtr.Zero, and
    // that value turns unregistering into a no-op.
    notificationHandle = RegisterDeviceNotificationNative(this.Handle, ref filter, DEVICE_NOTIFY_WINDOW_HANDLE | DEVICE_NOTIFY_ALL_INTERFACE_CLASSES);
  }

  private void UnregisterDeviceNotification()
  {
    if (notificationHandle != IntPtr.Zero)
    {
      UnregisterDeviceNotificationNative(notificationHandle);
      notificationHandle = IntPtr.Zero;
    }
  }
}
