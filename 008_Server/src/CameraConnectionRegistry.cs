/*
 * Keeps CamConnection objects keyed by video server address and routes sequence requests to them.
 * Unknown addresses get an immediate error callback. It also reports whether an IO config holds
 * capture devices with analog signals, and DisposeAll disconnects every connection before clearing
 * the map.
 */
using CaptureDevice = VideoServerConnection;
using System.Collections.Generic;

internal partial class CameraConnectionRegistry
{
  private Dictionary<string, CamConnection> cameraDevices;
  private AnalogSettingsApplier settingsApplier;

  public CameraConnectionRegistry()
  {
    cameraDevices = new Dictionary<string, CamConnection>();
    settingsApplier = new AnalogSettingsApplier();
  }

  public bool HasAnalogDevices(IoConfig ioConfig)
  {
    foreach (ModuleBase modbase in ioConfig.Modules)
    {
      CaptureDevice capt = modbase as CaptureDevice;
      if (capt != null)
        if (capt.CountSignals(ItemFilter.Analog, false) > 0)
          return true;
    }
    return false;
  }

  public void DisposeAll()
  {
    foreach (CamConnection camDevice in cameraDevices.Values)
      camDevice.Disconnect();

    cameraDevices.Clear();
  }

  public void RouteRequest(string serverAddress, int pdaPort, long t0, long t1, string filePath, LogHandler callback, object cookieParams)
  {
    CamConnection server = null;

    if (cameraDevices.TryGetValue(serverAddress, out server))
    {
      server.EnqueueRequest(new SequenceRequest(pdaPort, t0, t1, filePath, callback, cookieParams));
    }
    else
    {
      // With no connection for this address, the callback runs synchronously with a fixed error
      // code, which is negative once cast to int, plus the file path and cookie.
      callback(unchecked((int)0x80008000), filePath, cookieParams);
    }
  }
}
