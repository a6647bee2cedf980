/*
 * Drives one running server process through the interfaces a client uses. It covers archiver
 * recording with triggers, cleanup, file naming and filter profiles, and it also covers diagnosis
 * commands, technostring reception and OPC reads. Each test connects as admin and loads an IO
 * configuration. It rewrites archiver level 0 through ConfigureLevel, starts acquisition, sets
 * input values by rewriting the server's board file, and disconnects in finally. Results depend on
 * real time, so tests wait with sleeps or polling loops and assert ranges. The handler classes
 * receive server callbacks and keep only the newest one.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using qualelia;
using qualelia.IoConfiguration;
using qualelia.Server.Archiver;
using Xunit;

namespace qualelia.Tests.Server
{
	/// <summary>
	/// Every test here shares the single ServerProcess fixture and its board file. They run one
	/// after another, and with DisableParallelization they also never run alongside other
	/// collections.
	/// </summary>
	[CollectionDefinition("ArchiverServer", DisableParallelization = true)]
	public class ArchiverServerCollection : ICollectionFixture<ServerProcess>
	{
	}

	/// <summary>Archiver, recorded files, diagnosis and OPC of the server, called as a client calls them.</summary>
	[Collection("ArchiverServer")]
	public partial class ArchiverTests
	{
		/// <summary>
		/// xUnit supplies this fixture and shares it across all tests of the collection, so a test
		/// must leave the server disconnected but still running.
		/// </summary>
		private readonly ServerProcess server;

		public ArchiverTests(ServerProcess server)
		{
			this.server = server;
		}

		// one QPanel input module (a free module type) as module 1; its analog input 1:0 reads 2.5 from the board stand-in
		private static void SetInput(IPdaServerManager4 manager, ServerProcess server)
		{
			// The board file is written before the configuration is loaded, so input 1:0 already
			// reads 2.5 when acquisition starts; tests that need other values rewrite this file
			// later.
			File.WriteAllText(server.BoardFile, "1:0 = 2.5\n");
			global::IoConfig config = new global::IoConfig();
			ModuleBase module = config.CreateModule(DeviceType.QPanelInput);
			module.ModuleNr = 1;
			config.AddModule(module);
			string xml = config.ToXmlString();
			// A null validation argument means only the boolean result is checked; a refused
			// configuration fails the test here.
			Assert.True(((IIoManagerXml)manager).SetNewIOConfiguration(ref xml, null));
		}

		// level 0 records signal 1:0 into a new folder, named base + index; it starts and stops only by a trigger; no QDR level
		private string ConfigureLevel(IPdaServerManager4 manager, Action<ArchiverConfiguration, ArchiverLevelConfiguration> adjust)
		{
			// The same connected manager object also implements IArchiver, IIoManager and the
			// other client interfaces used below, so casting is how each feature is reached.
			IArchiver archiver = (IArchiver)manager;
			// The current configuration is read, modified in place and sent back whole, so
			// settings of other levels are kept as the server had them.
			ArchiverConfiguration config = archiver.ArchiverConfig;
			ArchiverLevelConfiguration level = config.Levels[0];
			level.Active = true;
			level.UnconditionalStart = false;
			level.UnconditionalStop = false;
			level.StartTrigger = new TriggerConfiguration();
			level.StopTrigger = new TriggerConfiguration();
			level.Signals.Clear();
			// The recorded signal uses the first existing profile; ProfileFiltersToItsTimebase
			// replaces it with its own profile inside adjust.
			level.Signals.Add(new ArchiverSignal(new SignalId(1, 0, false), (Profile)config.Profiles[0]));
			// A fresh GUID folder per call keeps files from earlier tests out of
			// Directory.GetFiles, and the trailing separator makes StartsWith(folder, ...) match
			// only paths inside it.
			string folder = Path.Combine(server.DataFolder, "dat" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
			level.FileConfig.BaseDirectory = folder;
			level.FileConfig.BackupDirectory = folder;
			level.FileConfig.AutoCleanup = false;
			level.FileConfig.FileNaming = FileNamingEnum.Default;
			level.FileConfig.SubDirOrg = SubdirectoryOrganization.None;
			config.QdrLevel = null;
			// adjust runs after all defaults are set, so a test can override any of them, for
			// example turning AutoCleanup back on.
			adjust(config, level);
			// The configuration is passed by ref; a refused configuration fails the calling test
			// here.
			Assert.True(archiver.SetNewArchiverConfiguration(ref config, null));
			return folder;
		}

		[Fact]
		public void RecordsBySignalTriggerAndReadsTheFileBack()
		{
			IPdaServerManager4 manager = server.Connect("admin", "");
			try
			{
				SetInput(manager, server);
				// 1:1 rising above 0.5 starts the file, falling below 0.5 stops it; staying above 0.5 starts none
				string folder = ConfigureLevel(manager, (config, level) =>
				{
					level.StartTrigger.TriggerSignal = new SignalId(1, 1, false);
					level.StartTrigger.Type = TriggerType.RisingEdge;
					level.StartTrigger.Level = 0.5;
					level.StopTrigger.TriggerSignal = new SignalId(1, 1, false);
					level.StopTrigger.Type = TriggerType.FallingEdge;
					level.StopTrigger.Level = 0.5;
				});
				// 1:1 is already above 0.5 before Start, so no rising edge occurs at start and the
				// level must still wait for a trigger.
				File.WriteAllText(server.BoardFile, "1:0 = 2.5\n1:1 = 1.0\n");
				Assert.True(manager.Start(null));
				Thread.Sleep(500);
				IArchiver archiver = (IArchiver)manager;
				Assert.Equal(ArchiverFileStatusEnum.WaitForTrigger, archiver.ArchiverStatus.Levels[0].Files[0].Status);
				// Dropping 1:1 to 0 and raising it again after 300 ms produces the rising edge
				// that starts the file.
				File.WriteAllText(server.BoardFile, "1:0 = 2.5\n1:1 = 0\n");
				Thread.Sleep(300);
				File.WriteAllText(server.BoardFile, "1:0 = 2.5\n1:1 = 1.0\n");
				Thread.Sleep(1000);
				Assert.Equal(ArchiverFileStatusEnum.Recording, archiver.ArchiverStatus.Levels[0].Files[0].Status);
				// The fall below 0.5 is a falling edge that closes the file before Stop, so
				// exactly one file results.
				File.WriteAllText(server.BoardFile, "1:0 = 2.5\n1:1 = 0\n");
				Thread.Sleep(500);
				manager.Stop();
				string[] files = Directory.GetFiles(folder, "*.dat");
				Assert.Single(files);

				IPdaDatFileReader reader = (IPdaDatFileReader)((IIoManager2)manager).CreateProvider(typeof(IPdaDatFileReader));
				reader.Open(files[0], "", "");
				long timebase, offset;
				float[] values = reader.ReadSignal("1:0", out timebase, out offset);
				// Unfiltered samples come at a timebase of 10, which matches the 10 ms samples the
				// profile test compares against.
				Assert.Equal(10L, timebase);
				// Recording runs for about the one second between the rise and the fall, so
				// roughly 100 samples are expected; 70 to 130 absorbs sleep and file polling
				// jitter.
				Assert.InRange(values.Length, 70, 130);
				Assert.All(values, v => Assert.Equal(2.5f, v));
				Assert.Equal(1, reader.GetConfig().Modules.Length);
				// The file's time range must match sample count times 10; for 100 values it must
				// lie between 999 and 1001 ms.
				Assert.InRange(reader.GetTimeRange().Range.TotalMilliseconds, values.Length * 10 - 1, values.Length * 10 + 1);
				reader.Close();
			}
			finally
			{
				manager.Disconnect();
			}
		}

		[Fact]
		public void ManualTriggerStatusAndCleanup()
		{
			IPdaServerManager4 manager = server.Connect("admin", "");
			try
			{
				SetInput(manager, server);
				string folder = ConfigureLevel(manager, (config, level) =>
				{
					level.FileConfig.AutoCleanup = true;
					level.FileConfig.CleanupMode = CleanupModeEnum.MaxNrFiles;
					level.FileConfig.MaxFiles = 1;
				});
				IArchiver archiver = (IArchiver)manager;
				Assert.True(manager.Start(null));
				// With both unconditional flags off, ManualTrigger(0, true) is what starts
				// recording on level 0.
				archiver.ManualTrigger(0, true);
				Thread.Sleep(300);
				ArchStatus status = archiver.ArchiverStatus;
				Assert.True(status.Running);
				Assert.True(status.Levels[0].Active);
				// The name of the first file is kept so the test can show later that cleanup
				// removed it.
				string first = status.Levels[0].Files[0].FileName;
				Assert.StartsWith(folder, first);
				archiver.ManualTrigger(0, false);
				// Stopping and starting again closes the first file and opens a second one in the
				// same folder.
				archiver.ManualTrigger(0, true);
				Thread.Sleep(300);
				archiver.ManualTrigger(0, false);
				manager.Stop();
				// the cleanup keeps only the newest file
				string[] files = Directory.GetFiles(folder, "*.dat");
				Assert.Single(files);
				Assert.NotEqual(first, files[0]);
			}
			finally
			{
				manager.Disconnect();
			}
		}

		[Fact]
		public void QuotaCleanupKeepsTheNewestFilesUnderTheQuota()
		{
			IPdaServerManager4 manager = server.Connect("admin", "");
			try
			{
				SetInput(manager, server);
				string folder = ConfigureLevel(manager, (config, level) =>
				{
					level.FileConfig.AutoCleanup = true;
					level.FileConfig.CleanupMode = CleanupModeEnum.Quota;
					level.FileConfig.Quota = 1;
				});
				// two older files of 600 KB: with the new file they pass the quota of 1 MB
				string[] older = { Path.Combine(folder, "a.dat"), Path.Combine(folder, "b.dat") };
				for (int i = 0; i < older.Length; i++)
				{
					File.WriteAllBytes(older[i], new byte[600 * 1024]);
					// i = 0 gives a.dat a write time two hours back and i = 1 gives b.dat one hour
					// back, so a.dat is the oldest file.
					File.SetLastWriteTime(older[i], DateTime.Now.AddHours(i - 2));
				}
				IArchiver archiver = (IArchiver)manager;
				Assert.True(manager.Start(null));
				archiver.ManualTrigger(0, true);
				Thread.Sleep(300);
				archiver.ManualTrigger(0, false);
				manager.Stop();
				Assert.False(File.Exists(older[0]));
				Assert.True(File.Exists(older[1]));
				Assert.Equal(2, Directory.GetFiles(folder, "*.dat").Length);
			}
			finally
			{
				manager.Disconnect();
			}
		}

		[Fact]
		public void DayLevelWritesADatedFileIntoADatedFolder()
		{
			IPdaServerManager4 manager = server.Connect("admin", "");
			try
			{
				SetInput(manager, server);
				// a date-only name in a folder per day (yyMMdd)
				string folder = ConfigureLevel(manager, (config, level) =>
				{
					level.FileConfig.SubDirOrg = SubdirectoryOrganization.Day;
					level.FileConfig.FileNaming = FileNamingEnum.Date;
				});
				IArchiver archiver = (IArchiver)manager;
				Assert.True(manager.Start(null));
				archiver.ManualTrigger(0, true);
				Thread.Sleep(300);
				archiver.ManualTrigger(0, false);
				manager.Stop();
				// Both the day folder (yyMMdd) and the date in the file name are computed from
				// DateTime.Now after Stop and compared with what the server wrote.
				string file = Assert.Single(Directory.GetFiles(Path.Combine(folder, DateTime.Now.ToString("yyMMdd")), "*.dat"));
				Assert.Contains(DateTime.Now.ToString("yyyy-MM-dd_"), Path.GetFileName(file));
			}
			finally
			{
				manager.Disconnect();
			}
		}

		[Fact]
		public void LevelInsideAnotherLevelsFolderIsRefused()
		{
			IPdaServerManager4 manager = server.Connect("admin", "");
			try
			{
				SetInput(manager, server);
				// An empty adjust keeps the defaults, so level 0 owns the GUID folder and the new
				// level below is placed inside it.
				string folder = ConfigureLevel(manager, (config, level) => { });
				IArchiver archiver = (IArchiver)manager;
				// A fresh copy of the configuration is read, so the accepted level 0 stays as the
				// server holds it and only the copy gains the extra level.
				ArchiverConfiguration changed = archiver.ArchiverConfig;
				ArchiverLevelConfiguration inner = changed.AddLevel(null);
				inner.FileConfig.BaseDirectory = inner.FileConfig.BackupDirectory = Path.Combine(folder, "inner");
				Validation refused = new Validation();
				// A Validation object collects the server's reasons; the whole configuration is
				// refused even though level 0 alone was accepted above.
				Assert.False(archiver.SetNewArchiverConfiguration(ref changed, refused));
				Assert.Contains(refused.Messages, m => m.message.StartsWith("Archiver level sub dir"));
			}
			finally
			{
				manager.Disconnect();
			}
		}

		[Fact]
		public void ProfileFiltersToItsTimebase()
		{
			IPdaServerManager4 manager = server.Connect("admin", "");
			try
			{
				SetInput(manager, server);
				// averages of 100 ms instead of the 10 ms samples
				string folder = ConfigureLevel(manager, (config, level) =>
				{
					// A new profile is added to the configuration and given to the signal inside
					// adjust, so one SetNewArchiverConfiguration call sends both.
					Profile average = new Profile("Average100", true);
					average.AbsoluteTimebase = true;
					average.Timebase = 1000000;
					average.FilterMode = FilteringMode.Average;
					config.Profiles.Add(average);
					((ArchiverSignal)level.Signals[0]).Profile = average;
				});
				IArchiver archiver = (IArchiver)manager;
				Assert.True(manager.Start(null));
				archiver.ManualTrigger(0, true);
				Thread.Sleep(1000);
				archiver.ManualTrigger(0, false);
				manager.Stop();

				IPdaDatFileReader reader = (IPdaDatFileReader)((IIoManager2)manager).CreateProvider(typeof(IPdaDatFileReader));
				reader.Open(Directory.GetFiles(folder, "*.dat")[0], "", "");
				long timebase, offset;
				float[] values = reader.ReadSignal("1:0", out timebase, out offset);
				reader.Close();
				// The file stores the profile's timebase of 100 instead of the raw 10.
				Assert.Equal(100L, timebase);
				// About one second of recording in 100 ms windows gives about 10 values, and 7 to
				// 13 allows for timing.
				Assert.InRange(values.Length, 7, 13);
				Assert.All(values, v => Assert.Equal(2.5f, v));
			}
			finally
			{
				manager.Disconnect();
			}
		}

		[Theory]
		[InlineData(FilteringMode.Average, 0, 5)]
		[InlineData(FilteringMode.Min, 0, 5)]
		[InlineData(FilteringMode.Max, 5, 0)]
		public void FilterProfileTakesOnlyTheSamplesOfEachWindow(FilteringMode mode, int before, int after)
		{
			IPdaServerManager4 manager = server.Connect("admin", "");
			try
			{
				SetInput(manager, server);
				string folder = ConfigureLevel(manager, (config, level) =>
				{
					Profile average = new Profile("Filter100", true);
					average.AbsoluteTimebase = true;
					average.Timebase = 1000000;
					average.FilterMode = mode;
					config.Profiles.Add(average);
					((ArchiverSignal)level.Signals[0]).Profile = average;
				});
				// 1:0 reads one value for a second of acquisition, then another from before the file starts: every 100 ms window holds only the second
				File.WriteAllText(server.BoardFile, "1:0 = " + before + "\n");
				IArchiver archiver = (IArchiver)manager;
				Assert.True(manager.Start(null));
				Thread.Sleep(1000);
				// The switch to after comes 500 ms before the trigger, so the new value is already
				// in effect when the file opens.
				File.WriteAllText(server.BoardFile, "1:0 = " + after + "\n");
				Thread.Sleep(500);
				archiver.ManualTrigger(0, true);
				Thread.Sleep(1000);
				archiver.ManualTrigger(0, false);
				manager.Stop();

				IPdaDatFileReader reader = (IPdaDatFileReader)((IIoManager2)manager).CreateProvider(typeof(IPdaDatFileReader));
				reader.Open(Directory.GetFiles(folder, "*.dat")[0], "", "");
				long timebase, offset;
				float[] values = reader.ReadSignal("1:0", out timebase, out offset);
				reader.Close();
				Assert.InRange(values.Length, 7, 13);
				// Every window must hold only after, which shows that samples from before the file
				// never enter a filter window.
				Assert.All(values, v => Assert.Equal((float)after, v));
			}
			finally
			{
				manager.Disconnect();
			}
		}

		[Fact]
		public void DiagnosisCountsTheCyclesOfTheRunningAcquisition()
		{
			IPdaServerManager4 manager = server.Connect("admin", "");
			try
			{
				SetInput(manager, server);
				IDiagnoseProvider diagnosis = ((IIoManager)manager).CreateDiagnoseProvider();
				DiagnoseHandler handler = new DiagnoseHandler();
				diagnosis.Advise(handler);
				Assert.True(manager.Start(null));
				// The request asks for the interrupt counter; the 200 is passed as given, and
				// answers arrive through handler.OnNewDiagnoseInfo.
				diagnosis.SetRequests(new[] { new DiagnoseRequest { RequestType = DiagnoseRequestType.InterruptCounter } }, 200);
				for (int i = 0; i < 30 && handler.Last == null; i++)
				{
					Thread.Sleep(100);
				}
				long first = (long)handler.Last[0];
				Thread.Sleep(600);
				// A second read 600 ms later must show a larger counter, which shows the cycles
				// are still being counted.
				long second = (long)handler.Last[0];
				manager.Stop();
				Assert.True(first > 0 && second > first);
			}
			finally
			{
				manager.Disconnect();
			}
		}

		[Fact]
		public void DiagnosisCommandsReachTheServersHandlers()
		{
			IPdaServerManager4 manager = server.Connect("admin", "");
			try
			{
				IDiagnoseProvider3 diagnosis = (IDiagnoseProvider3)((IIoManager)manager).CreateDiagnoseProvider();
				// Plugin functions come back as a SortedList keyed by plugin name, and the
				// server's own entry must be among them.
				SortedList plugins = (SortedList)diagnosis.DoCommandEx(DiagCommandType.GetPluginFunctions, null);
				Assert.True(plugins.ContainsKey("~qualeliaPDAServer~"));

				// an engineering project in the project database stand-in's format; the hardware database needs Jet, which is not here
				string db = Path.Combine(server.DataFolder, "xpact" + Guid.NewGuid().ToString("N"), "db");
				Directory.CreateDirectory(db);
				// Here() resolves the path from this source file's folder, so the project files
				// are found wherever the tests run from.
				foreach (string file in Directory.GetFiles(Path.Combine(Here(), "..", "XPactAdb", "data", "proj1", "db")))
				{
					File.Copy(file, Path.Combine(db, Path.GetFileName(file)));
				}
				ProjectData project = new ProjectData();
				project.ProjectDb = Path.Combine(db, "proj.mdb");
				project.HardwareDb = Path.Combine(db, "hwdb.mdb");
				// Both database paths are then overwritten with empty files, so a copied proj.mdb
				// or hwdb.mdb is replaced by an empty one.
				File.WriteAllText(project.ProjectDb, "");
				File.WriteAllText(project.HardwareDb, "");
				XPactProgress progress = new XPactProgress();
				Assert.True((bool)diagnosis.DoCommandEx(DiagCommandType.XPactLoadProject, new XPactLoadProjectArgs { Project = project, Progress = progress }));
				// The load runs asynchronously and reports through progress; Done is set by
				// Completed, and the wait gives up after 20 s.
				Assert.True(progress.Done.WaitOne(20000));
				// the project database was read; the loader's own error about the hardware database ends the load
				Assert.True(progress.Steps.Count >= 2);
				Assert.Contains(progress.Errors, e => e.Contains(project.HardwareDb));
			}
			finally
			{
				manager.Disconnect();
			}
		}

		[Fact]
		public void MmcAddressbooksThatFailToGenerateAreTriedAgain()
		{
			// the addressbook generator is not here, so each generation fails: a.adr (older than a.loc) and b.adr (none) stay out of date
			string symbols = Path.Combine(Path.GetTempPath(), "mmc" + Guid.NewGuid().ToString("N"));
			// The MMC folder lies under the test run's base directory and is deleted in finally
			// together with the symbol folder.
			string mmc = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MMC");
			Directory.CreateDirectory(Path.Combine(symbols, "cpu1"));
			Directory.CreateDirectory(Path.Combine(mmc, "cpu1"));
			File.WriteAllText(Path.Combine(symbols, "cpu1", "a.loc"), "");
			File.WriteAllText(Path.Combine(symbols, "cpu1", "b.loc"), "");
			File.WriteAllText(Path.Combine(mmc, "cpu1", "a.adr"), "");
			// a.loc is dated one day after a.adr, so a.adr counts as out of date; b.loc has no
			// .adr at all.
			File.SetLastWriteTimeUtc(Path.Combine(symbols, "cpu1", "a.loc"), new DateTime(2020, 1, 2, 0, 0, 0, DateTimeKind.Utc));
			File.SetLastWriteTimeUtc(Path.Combine(mmc, "cpu1", "a.adr"), new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc));
			MmcSettings settings = new MmcSettings();
			settings.AddressbookPath = symbols;
			try
			{
				Assert.True(AddressbookUpdater.UpdateAddressbooks(settings, true));
				// The second call runs over the same out-of-date addressbooks, and both calls must
				// still return true.
				Assert.True(AddressbookUpdater.UpdateAddressbooks(settings, true));
			}
			finally
			{
				Directory.Delete(mmc, true);
				Directory.Delete(symbols, true);
			}
		}

		[Fact]
		public void OpenPcsAddressbookCommandWritesTheServerLog()
		{
			IPdaServerManager4 manager = server.Connect("admin", "");
			try
			{
				IDiagnoseProvider3 diagnosis = (IDiagnoseProvider3)((IIoManager)manager).CreateDiagnoseProvider();
				// no OpenPCS session is here: the command answers the session's error, and the server's log keeps both steps
				string error = (string)diagnosis.DoCommandEx(DiagCommandType.CreateOpenPcsAdb, "plc1");
				Assert.False(string.IsNullOrEmpty(error));
				// FileShare.ReadWrite lets the test read the log while the server keeps it open
				// for writing.
				using (StreamReader reader = new StreamReader(new FileStream(Path.Combine(server.DataFolder, "log", "server.log"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
				{
					string log = reader.ReadToEnd();
					Assert.Contains("Creating addressbook", log);
					// The error line in the log must carry exactly the text the command returned.
					Assert.Contains("**** ERROR **** : " + error, log);
				}
			}
			finally
			{
				manager.Disconnect();
			}
		}

		/// <summary>
		/// CallerFilePath fills file with the calling source file's path at build time, and the
		/// method returns that file's folder.
		/// </summary>
		private static string Here([System.Runtime.CompilerServices.CallerFilePath] string file = "")
		{
			return Path.GetDirectoryName(file);
		}

		/// <summary>
		/// Collects the progress callbacks of an XPact load; Done is set when Completed is called,
		/// whether or not an error is passed.
		/// </summary>
		public class XPactProgress : MarshalByRefObject, IXPactProgressReporter
		{
			public readonly System.Collections.Generic.List<string> Steps = new System.Collections.Generic.List<string>();
			public readonly System.Collections.Generic.List<string> Errors = new System.Collections.Generic.List<string>();
			public readonly ManualResetEvent Done = new ManualResetEvent(false);

			public void ReportProgress(int percent, string msg)
			{
				Steps.Add(msg);
			}

			public void ReportError(string errorMsg)
			{
				Errors.Add(errorMsg);
			}

			public void Completed(object project, Exception error)
			{
				Done.Set();
			}

			/// <summary>
			/// A null lease keeps this object reachable for server callbacks however long the load
			/// takes; the handler classes below do the same.
			/// </summary>
			public override object InitializeLifetimeService()
			{
				return null;
			}
		}

		// a TCP technostring interface the server listens on (loopback port); a technostring ends with CR
		private static CTechnostringInterfaceConfig TcpInterface()
		{
			// Binding to port 0 lets the system pick a free loopback port, which is released again
			// so the server can listen on it.
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			CTechnostringInterfaceConfig itf = new CTechnostringInterfaceConfig(TechnostringInterfaceType.TCPIP);
			itf.PortNr = port;
			itf.Active = false;
			itf.Terminator = 13;
			return itf;
		}

		// sends the technostrings and waits until the status of the id counts them
		private static CTechnostringStatus SendTechnostrings(IPdaServerManager4 manager, int port, int id, string text, int count)
		{
			using (TcpClient sender = new TcpClient())
			{
				sender.Connect(IPAddress.Loopback, port);
				byte[] bytes = System.Text.Encoding.ASCII.GetBytes(text);
				sender.GetStream().Write(bytes, 0, bytes.Length);
				CTechnostringStatus status = null;
				// Polls for up to 3 s. The last status is returned even when the count is never
				// reached, and the caller's assertions then fail.
				for (int i = 0; i < 30; i++)
				{
					Thread.Sleep(100);
					status = ((IIoManager)manager).GetTechnostringStatus(id);
					if (status.MessageCounter == count)
					{
						break;
					}
				}
				return status;
			}
		}

		[Fact]
		public void ConfiguredTechnostringNamesTheRecordedFile()
		{
			IPdaServerManager4 manager = server.Connect("admin", "");
			try
			{
				// the input module and a technostring "Coil" whose first 8 characters are the section "Id"
				File.WriteAllText(server.BoardFile, "1:0 = 2.5\n");
				global::IoConfig config = new global::IoConfig();
				ModuleBase module = config.CreateModule(DeviceType.QPanelInput);
				module.ModuleNr = 1;
				config.AddModule(module);
				CTechnostringInterfaceConfig itf = TcpInterface();
				CTechnostringConfig techno = new CTechnostringConfig("Coil", itf);
				CTechnostringConfig.CTechnostringSection section = new CTechnostringConfig.CTechnostringSection();
				section.Name = "Id";
				section.StartIndex = 0;
				// Indexes 0 through 7 take the first 8 characters, so "COIL4711 LINE2" gives the
				// Id "COIL4711".
				section.StopIndex = 7;
				techno.Sections.Add(section);
				config.TechnoConfig.Technostrings.Add(techno);
				string xml = config.ToXmlString();
				Assert.True(((IIoManagerXml)manager).SetNewIOConfiguration(ref xml, null));
				string folder = ConfigureLevel(manager, (archiver, level) =>
				{
					level.FileConfig.AddTechno = true;
					// "Coil.Id" names the technostring and its section, and that section's text
					// becomes the recorded file's name.
					level.FileConfig.TechnoFileName = "Coil.Id";
					level.FileConfig.TechnoFileNameAtStart = true;
				});
				TechnostringHandler handler = new TechnostringHandler();
				((IIoManager)manager).Advise(handler, IoManagerEventFlag.TechnostringReceived);
				Assert.True(manager.Start(null));
				// a text for a section the technostring does not configure
				((IPdaSignalWriter)manager).WriteSignalValues(null, new[] { new qualelia.Utility.Pair<string, string>("Coil.Nope", "-") });
				// the status and the event of a configured technostring go by its place in the configuration
				CTechnostringStatus status = SendTechnostrings(manager, itf.PortNr, 0, "COIL4711 LINE2\r", 1);
				Assert.Equal("COIL4711 LINE2", status.CurrentString);
				for (int i = 0; i < 30 && handler.Last == null; i++)
				{
					Thread.Sleep(100);
				}
				Assert.Equal("0:COIL4711 LINE2", handler.Last);
				((IArchiver)manager).ManualTrigger(0, true);
				Thread.Sleep(300);
				((IArchiver)manager).ManualTrigger(0, false);
				// This check runs before Stop, so the file named after the section is already on
				// disk once the manual trigger ends.
				Assert.True(File.Exists(Path.Combine(folder, "COIL4711.dat")));
				// a client's text value stands in the section until the next technostring
				((IPdaSignalWriter)manager).WriteSignalValues(null, new[] { new qualelia.Utility.Pair<string, string>("Coil.Id", "COIL4712") });
				((IArchiver)manager).ManualTrigger(0, true);
				Thread.Sleep(300);
				((IArchiver)manager).ManualTrigger(0, false);
				manager.Stop();
				Assert.True(File.Exists(Path.Combine(folder, "COIL4712.dat")));
			}
			finally
			{
				manager.Disconnect();
			}
		}

		[Fact]
		public void TechnostringDiagnosisReceivesOverTcp()
		{
			IPdaServerManager4 manager = server.Connect("admin", "");
			try
			{
				CTechnostringInterfaceConfig itf = TcpInterface();
				ITechnostringDiagnoseProvider diagnosis = ((IIoManager)manager).CreateTechnostringDiagnoseProvider();
				// A diagnosis technostring gets its own id, which GetTechnostringStatus uses; it
				// is deleted after the checks.
				int id = diagnosis.CreateDiagTechnostring(itf);
				// Both technostrings go out in one write, so the server has to split them at each
				// CR: the count becomes 2 and the current string is the last one.
				CTechnostringStatus status = SendTechnostrings(manager, itf.PortNr, id, "COIL4711\rCOIL4712\r", 2);
				Assert.Equal(2L, status.MessageCounter);
				Assert.Equal("COIL4712", status.CurrentString);
				diagnosis.DeleteDiagTechnostring(id);
			}
			finally
			{
				manager.Disconnect();
			}
		}

		[Fact]
		public void TechnostringDiagnosisReadsAWholeTextFile()
		{
			IPdaServerManager4 manager = server.Connect("admin", "");
			try
			{
				CTechnostringInterfaceConfig itf = new CTechnostringInterfaceConfig(TechnostringInterfaceType.Text);
				itf.FileName = Path.Combine(server.DataFolder, "techno" + Guid.NewGuid().ToString("N") + ".txt");
				itf.Terminator = 13;
				ITechnostringDiagnoseProvider diagnosis = ((IIoManager)manager).CreateTechnostringDiagnoseProvider();
				int id = diagnosis.CreateDiagTechnostring(itf);
				// 300 technostrings of 100 bytes in one file
				System.Text.StringBuilder text = new System.Text.StringBuilder();
				for (int i = 1; i <= 300; i++)
				{
					// "COIL", 4 digits, 91 X and a CR make 100 bytes per technostring, so 300 of
					// them make 30000 bytes.
					text.Append("COIL" + i.ToString("D4") + new string('X', 91) + "\r");
				}
				File.WriteAllText(itf.FileName + ".tmp", text.ToString());
				// Writing under a temporary name and then moving makes the file appear whole, so
				// the server never reads a partial file.
				File.Move(itf.FileName + ".tmp", itf.FileName);
				// The server removes the file once it has read it; the loop waits up to 5 s for
				// that, and 200 ms more gives the status time to settle.
				for (int i = 0; i < 50 && File.Exists(itf.FileName); i++)
				{
					Thread.Sleep(100);
				}
				Thread.Sleep(200);
				CTechnostringStatus status = ((IIoManager)manager).GetTechnostringStatus(id);
				diagnosis.DeleteDiagTechnostring(id);
				Assert.Equal(300L, status.MessageCounter);
				// The current string must be the 300th, which shows that the whole file was read
				// in order.
				Assert.StartsWith("COIL0300", status.CurrentString);
			}
			finally
			{
				manager.Disconnect();
			}
		}

		[Fact]
		public void OpcDiagnosisBrowsesConnectsAndReadsAnItem()
		{
			// The data file is written before connecting, so the item already has a value when it
			// is added.
			File.WriteAllText(Path.Combine(server.DataFolder, "opc.txt"), "Sim.Server.1/Line1.Speed = 12.5\n");
			IPdaServerManager4 manager = server.Connect("admin", "");
			try
			{
				IOPCDiagnoseProvider opc = ((IIoManager)manager).CreateOPCDiagnoseProvider();
				Assert.Contains("Sim.Server.1", opc.BrowseOPCServers("localhost", new UserAccount()));
				IOPCServerProxy proxy = opc.Connect("Sim.Server.1", "localhost", new UserAccount());
				OpcHandler handler = new OpcHandler();
				proxy.Advise(OPCEventFlag.DataChange, handler);
				OPCItemInfo[] items = proxy.AddItems(new[] { "Line1.Speed" });
				for (int i = 0; i < 30 && handler.Last == null; i++)
				{
					Thread.Sleep(100);
				}
				proxy.Disconnect();
				// The data change must carry the same client handle AddItems returned, which ties
				// the value to the requested item.
				Assert.Equal(items[0].ClientHandle, handler.Last[0].ClientHandle);
				Assert.Equal(12.5, Convert.ToDouble(handler.Last[0].DataValue));
			}
			finally
			{
				manager.Disconnect();
			}
		}
	}

	public class DiagnoseHandler : MarshalByRefObject, IDiagnoseEventHandler
	{
		/// <summary>
		/// Each callback overwrites this array, so the test always sees the newest diagnosis
		/// answer, and null means none has arrived yet.
		/// </summary>
		public object[] Last;

		public void OnNewDiagnoseInfo(string serverName, int requestId, object[] info)
		{
			Last = info;
		}

		public override object InitializeLifetimeService()
		{
			return null;
		}
	}

	public class TechnostringHandler : MarshalByRefObject, IIoManagerEventHandler
	{
		public string Last;

		/// <summary>
		/// Left empty because these tests only subscribe to TechnostringReceived.
		/// </summary>
		public void OnIoConfigChanged(string serverName, string initiator, CIoConfig newConfig)
		{
		}

		public void OnTechnostringReceived(string serverName, int id, string technostring)
		{
			// Stores "id:technostring", for example "0:COIL4711 LINE2" for the first configured
			// technostring.
			Last = id + ":" + technostring;
		}

		public override object InitializeLifetimeService()
		{
			return null;
		}
	}

	public class OpcHandler : MarshalByRefObject, IOPCEventHandler
	{
		public OPCItemData[] Last;

		public void OnOPCShutdown(object sender, EventArgs e)
		{
		}

		public void OnOPCDataChange(object sender, OPCItemData[] itemData)
		{
			// Only the newest batch is kept, and the test matches its first entry against the
			// added item.
			Last = itemData;
		}

		public override object InitializeLifetimeService()
		{
			return null;
		}
	}
}
