// Starts the acquisition server: creates PdaServer, initializes it, publishes it on the remoting transport of
// this machine and answers the network discovery; on stop (Enter, Ctrl+C or end of process) it calls Shutdown.
// The end of its input does not stop it, so it can run in the background.
//   mono qualelia.Server.exe [/port:N] [/discoveryport:N] [/start] [/ioconfig:file.io] [/datastoreconfig:file.ds] [/qdrsim:N]
// Settings (qualelia.Server.exe.config, appSettings): ServerPort, BindAddress, DiscoveryGroupAddress, DiscoveryPort,
// DataPath, BoardInputFile, LogFile.
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Threading;
using qualelia.Logging;

internal static class Program
{
	private static int Setting(string name, int value)
	{
		string text = ConfigurationManager.AppSettings[name];
		return string.IsNullOrEmpty(text) ? value : int.Parse(text);
	}

	private static IPAddress Setting(string name, IPAddress value)
	{
		string text = ConfigurationManager.AppSettings[name];
		return string.IsNullOrEmpty(text) ? value : IPAddress.Parse(text);
	}

	[STAThread]
	private static int Main(string[] args)
	{
		// the event history is kept in files below the data folder where there is no Windows event log
		if (Environment.OSVersion.Platform == PlatformID.Unix && Environment.GetEnvironmentVariable("MONO_EVENTLOG_TYPE") == null)
		{
			Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(AppPaths.DataFolder, "eventlog"));
		}
		// 005's files (IoConfig.txt, symbols) lie in the server's data folder
		ConfigLoader.DataDirectory = AppPaths.DataFolder;
		Directory.CreateDirectory(ConfigLoader.GetConfigFilePath(string.Empty));
		string logFile = ConfigurationManager.AppSettings["LogFile"];
		qualeliaLogger.Logger = new ServerEventLog(string.IsNullOrEmpty(logFile) ? AppPaths.GetProgramDataPath("log\\server.log") : logFile);

		PdaServer server = PdaServer.Instance;
		server.Initialize();
		server.ParseCommandLine(Array.FindAll(args, a => !a.ToLower().StartsWith("/port:") && !a.ToLower().StartsWith("/discoveryport:")));

		int port = Setting("ServerPort", server.ServerConfiguration.ServerPortNr);
		foreach (string arg in args)
		{
			if (arg.ToLower().StartsWith("/port:"))
			{
				port = int.Parse(arg.Substring(6));
			}
		}
		IPAddress bindAddress = Setting("BindAddress", IPAddress.Loopback);
		IPAddress discoveryAddress = qualelia.Utility.PdaMulticastGroupSettings.GroupAddress;
		int discoveryPort = qualelia.Utility.PdaMulticastGroupSettings.ServerPort;
		foreach (string arg in args)
		{
			if (arg.ToLower().StartsWith("/discoveryport:"))
			{
				discoveryPort = int.Parse(arg.Substring(15));
			}
		}

		server.Publish(port, bindAddress, discoveryAddress, discoveryPort);
		Console.WriteLine("qualelia server listening on tcp://{0}:{1}/{2} (discovery {3}:{4}); press Enter to stop", bindAddress, port, PdaServer.ObjectUri, discoveryAddress, discoveryPort);

		int stopping = 0;
		ThreadStart stop = delegate
		{
			if (Interlocked.Exchange(ref stopping, 1) == 0)
			{
				server.Unpublish();
				server.Shutdown();
			}
		};
		Console.CancelKeyPress += delegate(object sender, ConsoleCancelEventArgs e)
		{
			e.Cancel = true;
			stop();
		};
		AppDomain.CurrentDomain.ProcessExit += delegate
		{
			stop();
		};
		Thread input = new Thread(delegate()
		{
			string line = Console.ReadLine();
			if (line != null)
			{
				stop();
			}
		});
		input.IsBackground = true;
		input.Start();
		server.WaitForStop();
		stop();
		qualeliaLogger.Logger.Close();
		return 0;
	}
}
