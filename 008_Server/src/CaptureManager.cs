/*
 * Tracks capture server proxies and keeps them connected: OnStatusTimer, run by a
 * System.Timers.Timer, checks each proxy in m_ServerList and reconnects those that report no
 * connection. LocateServers looks servers up through ServiceLocator with a two-second timeout.
 * ConnectToServer builds and connects a proxy from a "host:port" string. HasOnlineDevices reports
 * whether any enabled, non-camera capture HMI module exists in an IO config.
 */
using DeviceItem = ModuleBase;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Timers;

using qualelia.Logging;
using qualelia.Utility;

internal partial class CaptureManager
{
  private System.Timers.Timer StatusTimer;

  public CaptureManager()
  {
    m_ServerList = new List<CaptureServerProxy>();
    StatusTimer = null;
    m_statusLock = new object();
  }

  public bool HasOnlineDevices(IoConfig ioConfig)
  {
    foreach (ModuleBase modbase in ioConfig.Modules)
    {
      // Modules of any other type become null and are skipped.
      DeviceItem capt = modbase.GetModuleType() == DeviceType.qualeliaCaptureHMI ? modbase : null;
      if (capt != null)
        if (capt.IsEnabled() && !capt.IsCameraDevice())
          return true;
    }
    return false;
  }

  private partial class ServerProbeContext
  {
    public ServerProbeContext(CaptureManager owner, IMessageSink sink, DeviceItem device, AutoResetEvent doneEvent)
    {
      this.owner = owner;
      this.sink = sink;
      this.device = device;
      this.doneEvent = doneEvent;

      this.completed = false;
      this.errorMessage = null;
    }

    // function parameters
    public CaptureManager owner;
    public IMessageSink sink;
    public DeviceItem device;
    public AutoResetEvent doneEvent;

    // function result
    public bool completed;
  }

  public ServiceLocator.HostResponse[] LocateServers()
  {
    Exception resultException = null;

    try
    {
      // Discovery waits at most two seconds. If it throws, the error is logged and an empty array
      // is returned instead of an exception.
      TimeSpan timeout = TimeSpan.FromSeconds(2.0);

      ServiceLocator.HostResponse[] responses =
          ServiceLocator.LocateService(
              qualelia.Capture.CaptureServerDefaults.ServerGuid,
              qualelia.Capture.CaptureServerDefaults.GroupAddress,
              qualelia.Capture.CaptureServerDefaults.GroupServerPort,
              timeout);

      return responses;
    }
    catch (Exception ex)
    {
      resultException = ex;
      qualeliaLogger.DebugFormat(@"Error searching for qualeliaCapture servers: {0}", resultException.Message);
    }

    // empty result
    return new ServiceLocator.HostResponse[] {};
  }

  public CaptureServerProxy ConnectToServer(string data)
  {
    // parse address
    string[] conndata = data.Split(':');
    if (conndata.Length < 2)
      return null;
    CaptureServerProxy server = new CaptureServerProxy(conndata[0], Int32.Parse(conndata[1]));

    try
    {
      server.Connect(true);
      return server;
    }
    catch (Exception e)
    {
      // A failed connect disconnects the proxy and rethrows a new Exception that carries only the
      // original message.
      server.Disconnect();

      throw new Exception(e.Message);
    }
  }

  private void OnStatusTimer(object Sender, ElapsedEventArgs Args)
  {
    int i;

    try
    {
      qualeliaLogger.Log(Level.Debug, "CibaCaptureManager::OnStatusTimer (before statusLock)");

      // Elapsed can fire on several thread-pool threads, so m_statusLock lets only one check run
      // at a time.
      using(LockScope lock1 = new LockScope(this.m_statusLock))
      {
        qualeliaLogger.Log(Level.Debug, "CibaCaptureManager::OnStatusTimer (after statusLock)");

        // The timer is stopped while the check runs so a slow reconnect does not overlap the next
        // tick. It is restarted in finally even if a reconnect throws.
        StatusTimer.Stop();

        try
        {
          // disc[i] is true when server i is connected. All states are read first, and reconnects
          // happen in a second pass.
          bool[] disc = new bool[m_ServerList.Count];
          for (i = 0; i < m_ServerList.Count; ++i)
            disc[i] = m_ServerList[i].IsConnected();

          for (i = 0; i < m_ServerList.Count; i++)
          {
            if (!disc[i])
              m_ServerList[i].Reconnect();
          }
        }
        finally
        {
          if (StatusTimer != null)
            StatusTimer.Start();
        }
      }
    }
    catch (Exception)
    {
    }

    // Any exception, including a null StatusTimer, is swallowed above, so the callback always
    // reaches this log line.
    qualeliaLogger.Log(Level.Debug, "CibaCaptureManager::OnStatusTimer (finished)");
  }

  private object m_statusLock;

  private int state;
}
