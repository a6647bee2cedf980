/*
 * RegistryMonitor: raises RegChanged when the values of a registry key change (005's time zone
 * watcher; 008's hardware address registry names the same class). The key is
 * compared with a snapshot once a second on a background thread (the key handle itself may be
 * closed after the monitor was made).
 */
using System;
using System.Text;
using System.Threading;
using Microsoft.Win32;

namespace qualelia.Utility
{
    public class RegistryMonitor
    {
        private readonly RegistryKey hive;
        private readonly string subKey;
        private Thread thread;
        private volatile bool running;

        public event EventHandler RegChanged;

        public RegistryMonitor(RegistryKey key)
        {
            string name = key.Name;
            int slash = name.IndexOf('\\');
            string hiveName = slash < 0 ? name : name.Substring(0, slash);
            subKey = slash < 0 ? string.Empty : name.Substring(slash + 1);
            hive = hiveName == "HKEY_CURRENT_USER" ? Registry.CurrentUser : Registry.LocalMachine;
        }

        public int Interval = 1000;

        private string Snapshot()
        {
            StringBuilder sb = new StringBuilder();
            using (RegistryKey key = hive.OpenSubKey(subKey, false))
            {
                if (key == null)
                    return string.Empty;
                foreach (string n in key.GetValueNames())
                    sb.Append(n).Append('=').Append(Convert.ToString(key.GetValue(n))).Append('\n');
            }
            return sb.ToString();
        }

        public void Start()
        {
            if (running)
                return;
            running = true;
            string first = Snapshot();
            thread = new Thread(delegate ()
            {
                string last = first;
                while (running)
                {
                    Thread.Sleep(Interval);
                    if (!running)
                        break;
                    string now = Snapshot();
                    if (now != last)
                    {
                        last = now;
                        EventHandler h = RegChanged;
                        if (h != null)
                            h(this, EventArgs.Empty);
                    }
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        public void Stop()
        {
            running = false;
            if (thread != null && thread != Thread.CurrentThread)
                thread.Join(2 * Interval);
            thread = null;
        }
    }
}

/// <summary>lists the OPC servers of a computer for an account (set by the program that can browse)</summary>
public abstract class ServerListBrowser
{
    public abstract string[] GetServerNames(string computerName, qualelia.UserAccount account);
}
