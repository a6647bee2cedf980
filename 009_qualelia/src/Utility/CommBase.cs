/*
 * CommBase runs a serial protocol over a System.IO.Ports SerialPort or, for a "/dev/pts/"
 * pseudo-terminal, over a libc file descriptor polled on a background thread. A derived class
 * supplies settings through CommSettings and can reject the open in AfterOpen. It gets each
 * received byte in OnRxChar and is told in BeforeClose before the port goes away. Open sets the
 * online state before calling AfterOpen. Close calls BeforeClose(false), then Shutdown; a read
 * failure calls BeforeClose(true), then Shutdown.
 */
using System;
using System.IO.Ports;

namespace qualelia.Utility
{
	public class CommPortException : ApplicationException
	{
		public CommPortException(string message) : base(message)
		{
		}

		public CommPortException(Exception inner) : base(inner.Message, inner)
		{
		}
	}

	/// <summary>
	/// Base of serial port protocols: a derived class gives the settings, is told when the port
	/// opens and closes and receives each byte in OnRxChar (System.IO.Ports underneath).
	/// </summary>
	public abstract class CommBase : IDisposable
	{
		/// <summary>
		/// Each value has a lower-case and a capitalised name with the same number, so either
		/// spelling works in code or settings.
		/// </summary>
		public enum StopBits
		{
			one = 0,
			onePointFive = 1,
			two = 2,
			One = one,
			OnePointFive = onePointFive,
			Two = two
		}

		/// <summary>
		/// The numbers 0 to 4 follow System.IO.Ports.Parity, because Open converts this enum by
		/// casting through int.
		/// </summary>
		public enum Parity
		{
			none = 0,
			odd = 1,
			even = 2,
			mark = 3,
			space = 4,
			None = none,
			Odd = odd,
			Even = even,
			Mark = mark,
			Space = space
		}

		public enum PortStatus
		{
			Unavailable = -1,
			NotExisting = 0,
			Available = 1,
			DoesNotExist = NotExisting
		}

		[Serializable]
		public class CommBaseSettings
		{
			/// <summary>
			/// A trailing colon, as in "COM1:", is removed by PortName before the port is looked up
			/// or opened.
			/// </summary>
			public string port = "COM1:";
			public int baudRate = 9600;
			public int dataBits = 8;
			public StopBits stopBits = StopBits.one;
			public Parity parity = Parity.none;
		}

		private SerialPort serialPort;
		private bool online;
		// a pseudo-terminal, which SerialPort does not list and cannot open under Mono: its file descriptor
		private int device = -1;

		public bool Online
		{
			// Online needs the online flag and also an open SerialPort or a valid descriptor, so a
			// port closed underneath reads as offline.
			get { return online && (serialPort != null && serialPort.IsOpen || device >= 0); }
		}

		private static bool IsPseudoTerminal(string name)
		{
			return name.StartsWith("/dev/pts/") && System.IO.File.Exists(name);
		}

		private static string PortName(string port)
		{
			return port == null ? "" : port.TrimEnd(':');
		}

		/// <summary>
		/// A pseudo-terminal counts as available without being opened. A listed port is opened and
		/// closed once as a probe, and any exception, such as the port being in use, gives
		/// Unavailable.
		/// </summary>
		public PortStatus IsPortAvailable(string port)
		{
			string name = PortName(port);
			if (IsPseudoTerminal(name))
				return PortStatus.Available;
			if (Array.IndexOf(SerialPort.GetPortNames(), name) < 0)
				return PortStatus.NotExisting;
			try
			{
				using (SerialPort probe = new SerialPort(name))
				{
					probe.Open();
				}
				return PortStatus.Available;
			}
			catch (Exception)
			{
				return PortStatus.Unavailable;
			}
		}

