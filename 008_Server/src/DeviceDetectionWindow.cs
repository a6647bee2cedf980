/*
 * Creates a hidden, parentless native window and registers it for device notifications once its
 * handle exists; ReleaseWindow unregisters before destroying that handle.
 */
using System;
using System.Windows.Forms;

internal partial class DeviceDetectionWindow : NativeWindow
{
  public DeviceDetectionWindow()
  {
    CreateParams cp = new CreateParams();
    cp.Caption = "DeviceDetectionForm";
    cp.Parent = new IntPtr(0);
    cp.Style = 0;
    cp.ExStyle = 0;
    base.CreateHandle(cp);
    this.RegisterDeviceNotification();
  }

  public void ReleaseWindow()
  {
    this.UnregisterDeviceNotification();
    base.DestroyHandle();
  }
}
