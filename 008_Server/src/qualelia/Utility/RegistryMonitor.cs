// Watches a registry key for changes (polled, as the registry has no change event outside Windows).
using System;
using System.Threading;
using Microsoft.Win32;

namespace qualelia.Utility
{
	internal class RegistryMonitor : IDisposable
	{
		private readonly RegistryKey root;
		private readonly string keyPath;
		private Timer timer;
		private string lastState;

		public event EventHandler RegChanged;

		public RegistryMonitor(RegistryKey root, string keyPath)
		{
			this.root = root;
			this.keyPath = keyPath;
		}

		public void Start()
		{
			lastState = ReadState();
			timer = new Timer(Poll, null, 1000, 1000);
		}

		public void Stop()
		{
			if (timer != null)
			{
				timer.Dispose();
				timer = null;
			}
		}

		private string ReadState()
		{
			using (RegistryKey key = root.OpenSubKey(keyPath))
			{
				if (key == null)
				{
					return string.Empty;
				}
				System.Text.StringBuilder state = new System.Text.StringBuilder();
				foreach (string name in key.GetSubKeyNames())
				{
					using (RegistryKey sub = key.OpenSubKey(name))
					{
						state.Append(name).Append('=').Append(sub == null ? null : sub.GetValue("BoardOk")).Append(';');
					}
				}
				return state.ToString();
			}
		}

		private void Poll(object state)
		{
			string current = ReadState();
			if (current != lastState)
			{
				lastState = current;
				EventHandler handler = RegChanged;
				if (handler != null)
				{
					handler(this, EventArgs.Empty);
				}
			}
		}

		public void Dispose()
		{
			Stop();
		}
	}
}
