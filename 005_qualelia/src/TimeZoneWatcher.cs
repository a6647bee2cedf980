/*
 * Watches the registry key that holds the system time zone settings. On each change it resets the
 * framework's cached time zone through reflection, so later DateTime.Now calls use the new zone.
 * If starting the monitor fails, the error is logged and the monitor stays null, which makes both
 * the change handler and StopMonitoring do nothing.
 */
using System;
using System.Reflection;
using Microsoft.Win32;
using qualelia.Utility;
using qualelia.Logging;

public class TimeZoneWatcher
{
    protected RegistryMonitor registryMonitor;

    public TimeZoneWatcher()
    {
        try
        {
            string keyName = "System\\CurrentControlSet\\Control\\TimeZoneInformation";
            RegistryKey key = Registry.LocalMachine.OpenSubKey(keyName, false);
            this.registryMonitor = new RegistryMonitor(key);
            this.registryMonitor.RegChanged += new EventHandler(this.OnRegistryChanged);
            this.registryMonitor.Start();
            key.Close();
        }
        catch (Exception ex)
        {
            qualeliaLogger.Log(Level.Debug, string.Format("Error starting time zone change detection : {0}", ex.Message));
            this.registryMonitor = null;
        }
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

    protected void OnRegistryChanged(object sender, EventArgs e)
    {
        if (this.registryMonitor == null)
            return;

        try
        {
            DateTime before = DateTime.Now;
            // ResetTimeZone is a non-public static method found by reflection. If it is absent,
            // GetMethod returns null and the Invoke call throws, which is logged below.
            MethodInfo resetMethod = typeof(TimeZone).GetMethod("ResetTimeZone", BindingFlags.Static | BindingFlags.NonPublic);
            resetMethod.Invoke(resetMethod, null);
            DateTime after = DateTime.Now;
            // Only changes that move the hour are reported. A half-hour shift from 10:10 to 10:40
            // is not logged, while an ordinary hour rollover between the two reads would be.
            if (before.Hour != after.Hour)
            {
                qualeliaLogger.DebugFormat("Time zone change detected: {0} -> {1}", before.ToString("HH:mm:ss"), after.ToString("HH:mm:ss"));
                qualeliaLogger.Log(Level.Info, Localizer.GetString("TimeZoneChangeDetected"));
            }
        }
        catch (Exception ex)
        {
            qualeliaLogger.DebugFormat("Error occurred when monitoring time zone registry key: {0}", ex.ToString());
        }
    }
}
