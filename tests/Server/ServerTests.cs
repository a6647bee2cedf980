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
using Xunit;

namespace qualelia.Tests.Server
{
	/// <summary>Starts bin/qualelia.Server.exe on free loopback ports with its own data folder and board input file.</summary>
	public sealed class ServerProcess : IDisposable
	{
		public readonly string DataFolder;
		public readonly string BoardFile;
		public readonly int Port;
		public readonly IPdaServer4 Server;
		private readonly Process process;
		private static bool channelRegistered;

		private static int FreePort()
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		public ServerProcess()
		{
			DataFolder = Path.Combine(Path.GetTempPath(), "qualelia-server-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(DataFolder);
			BoardFile = Path.Combine(DataFolder, "boards.txt");
			File.WriteAllText(BoardFile, "# board inputs\n");
			Port = FreePort();
			string exe = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(ServerProcess).Assembly.Location), "..", "..", "bin", "qualelia.Server.exe"));
			ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + exe + "\" /port:" + Port + " /discoveryport:" + FreePort());
			start.UseShellExecute = false;
			start.RedirectStandardInput = true;
			start.RedirectStandardOutput = true;
			start.EnvironmentVariables["QUALELIA_DATA_PATH"] = DataFolder;
			start.EnvironmentVariables["QUALELIA_BOARD_INPUTS"] = BoardFile;
			start.EnvironmentVariables["MONO_EVENTLOG_TYPE"] = "local:" + Path.Combine(DataFolder, "eventlog");
			process = Process.Start(start);
			process.StandardOutput.ReadLine(); // "listening on ..." once published

			if (!channelRegistered)
			{
				ChannelServices.RegisterChannel(new GenuineTcpChannel(new Hashtable { { "port", 0 } }, null, null), false);
				channelRegistered = true;
			}
			Server = (IPdaServer4)Activator.GetObject(typeof(IPdaServer4), "tcp://127.0.0.1:" + Port + "/PdaServer");
		}

		public IPdaServerManager4 Connect(string user, string password)
		{
			string name = "test";
			return (IPdaServerManager4)Server.Connect(new KeepAlive(), ref name, false, 1, user, password);
		}

		public void Dispose()
		{
			try
			{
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

			Assert.Throws<QualeliaLoginException>(() => server.Connect("admin", "wrong"));
			Assert.Throws<QualeliaLoginException>(() => server.Connect("nobody", ""));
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
				Assert.Equal(1024, manager.LicensedSignals);
				Assert.False(((IPdaLicenseManager)manager).AcquireLicense(3));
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
				admin.AddUser(new qualeliaPdaUser("operator", PdaServerRightsFlag.StopAcquisition, PdaClientRightsFlag.ChangeLayout), "secret");
				Assert.Contains(admin.GetUsers(), u => u.UserName == "operator");

				IPdaServerManager4 op = server.Connect("operator", "secret");
				try
				{
					Assert.Equal("operator", op.GetLoggedOnUser().UserName);
					// the operator has no user administration right
					Assert.Throws<QualeliaLoginException>(() => op.RemoveUser("admin"));
					Assert.Throws<QualeliaLoginException>(() => op.LoginAsUser("operator", "wrong"));
				}
				finally
				{
					op.Disconnect();
				}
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
				Assert.Equal("12345", System.Text.Encoding.ASCII.GetString(download.GetNextPortion()));

				string target = Path.Combine(server.DataFolder, "up", "copy.txt");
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
	}

	/// <summary>A client file sent in one portion.</summary>
	public class Upload : MarshalByRefObject, IFileDownload
	{
		private byte[] data;

		public Upload(byte[] data)
		{
			this.data = data;
		}

		public byte[] GetNextPortion()
		{
			byte[] portion = data;
			data = null;
			return portion;
		}

		public void Cancel()
		{
		}

		public override object InitializeLifetimeService()
		{
			return null;
		}
	}
}
