/*
 * Runs the server's Modbus RTU master against a slave that the test plays itself. PtySlave opens a
 * pseudo-terminal pair, hands the path of its slave side to the link as the serial port, and
 * answers read requests from its Registers and Coils on a background thread. Build creates the
 * configuration both tests start from. The tests then start the serial sessions directly through
 * the internal SequenceScheduler type by reflection, wait until a polled coil shows up in a
 * signal's current value, and stop the sequences in a finally block. The first test also checks
 * that the server, having no dongle, refuses the same configuration before any request reaches the
 * slave.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using qualelia;
using qualelia.IoConfiguration;
using Xunit;

namespace qualelia.Tests.Server
{
	/// <summary>Serial Modbus: the server's master session polls a slave the test plays on the other end of a pseudo-terminal pair.</summary>
	[Collection("ArchiverServer")]
	public class ModbusTests
	{
		private readonly ServerProcess server;

		public ModbusTests(ServerProcess server)
		{
			this.server = server;
		}

		// a serial master link on the pty with slave 7: INT register 10 (gain 0.5, offset 1), FLOAT registers 11-12, coil 3
		private static global::IoConfig Build(string port, out ModbusSlaveModule module)
		{
			global::IoConfig config = new global::IoConfig();
			// The interface is cast to SerialPortHost so a link can be added to it; that link is
			// the one the module is applied to at the end.
			SerialLink link = ((SerialPortHost)config.AddInterface(ConnectionType.Serial)).AddLink();
			link.Settings.IsMaster = true;
			link.Settings.ComSettings.port = port;
			module = (ModbusSlaveModule)config.CreateModule(DeviceType.ModbusSlave);
			module.ModuleNr = 1;
			module.SlaveNr = 7;
			module.Timebase = 1000000;
			// Two analog and one digital signal are asked for here, so that Links[0].Analog[0],
			// Analog[1] and Digital[0] below can be cast and set up.
			module.NrAnalogSignals = 2;
			module.NrDigitalSignals = 1;
			ModbusAnalogSignal scaled = (ModbusAnalogSignal)module.Links[0].Analog[0];
			scaled.Register = 10;
			scaled.ScaleGain = 0.5;
			scaled.ScaleOffset = 1;
			ModbusAnalogSignal real = (ModbusAnalogSignal)module.Links[0].Analog[1];
			real.Register = 11;
			real.RawDataTypeString = "FLOAT";
			((ModbusDigitalSignal)module.Links[0].Digital[0]).Coil = 3;
			config.AddModule(module);
			// The module is applied to the serial link at index 0 only after AddModule; the second
			// test attaches a further module to the same link at index 1.
			module.Links[0].Apply(link, 0);
			return config;
		}

		[Fact]
		public void MasterPollsTheSlaveIntoTheSignalsAndNeedsTheLicence()
		{
			using (PtySlave slave = new PtySlave(7))
			{
				// Reinterprets the IEEE bits of 3.25f as a 32-bit integer; its low word goes into
				// register 11 and its high word into register 12. The assert on 3.25 therefore
				// expects the master to read FLOAT with the lower register holding the low word.
				uint real = BitConverter.ToUInt32(BitConverter.GetBytes(3.25f), 0);
				// The unchecked cast stores -200 as its two's-complement word; read back as INT it
				// is -200, and with gain 0.5 and offset 1 it becomes -200 * 0.5 + 1 = -99, the
				// value asserted below.
				slave.Registers[10] = unchecked((ushort)-200);
				slave.Registers[11] = (ushort)real;
				slave.Registers[12] = (ushort)(real >> 16);
				slave.Coils.Add(3);
				ModbusSlaveModule module;

				// without a dongle the server refuses to start a configuration with the Modbus module: no poll reaches the slave
				IPdaServerManager4 manager = server.Connect("admin", "");
				try
				{
					// This first Build only supplies XML for the server; the module it hands out
					// is replaced by the second Build further down.
					string xml = Build(slave.PortName, out module).ToXmlString();
					((IIoManagerXml)manager).SetNewIOConfiguration(ref xml, new Validation());
					Assert.False(manager.Start(new Validation()));
					// Waits one second so that any poll that slipped past the refused start would
					// have been counted before Requests is checked.
					Thread.Sleep(1000);
				}
				finally
				{
					manager.Disconnect();
				}
				// Answer increments Requests before it compares the address, so a request sent to
				// any slave address would fail this check.
				Assert.Equal(0, slave.Requests);

				// behind the licence check: the serial sessions as the server's start creates them
				global::IoConfig config = Build(slave.PortName, out module);
				// Looks up the internal SequenceScheduler type by name and creates it with its
				// non-public constructor, so that Start runs the sessions on the local config
				// without the server's licence check.
				Type type = typeof(DeviceSubsystem).Assembly.GetType("SequenceScheduler");
				object scheduler = Activator.CreateInstance(type, true);
				Assert.True((bool)type.GetMethod("Start").Invoke(scheduler, new object[] { config, null }));
				try
				{
					// Waits up to 100 * 50 ms = 5 s for coil 3 to arrive; the analog values are
					// asserted only after the coil has been seen.
					for (int i = 0; i < 100 && module.Links[0].Digital[0].CurrentValue != 1f; i++)
					{
						Thread.Sleep(50);
					}
					Assert.Equal(-99f, module.Links[0].Analog[0].CurrentValue);
					Assert.Equal(3.25f, module.Links[0].Analog[1].CurrentValue);
					Assert.Equal(1f, module.Links[0].Digital[0].CurrentValue);
				}
				finally
				{
					// StopSequences runs even when an assert fails, so the scheduler's sessions
					// are stopped before the using block disposes the pty.
					type.GetMethod("StopSequences").Invoke(scheduler, null);
				}
			}
		}

		[Fact]
		public void MasterPollsALowerCoilOfASlowerModule()
		{
			using (PtySlave slave = new PtySlave(7))
			{
				// Only coil 1 is set, so the faster module's coil 3 reads 0 while the slower
				// module's coil should read 1.
				slave.Coils.Add(1);
				ModbusSlaveModule module;
				global::IoConfig config = Build(slave.PortName, out module);
				// same slave, polled half as often, a coil below the faster module's coil 3
				ModbusSlaveModule slower = (ModbusSlaveModule)config.CreateModule(DeviceType.ModbusSlave);
				slower.ModuleNr = 2;
				slower.SlaveNr = 7;
				slower.Timebase = 2000000;
				slower.NrAnalogSignals = 0;
				slower.NrDigitalSignals = 1;
				((ModbusDigitalSignal)slower.Links[0].Digital[0]).Coil = 1;
				config.AddModule(slower);
				// Attaches the slower module to the same serial link object as the first module,
				// at index 1, so that both modules are polled over one port.
				slower.Links[0].Apply(module.Links[0].link, 1);
				Type type = typeof(DeviceSubsystem).Assembly.GetType("SequenceScheduler");
				object scheduler = Activator.CreateInstance(type, true);
				Assert.True((bool)type.GetMethod("Start").Invoke(scheduler, new object[] { config, null }));
				try
				{
					// The same 5 s wait as in the first test, this time on the slower module's
					// coil.
					for (int i = 0; i < 100 && slower.Links[0].Digital[0].CurrentValue != 1f; i++)
					{
						Thread.Sleep(50);
					}
					Assert.Equal(1f, slower.Links[0].Digital[0].CurrentValue);
				}
				finally
				{
					type.GetMethod("StopSequences").Invoke(scheduler, null);
				}
			}
		}

		/// <summary>A Modbus RTU slave on the master side of a pseudo-terminal; its slave side (PortName) is the serial port.</summary>
		private sealed class PtySlave : IDisposable
		{
			/// <summary>
			/// PortName is the path of the pty's slave side. Registers maps register numbers to
			/// words, and Coils lists the coil numbers that read as 1. Requests counts every 8-byte
			/// frame handled, and stop ends the reader loop.
			/// </summary>
			public readonly string PortName;
			public readonly Dictionary<int, ushort> Registers = new Dictionary<int, ushort>();
			public readonly List<int> Coils = new List<int>();
			public int Requests;
			private readonly int address;
			private readonly int fd;
			private readonly Thread thread;
			private volatile bool stop;

			public PtySlave(int address)
			{
				this.address = address;
				// Opens the master side of a new pseudo-terminal; grantpt and unlockpt must come
				// before the slave side can be opened by path.
				fd = posix_openpt(0x102);
				grantpt(fd);
				unlockpt(fd);
				PortName = Marshal.PtrToStringAnsi(ptsname(fd));
				// a raw line (no echo, no line editing), as a serial port is
				int line = open(PortName, 0x102);
				byte[] termios = new byte[128];
				tcgetattr(line, termios);
				cfmakeraw(termios);
				tcsetattr(line, 0, termios);
				close(line);
				thread = new Thread(Run);
				// A background thread does not keep the test process alive if Dispose is never
				// reached.
				thread.IsBackground = true;
				thread.Start();
			}

			private void Run()
			{
				List<byte> received = new List<byte>();
				byte[] buffer = new byte[256];
				while (!stop)
				{
					PollFd p = new PollFd { fd = fd, events = 1 };
					// Waits up to 100 ms for input; on a timeout or error it sleeps 20 ms and
					// loops, so stop is checked at least that often.
					if (poll(ref p, 1, 100) <= 0 || (p.revents & 1) == 0)
					{
						Thread.Sleep(20);
						continue;
					}
					// Bytes are collected in received because one request may arrive split over
					// several reads, or several requests may arrive in one read.
					int count = (int)read(fd, buffer, (IntPtr)buffer.Length);
					for (int i = 0; i < count; i++)
					{
						received.Add(buffer[i]);
					}
					// Every 8 bytes are taken as one read request, the length of an RTU read
					// frame: address, function, start and count as big-endian words, then two CRC
					// bytes, which are not looked at.
					while (received.Count >= 8)
					{
						Answer(received.GetRange(0, 8).ToArray());
						received.RemoveRange(0, 8);
					}
				}
			}

			// read coils/discrete inputs (1, 2) and holding/input registers (3, 4)
			private void Answer(byte[] request)
			{
				Requests++;
				// Start and count are decoded before the address test, so that Requests and these
				// values are handled the same way for every frame.
				int start = request[2] << 8 | request[3];
				int length = request[4] << 8 | request[5];
				if (request[0] != address)
				{
					return;
				}
				List<byte> answer = new List<byte> { request[0], request[1] };
				// Functions 1 and 2 get a bit answer: ceil(length / 8) bytes, with bit i of the
				// answer set when coil start + i is in Coils. For example, start 3 with length 1
				// gives one byte, which is 0x01 when coil 3 is listed.
				if (request[1] <= 2)
				{
					byte[] bits = new byte[(length + 7) / 8];
					for (int i = 0; i < length; i++)
					{
						bits[i / 8] |= (byte)(Coils.Contains(start + i) ? 1 << (i % 8) : 0);
					}
					answer.Add((byte)bits.Length);
					answer.AddRange(bits);
				}
				else
				{
					// Functions above 2 get length words of two bytes each, high byte first; a
					// register missing from the dictionary is sent as 0 because TryGetValue leaves
					// value at its default. For example, start 11 with length 2 sends byte count
					// 4, then registers 11 and 12.
					answer.Add((byte)(length * 2));
					for (int i = 0; i < length; i++)
					{
						ushort value;
						Registers.TryGetValue(start + i, out value);
						answer.Add((byte)(value >> 8));
						answer.Add((byte)value);
					}
				}
				// This is the Modbus RTU CRC-16 (start 0xFFFF, reflected polynomial 0xA001) over
				// address, function and data; it is appended low byte first, as RTU frames expect.
				ushort crc = 0xFFFF;
				foreach (byte b in answer)
				{
					crc ^= b;
					for (int i = 0; i < 8; i++)
					{
						crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
					}
				}
				answer.Add((byte)crc);
				answer.Add((byte)(crc >> 8));
				write(fd, answer.ToArray(), (IntPtr)answer.Count);
			}

			public void Dispose()
			{
				// The reader loop sees stop within one poll timeout, so Join returns; fd is closed
				// only after that, so the thread never reads a closed descriptor.
				stop = true;
				thread.Join();
				close(fd);
			}

			[StructLayout(LayoutKind.Sequential)]
			private struct PollFd
			{
				public int fd;
				public short events;
				public short revents;
			}

			[DllImport("libc")] private static extern int posix_openpt(int flags);
			[DllImport("libc")] private static extern int grantpt(int fd);
			[DllImport("libc")] private static extern int unlockpt(int fd);
			[DllImport("libc")] private static extern IntPtr ptsname(int fd);
			[DllImport("libc")] private static extern int open(string path, int flags);
			[DllImport("libc")] private static extern int close(int fd);
			[DllImport("libc")] private static extern int tcgetattr(int fd, byte[] termios);
			[DllImport("libc")] private static extern void cfmakeraw(byte[] termios);
			[DllImport("libc")] private static extern int tcsetattr(int fd, int action, byte[] termios);
			[DllImport("libc")] private static extern int poll(ref PollFd fds, int count, int timeout);
			[DllImport("libc")] private static extern IntPtr read(int fd, byte[] buffer, IntPtr count);
			[DllImport("libc")] private static extern IntPtr write(int fd, byte[] buffer, IntPtr count);
		}
	}
}