		public bool Open()
		{
			if (online)
				return true;
			CommBaseSettings cs = CommSettings();
			if (IsPseudoTerminal(PortName(cs.port)))
			{
				device = open(PortName(cs.port), 0x902);
				if (device < 0)
					throw new CommPortException("Cannot open " + cs.port);
				// The descriptor goes to the thread as its argument, so the thread stops once
				// Shutdown or a later Open changes the device field.
				new System.Threading.Thread(ReadDevice) { IsBackground = true }.Start(device);
			}
			else try
			{
				serialPort = new SerialPort(PortName(cs.port), cs.baudRate, (System.IO.Ports.Parity)(int)cs.parity, cs.dataBits,
					cs.stopBits == StopBits.two ? System.IO.Ports.StopBits.Two : cs.stopBits == StopBits.onePointFive ? System.IO.Ports.StopBits.OnePointFive : System.IO.Ports.StopBits.One);
				serialPort.DataReceived += OnDataReceived;
				serialPort.Open();
			}
			catch (Exception e)
			{
				serialPort = null;
				throw new CommPortException(e);
			}
			// online is set before AfterOpen, so the derived class can already Send from
			// AfterOpen. If AfterOpen returns false, Close still calls BeforeClose(false).
			online = true;
			if (!AfterOpen())
			{
				Close();
				return false;
			}
			return true;
		}

		public void Close()
		{
			if (!online)
				return;
			BeforeClose(false);
			Shutdown();
		}

		private void Shutdown()
		{
			// Setting device to -1 ends the ReadDevice loop. serialPort is cleared before the port
			// closes, so OnDataReceived can no longer reach it.
			online = false;
			if (device >= 0)
				close(device);
			device = -1;
			SerialPort port = serialPort;
			serialPort = null;
			if (port != null)
			{
				port.DataReceived -= OnDataReceived;
				try { port.Close(); } catch (Exception) { }
			}
		}

		public void Send(byte[] data)
		{
			if (!Online)
				throw new CommPortException("Port not open");
			if (device >= 0)
				write(device, data, (IntPtr)data.Length);
			else
				serialPort.Write(data, 0, data.Length);
		}

		private void OnDataReceived(object sender, SerialDataReceivedEventArgs e)
		{
			SerialPort port = serialPort;
			try
			{
				// All buffered bytes are passed on in one event. Any exception while reading shuts
				// the port down and reports BeforeClose(true), but only if it was still online.
				while (port != null && port.IsOpen && port.BytesToRead > 0)
					OnRxChar((byte)port.ReadByte());
			}
			catch (Exception)
			{
				if (online)
				{
					BeforeClose(true);
					Shutdown();
				}
			}
		}

		/// <summary>Reads the device (opened non-blocking) until it is closed; each byte goes to OnRxChar.</summary>
		private void ReadDevice(object fd)
		{
			byte[] buffer = new byte[256];
			while (device == (int)fd)
			{
				int count = (int)read((int)fd, buffer, (IntPtr)buffer.Length);
				for (int i = 0; i < count; i++)
					OnRxChar(buffer[i]);
				// A read of zero or fewer bytes sleeps 2 ms before the next poll.
				if (count <= 0)
					System.Threading.Thread.Sleep(2);
			}
		}

		[System.Runtime.InteropServices.DllImport("libc")]
		private static extern int open(string path, int flags);
		[System.Runtime.InteropServices.DllImport("libc")]
		private static extern int close(int fd);
		[System.Runtime.InteropServices.DllImport("libc")]
		private static extern IntPtr read(int fd, byte[] buffer, IntPtr count);
		[System.Runtime.InteropServices.DllImport("libc")]
		private static extern IntPtr write(int fd, byte[] buffer, IntPtr count);

		protected virtual CommBaseSettings CommSettings()
		{
			// The default settings are COM1 at 9600 baud, 8 data bits, one stop bit and no parity.
			return new CommBaseSettings();
		}

		protected virtual bool AfterOpen()
		{
			return true;
		}

		protected virtual void BeforeClose(bool error)
		{
		}

		protected virtual void OnRxChar(byte ch)
		{
		}

		public void Dispose()
		{
			Close();
		}
	}
}
