/*
 * Starts the server executable under mono as a child process on free loopback ports, with its own
 * data folder, board input file and event log, and talks to it over .NET remoting on a
 * GenuineChannels TCP channel. xUnit creates one ServerProcess per collection and hands it to each
 * test's constructor; Connect logs in and returns a manager whose interfaces the tests cast to for
 * IO configuration, live data, users, projects and files. KeepAlive, LiveData, Validation and
 * Upload are MarshalByRefObject callbacks that the server calls back into; each returns a null
 * lifetime service so its remoting lease never runs out during a test. A few tests reach internal
 * server types by reflection to get past the missing dongle.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Remoting.Channels;
using System.Threading;
using Belikov.GenuineChannels.GenuineTcp;
using qualelia;
using qualelia.Utility;
using Xunit;

namespace qualelia.Tests.Server
{
	/// <summary>Starts bin/qualelia.Server.exe on free loopback ports with its own data folder and board input file.</summary>
	public sealed class ServerProcess : IDisposable
	{
		public readonly string DataFolder;
		public readonly string BoardFile;
		public readonly int Port;
		public readonly int DiscoveryPort;
		public readonly IPdaServer4 Server;
		private readonly Process process;

		/// <summary>
		/// Binding to port 0 lets the OS pick a free port, which is read back and released again so
		/// the server can bind to it.
		/// </summary>
		private static int FreePort()
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		public ServerProcess() : this(null)
		{
		}

		/// <summary>A server on the given data folder (a restart), else on a new one.</summary>
		internal ServerProcess(string dataFolder)
		{
			// A null folder gets a fresh, uniquely named temp folder; passing an existing folder
			// lets a second server start on what the first one saved.
			DataFolder = dataFolder ?? Path.Combine(Path.GetTempPath(), "qualelia-server-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(DataFolder);
			BoardFile = Path.Combine(DataFolder, "boards.txt");
			// The board file starts with only a comment line, so no board input has a value until
			// a test writes one.
			File.WriteAllText(BoardFile, "# board inputs\n");
			Port = FreePort();
			// The QUALELIA_SERVER_EXE environment variable overrides the path; otherwise the exe
			// is taken from bin, two folders above the test assembly's folder.
			string exe = Environment.GetEnvironmentVariable("QUALELIA_SERVER_EXE")
				?? Path.GetFullPath(Path.Combine(Path.GetDirectoryName(new Uri(typeof(ServerProcess).Assembly.CodeBase).LocalPath), "..", "..", "bin", "qualelia.Server.exe"));
			DiscoveryPort = FreePort();
			ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + exe + "\" /port:" + Port + " /discoveryport:" + DiscoveryPort);
			start.UseShellExecute = false;
			// Standard input is redirected so that Dispose can ask the server to exit by writing a
			// line; standard output is redirected so the constructor can wait for the first line.
			start.RedirectStandardInput = true;
			start.RedirectStandardOutput = true;
			start.EnvironmentVariables["QUALELIA_DATA_PATH"] = DataFolder;
			start.EnvironmentVariables["QUALELIA_BOARD_INPUTS"] = BoardFile;
			start.EnvironmentVariables["QUALELIA_OPC_ITEMS"] = Path.Combine(DataFolder, "opc.txt");
			start.EnvironmentVariables["MONO_EVENTLOG_TYPE"] = "local:" + Path.Combine(DataFolder, "eventlog");
			process = Process.Start(start);
			// ReadLine blocks until the server has printed its first line, so the proxy below is
			// only created once the server can be reached.
			process.StandardOutput.ReadLine(); // "listening on ..." once published

			// Registering the same channel name twice fails, so the check and the registration are
			// done together under a lock on the type; port 0 lets the client channel use any free
			// port.
			lock (typeof(ServerProcess))
			{
				if (ChannelServices.GetChannel("gtcp") == null)
				{
					ChannelServices.RegisterChannel(new GenuineTcpChannel(new Hashtable { { "port", 0 } }, null, null), false);
				}
			}
			// Activator.GetObject only creates a proxy; the first call through it, in Connect, is
			// what reaches the server.
			Server = (IPdaServer4)Activator.GetObject(typeof(IPdaServer4), "tcp://127.0.0.1:" + Port + "/PdaServer");
		}

		public IPdaServerManager4 Connect(string user, string password)
		{
			string name = "test";
			// The client name is passed by ref, so the server can change it. A new KeepAlive is
			// handed over on each connect so the server can check that this client is still alive.
			return (IPdaServerManager4)Server.Connect(new KeepAlive(), ref name, false, 1, user, password);
		}

		public void Dispose()
		{
			try
			{
				// An empty line on stdin asks the server to stop. After 20 s it is killed; any
				// exception, for example when the process has already exited, is swallowed so
				// Dispose does not throw.
				process.StandardInput.WriteLine();
				if (!process.WaitForExit(20000))
				{
					process.Kill();
				}
			}
			catch (Exception)
			{
			}
		}
	}

	/// <summary>
	/// Always answers the server's liveness check with true. A null lifetime service gives it an
	/// infinite remoting lease.
	/// </summary>
	public class KeepAlive : MarshalByRefObject, IKeepAlive
	{
		public bool IsAlive()
		{
			return true;
		}

		public override object InitializeLifetimeService()
		{
			return null;
		}
	}

	/// <summary>
	/// Tests in the "Server" collection share one ServerProcess, which xUnit creates before the
	/// first test and disposes after the last.
	/// </summary>
	[CollectionDefinition("Server")]
	public class ServerCollection : ICollectionFixture<ServerProcess>
	{
	}

	[Collection("Server")]
	public class ServerTests
	{
		private readonly ServerProcess server;

		public ServerTests(ServerProcess server)
		{
			this.server = server;
		}

		[Fact]
		public void ConnectsAndRefusesAWrongPassword()
		{
			IPdaServerManager4 manager = server.Connect("admin", "");
			Assert.True(manager.Connected);
			Assert.False(string.IsNullOrEmpty(manager.ServerName));
			manager.Disconnect();

			// A wrong password and an unknown user must both be refused with the same exception
			// type.
			Assert.Throws<QualeliaLoginException>(() => server.Connect("admin", "wrong"));
			Assert.Throws<QualeliaLoginException>(() => server.Connect("nobody", ""));

			// Finds servers by their service GUID through the discovery port, waiting 500 for
			// answers; the one started here must report its own port and the "PdaServer" object
			// URI.
			ServiceLocator.HostResponse[] found = ServiceLocator.LocateService(PdaMulticastGroupSettings.ServerGuid, IPAddress.Loopback, server.DiscoveryPort, 500);
			Assert.Contains(found, r => (int)r.EndpointProperties["Port"] == server.Port && (string)r.EndpointProperties["ObjectUri"] == "PdaServer");
		}

		[Fact]
		public void LicenceInfoReportsNoDongle()
		{
			IPdaServerManager4 manager = server.Connect("admin", "");
			try
			{
				LicenseInfo info = manager.GetLicenseInfo();
				Assert.False(info.DongleFound);
				Assert.False(info.LicenseOk);
				// Without a dongle the server still reports 1024 licensed signals, while acquiring
				// licence option 3 fails.
				Assert.Equal(1024, manager.LicensedSignals);
				Assert.False(((IPdaLicenseManager)manager).AcquireLicense(3));

				// a module that needs a licence option does not start without a dongle
				global::IoConfig config = new global::IoConfig();
				config.AddModule(config.CreateModule(DeviceType.Padu32));
				string xml = config.ToXmlString();
				((IIoManagerXml)manager).SetNewIOConfiguration(ref xml, new Validation());
				Validation refused = new Validation();
				// The refused start must leave the server stopped and report at least one message
				// that mentions "license" in any case.
				Assert.False(manager.Start(refused));
				Assert.False(manager.IsRunning());
				Assert.Contains(refused.Messages, m => m.message.IndexOf("license", StringComparison.OrdinalIgnoreCase) >= 0);
			}
			finally
			{
				manager.Disconnect();
			}
		}

		[Fact]
		public void UsersAndRightsAreKept()
		{
			IPdaServerManager4 admin = server.Connect("admin", "");
			try
			{
				// The new user holds only StopAcquisition and ChangeLayout, so the RemoveUser call
				// below must be refused.
				admin.AddUser(new qualeliaPdaUser("operator", PdaServerRightsFlag.StopAcquisition, PdaClientRightsFlag.ChangeLayout), "secret");
				Assert.Contains(admin.GetUsers(), u => u.UserName == "operator");

				IPdaServerManager4 op = server.Connect("operator", "secret");
				try
				{
					Assert.Equal("operator", op.GetLoggedOnUser().UserName);
					// the operator has no user administration right
					Assert.Throws<QualeliaLoginException>(() => op.RemoveUser("admin"));
					// Logging in again with a wrong password throws, even within a valid session.
					Assert.Throws<QualeliaLoginException>(() => op.LoginAsUser("operator", "wrong"));
				}
				finally
				{
					op.Disconnect();
				}
				// Removing the user afterwards leaves the shared server's user list as it was for
				// the other tests.
				admin.RemoveUser("operator");
				Assert.DoesNotContain(admin.GetUsers(), u => u.UserName == "operator");
			}
			finally
			{
				admin.Disconnect();
			}
		}

		[Fact]
		public void AcquisitionStartsAndStopsWithEvents()
		{
			IPdaServerManager4 manager = server.Connect("admin", "");
			try
			{
				string xml = ConfigWithInputModule((IIoManagerXml)manager);
				Assert.True(((IIoManagerXml)manager).SetNewIOConfiguration(ref xml, new Validation()));
				Assert.True(manager.Start(null));
				Assert.True(manager.IsRunning());
				manager.Stop();
				Assert.False(manager.IsRunning());
				// the start and the stop are in the event history
				Assert.True(manager.GetEventHistory().Count >= 2);
			}
			finally
			{
				manager.Disconnect();
			}
		}

		/// <summary>The server's IO configuration with a client input (QPanel input) module.</summary>
		private static string ConfigWithInputModule(IIoManagerXml io)
		{
			global::IoConfig config = new global::IoConfig();
			config.AddModule(config.CreateModule(DeviceType.QPanelInput));
			return config.ToXmlString();
		}

		/// <summary>The analog and digital signal ids of the input module of the server's configuration.</summary>
		private static SignalId[] InputSignals(IIoManagerXml io)
		{
			global::IoConfig config = global::IoConfig.FromXmlString(io.GetIoConfigXml());
			ModuleBase module = config.Modules.Find(m => m.GetModuleType() == DeviceType.QPanelInput);
			// The order is analog 0, digital 0, analog 1;
			// LiveValuesComeFromTheBoardFileAndFromWrites uses ids[0], ids[1] and ids[2] in
			// exactly this order.
			return new[] { module.Links[0].Analog[0].Id, module.Links[0].Digital[0].Id, module.Links[0].Analog[1].Id };
		}

		[Fact]
		public void RestartOnTheSavedConfigurationStartsWithoutFalseErrors()
		{
			string folder;
			// Uses its own ServerProcess instead of the shared one, so the server can be stopped
			// and started again on the same data folder.
			using (ServerProcess first = new ServerProcess(null))
			{
				folder = first.DataFolder;
				IPdaServerManager4 manager = first.Connect("admin", "");
				string xml = ConfigWithInputModule((IIoManagerXml)manager);
				// The count is taken first, so only events added by SetNewIOConfiguration are
				// checked for errors.
				int before = manager.GetEventHistory().Count;
				Assert.True(((IIoManagerXml)manager).SetNewIOConfiguration(ref xml, new Validation()));
				qualeliaEventCollection events = manager.GetEventHistory();
				for (int i = before; i < events.Count; i++)
				{
					Assert.True(events[i].Type != qualeliaMessageType.Error, events[i].Description);
				}
				manager.Disconnect();
			}
			using (ServerProcess second = new ServerProcess(folder))
			{
				IPdaServerManager4 manager = second.Connect("admin", "");
				Validation validation = new Validation();
				// The second server gets no configuration from the test; Start must succeed with
				// the one it loaded from the folder, and on failure the validation messages are
				// joined into the assert text.
				Assert.True(manager.Start(validation), string.Join("; ", validation.Messages.ConvertAll(m => m.message)));
				Assert.True(manager.IsRunning());
				manager.Stop();
				manager.Disconnect();
			}
		}

		[Fact]
		public void IoConfigurationIsValidatedAndApplied()
		{
			IPdaServerManager4 manager = server.Connect("admin", "");
			try
			{
				IIoManagerXml io = (IIoManagerXml)manager;
				string xml = ConfigWithInputModule(io);
				Validation validation = new Validation();
				// The same Validation collects messages from both the check and the apply.
				Assert.True(io.ValidateIOConfiguration(ref xml, false, validation));
				Assert.True(io.SetNewIOConfiguration(ref xml, validation));
				global::IoConfig applied = global::IoConfig.FromXmlString(io.GetIoConfigXml());
				Assert.True(applied.Modules.Find(m => m.GetModuleType() == DeviceType.QPanelInput).IsEnabled());
			}
			finally
			{
				manager.Disconnect();
			}
		}

		[Fact]
		public void DuplicateNamesAndBrokenExpressionsAreRefusedWithTheirMessages()
		{
			IPdaServerManager4 manager = server.Connect("admin", "");
			try
			{
				IIoManagerXml io = (IIoManagerXml)manager;
				global::IoConfig config = new global::IoConfig();
				ModuleBase input = config.CreateModule(DeviceType.QPanelInput);
				config.AddModule(input);
				input.Links[0].Analog[0].Name = "A";
				// Two analog signals named "A" give the duplicate-name error, and the expression
				// with an unbalanced parenthesis gives the syntax error; one validation must
				// report both.
				input.Links[0].Analog[1].Name = "A";
				SignalValidator virtualModule = (SignalValidator)config.CreateModule(DeviceType.Virtual);
				config.AddModule(virtualModule);
				IExpressionSignal broken = virtualModule.AddSignal(true);
				broken.Info = new ExpressionInfo((SignalBase)broken, "([A]+ *2");
				string xml = config.ToXmlString();
				Validation validation = new Validation();
				Assert.False(io.ValidateIOConfiguration(ref xml, false, validation));
				Assert.Contains(validation.Messages, m => m.type == qualeliaMessageType.Error && m.message.Contains("name A is used by"));
				Assert.Contains(validation.Messages, m => m.type == qualeliaMessageType.Error && m.message.Contains("syntax error at 6"));
				// A configuration that fails validation must also be refused when it is applied.
				Assert.False(io.SetNewIOConfiguration(ref xml, new Validation()));
			}
			finally
			{
				manager.Disconnect();
			}
		}

		[Fact]
		public void AutoDetectOnAnInterfaceWorksOnTheGivenConfiguration()
		{
			IPdaServerManager4 manager = server.Connect("admin", "");
			try
			{
				// an OPC interface with an active link: without a dongle its links go off
				global::IoConfig config = new global::IoConfig();
				ModuleBase opc = config.CreateModule(DeviceType.OPC);
				config.AddModule(opc);
				InterfaceNode itf = config.AddInterface(ConnectionType.OPC);
				((LinkBase)itf.Links[0]).TryAddModule(opc.Links[0], 0);
				itf.SetLinksActive(true);
				string xml = config.ToXmlString();
				((IIoManagerXml)manager).AutoDetectOnInterface(ref xml, (int)itf.Id.Key);
				global::IoConfig detected = global::IoConfig.FromXmlString(xml);
				// After detection the interface must have no active link left, while the OPC
				// module must still be in the configuration.
				Assert.False(detected.GetInterface(itf.Id, -1).HasAnyActiveLink());
				Assert.NotNull(detected.Modules.Find(m => m.GetModuleType() == DeviceType.OPC));
			}
			finally
			{
				manager.Disconnect();
			}
		}

		[Fact]
		public void ConfigurationWithDriverKeysIsSavedAndOpenedAgain()
		{
			IPdaServerManager4 manager = server.Connect("admin", "");
			try
			{
				// a generic TCP interface and a Modbus module read the IO map's driver keys when saved and loaded
				global::IoConfig config = new global::IoConfig();
				config.AddInterface(ConnectionType.GenTcp);
				config.AddModule(config.CreateModule(DeviceType.Modbus_Gen));
				string xml = config.ToXmlString();
				IIoManagerXml io = (IIoManagerXml)manager;
				Assert.True(io.SetNewIOConfiguration(ref xml, new Validation()));
				((IPdaProjectManager)manager).SaveProject("driverkeys");
				xml = ConfigWithInputModule(io);
				Assert.True(io.SetNewIOConfiguration(ref xml, new Validation()));
				((IPdaProjectManager)manager).OpenProject("driverkeys");
				global::IoConfig opened = global::IoConfig.FromXmlString(io.GetIoConfigXml());
				Assert.Contains(opened.Interfaces, i => i is GenTcpDevice);
				Assert.Contains(opened.Modules, m => m.GetModuleType() == DeviceType.Modbus_Gen);
			}
			finally
			{
				manager.Disconnect();
			}
		}

		[Fact]
		public void LiveValuesComeFromTheBoardFileAndFromWrites()
		{
			IPdaServerManager4 manager = server.Connect("admin", "");
			try
			{
				IIoManagerXml io = (IIoManagerXml)manager;
				string xml = ConfigWithInputModule(io);
				Assert.True(io.SetNewIOConfiguration(ref xml, new Validation()));
				SignalId[] ids = InputSignals(io);
				// Each board file line has the form "id = value"; only the first two signals are
				// given values, so ids[2] gets its value only from the write below.
				File.WriteAllText(server.BoardFile, ids[0] + " = 3.5\n" + ids[1] + " = 1\n");
				Assert.True(manager.Start(new Validation()));

				LiveData live = new LiveData();
				IIoDataProvider provider = ((IIoManager)manager).CreateIoDataProvider(TimeSpan.FromMilliseconds(100));
				provider.Advise(live);
				// Clear empties the provider's channel list before the four requests are added as
				// one request id.
				provider.Clear();
				// 99:9 names no configured signal, so the provider has to mark it invalid, while
				// the other three stay valid.
				SignalRequest[] requests = { new SignalRequest(ids[0]), new SignalRequest(ids[1]), new SignalRequest(ids[2]), new SignalRequest(SignalId.Parse("99:9")) };
				int requestId = provider.AddChannels(ref requests);
				Assert.True(requests[0].valid && requests[1].valid && requests[2].valid);
				Assert.False(requests[3].valid);

				((IPdaSignalWriter)manager).WriteSignalValues(new[] { new Pair<SignalId, float>(ids[2], 7.25f) }, null);
				// Waits 1.5 s, enough for several 100 ms messages to arrive after the write.
				Thread.Sleep(1500);

				IoDataMessage last;
				// OnNewIoData adds messages on a remoting thread, so the list is read under the
				// same lock.
				lock (live.Messages)
				{
					Assert.NotEmpty(live.Messages);
					last = live.Messages[live.Messages.Count - 1];
				}
				Assert.Equal(requestId, last.requestId);
				// data holds one array per valid request in request order: analog values as
				// float[], the digital signal as bool[].
				float[] analog = (float[])last.data[0];
				Assert.NotEmpty(analog);
				Assert.Equal(3.5f, analog[analog.Length - 1]);
				Assert.True(((bool[])last.data[1])[0]);
				float[] written = (float[])last.data[2];
				Assert.Equal(7.25f, written[written.Length - 1]);
				Assert.True(last.timeRange.End > last.timeRange.Begin);

				provider.Unadvise(live);
				((IIoManager)manager).DeleteIoDataProvider();
				manager.Stop();
			}
			finally
			{
				manager.Disconnect();
			}
		}

		[Fact]
		public void ExpressionSignalIsComputedFromTheInputs()
		{
			IPdaServerManager4 manager = server.Connect("admin", "");
			try
			{
				IIoManagerXml io = (IIoManagerXml)manager;
				global::IoConfig config = new global::IoConfig();
				ModuleBase input = config.CreateModule(DeviceType.QPanelInput);
				config.AddModule(input);
				SignalValidator virtualModule = (SignalValidator)config.CreateModule(DeviceType.Virtual);
				config.AddModule(virtualModule);
				IExpressionSignal computed = virtualModule.AddSignal(true);
				// The expression doubles analog 0 and adds 1: with the board value 3.5 this gives
				// 3.5 * 2 + 1 = 8.
				computed.Info = new ExpressionInfo((SignalBase)computed, "[" + input.Links[0].Analog[0].Id + "] * 2 + 1");
				string xml = config.ToXmlString();
				Assert.True(io.SetNewIOConfiguration(ref xml, new Validation()));
				File.WriteAllText(server.BoardFile, input.Links[0].Analog[0].Id + " = 3.5\n");
				Assert.True(manager.Start(new Validation()));

				LiveData live = new LiveData();
				IIoDataProvider provider = ((IIoManager)manager).CreateIoDataProvider(TimeSpan.FromMilliseconds(100));
				provider.Advise(live);
				SignalRequest[] requests = { new SignalRequest(((SignalBase)computed).Id) };
				provider.AddChannels(ref requests);
				Assert.True(requests[0].valid);
				Thread.Sleep(1500);
				lock (live.Messages)
				{
					// The last value of the last message must already be the computed 8.
					float[] values = (float[])live.Messages[live.Messages.Count - 1].data[0];
					Assert.Equal(8f, values[values.Length - 1]);
				}
				provider.Unadvise(live);
				((IIoManager)manager).DeleteIoDataProvider();
				manager.Stop();
			}
			finally
			{
				manager.Disconnect();
			}
		}

		[Fact]
		public void ServerFilesCanBeBrowsedDownloadedAndUploaded()
		{
			IPdaServerManager4 manager = server.Connect("admin", "");
			try
			{
				IPdaServerFiles3 files = (IPdaServerFiles3)manager.GetServerSideFileHandler();
				string source = Path.Combine(server.DataFolder, "report.txt");
				File.WriteAllText(source, "12345");
				Assert.Contains(files.Browse(server.DataFolder, true), e => e.IsFile && e.Name == "report.txt");

				long size;
				IFileDownload download = files.DownloadFile(source, out size);
				Assert.Equal(5L, size);
				// The 5 bytes are expected to come back whole in the first portion.
				Assert.Equal("12345", System.Text.Encoding.ASCII.GetString(download.GetNextPortion()));

				string target = Path.Combine(server.DataFolder, "up", "copy.txt");
				// The upload goes into the "up" subfolder of the data folder. The loop waits up to
				// 50 * 100 ms = 5 s for the file to exist with 3 bytes, and then 200 ms more
				// before reading it.
				files.UploadFile(target, new Upload(System.Text.Encoding.ASCII.GetBytes("abc")), 3);
				for (int i = 0; i < 50 && (!File.Exists(target) || new FileInfo(target).Length < 3); i++)
				{
					Thread.Sleep(100);
				}
				Thread.Sleep(200);
				Assert.Equal("abc", File.ReadAllText(target));
			}
			finally
			{
				manager.Disconnect();
			}
		}

		[Fact]
		public void CameraConnectionThatFailsWithDisposeLeavesNoThreadRunning()
		{
			// a qualeliaCapture-CAM server that answers the status request, then resets the connection: the stream setup fails
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			Thread camServer = new Thread(() =>
			{
				using (Socket socket = listener.AcceptSocket())
				{
					byte[] request = new byte[10];
					for (int read = 0; read < request.Length; )
					{
						read += socket.Receive(request, read, request.Length - read, SocketFlags.None);
					}
					byte[] status = System.Text.Encoding.UTF8.GetBytes("camera 0");
					socket.Send(BitConverter.GetBytes(status.Length));
					socket.Send(status);
					socket.LingerState = new LingerOption(true, 0);
				}
			});
			camServer.Start();
			global::IoConfig io = new global::IoConfig();
			VideoServerConnection module = (VideoServerConnection)io.CreateModule(DeviceType.qualeliaCaptureCAM);
			module.VideoServerAddress = "127.0.0.1";
			module.VideoServerPortNr = ((IPEndPoint)listener.LocalEndpoint).Port;
			// CamConnection is internal and is created by reflection. Connect must return false,
			// and its videoDataThread field must be null, so no video thread is left running after
			// the failed setup.
			Type type = typeof(DeviceSubsystem).Assembly.GetType("CamConnection");
			object connection = Activator.CreateInstance(type, new object[] { module });
			try
			{
				Assert.False((bool)type.GetMethod("Connect").Invoke(connection, new object[] { null, true, null }));
				Assert.Null(type.GetField("videoDataThread", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(connection));
			}
			finally
			{
				// The thread is joined before the listener is stopped, so the accepted socket is
				// handled to the end.
				camServer.Join();
				listener.Stop();
			}
		}
	}

	/// <summary>Receives the live data messages of the server.</summary>
	public class LiveData : MarshalByRefObject, IIoDataEventHandler
	{
		/// <summary>
		/// Filled from remoting threads; readers lock on this list as OnNewIoData does.
		/// </summary>
		public readonly System.Collections.Generic.List<IoDataMessage> Messages = new System.Collections.Generic.List<IoDataMessage>();

		public void OnNewIoData(string serverName, IoDataMessage newData)
		{
			lock (Messages)
			{
				Messages.Add(newData);
			}
		}

		/// <summary>
		/// A null lifetime service keeps the callback reachable however long a test waits.
		/// </summary>
		public override object InitializeLifetimeService()
		{
			return null;
		}
	}

	/// <summary>Collects the validation messages of a start or a configuration.</summary>
	public class Validation : MarshalByRefObject, IValidateCallback
	{
		public readonly System.Collections.Generic.List<ValidationMessage> Messages = new System.Collections.Generic.List<ValidationMessage>();

		public void Report(ValidationMessage[] messages)
		{
			// Messages from several Report calls are added up, so one Validation can serve a check
			// and an apply in a row.
			Messages.AddRange(messages);
		}

		public override object InitializeLifetimeService()
		{
			return null;
		}
	}

	/// <summary>A client file sent in one portion.</summary>
	public class Upload : MarshalByRefObject, IFileDownload
	{
		private byte[] data;

		public Upload(byte[] data)
		{
			this.data = data;
		}

		/// <summary>
		/// Returns all the data on the first call and null on every later call. For example, the
		/// upload of "abc" yields its 3 bytes once and then null.
		/// </summary>
		public byte[] GetNextPortion()
		{
			byte[] portion = data;
			data = null;
			return portion;
		}

		/// <summary>
		/// Does nothing, since the whole file has already been handed over in one portion.
		/// </summary>
		public void Cancel()
		{
		}

		public override object InitializeLifetimeService()
		{
			return null;
		}
	}
}
