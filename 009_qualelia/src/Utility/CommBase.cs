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
		public enum StopBits
		{
			one = 0,
			onePointFive = 1,
			two = 2,
			One = one,
			OnePointFive = onePointFive,
			Two = two
		}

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
			public string port = "COM1:";
			public int baudRate = 9600;
			public int dataBits = 8;
			public StopBits stopBits = StopBits.one;
			public Parity parity = Parity.none;
		}

		private SerialPort serialPort;
		private bool online;

		public bool Online
		{
			get { return online && serialPort != null && serialPort.IsOpen; }
		}

		private static string PortName(string port)
		{
			return port == null ? "" : port.TrimEnd(':');
		}

		public PortStatus IsPortAvailable(string port)
		{
			string name = PortName(port);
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
			try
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
			online = false;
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
			serialPort.Write(data, 0, data.Length);
		}

		private void OnDataReceived(object sender, SerialDataReceivedEventArgs e)
		{
			SerialPort port = serialPort;
			try
			{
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

		protected virtual CommBaseSettings CommSettings()
		{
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
