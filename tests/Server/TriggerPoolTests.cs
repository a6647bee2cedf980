/*
 * Checks that a level whose start trigger uses the trigger pool begins a .dat file only once a
 * trigger-module signal turns true. The test drives the QPanel input 1:0 through the server's
 * board file and loads an IO configuration in which trigger 2:0 is the expression [1:0] > 2. It
 * then puts 2:0 into level 0's start pool. With the input at 0 no file may appear. After it is set
 * to 5 exactly one file must exist, and every sample of 1:0 in it must read 5.
 */
using System.IO;
using System.Threading;
using qualelia.Server.Archiver;
using Xunit;

namespace qualelia.Tests.Server
{
	public partial class ArchiverTests
	{
		[Fact]
		public void TriggerPoolOfATriggerModuleStartsTheFile()
		{
			IPdaServerManager4 manager = server.Connect("admin", "");
			try
			{
				// module 1: the QPanel input 1:0; module 2: a trigger module whose trigger 2:0 is set while 1:0 > 2
				File.WriteAllText(server.BoardFile, "1:0 = 0\n");
				global::IoConfig io = new global::IoConfig();
				ModuleBase input = io.CreateModule(DeviceType.QPanelInput);
				input.ModuleNr = 1;
				io.AddModule(input);
				ModuleBase triggers = io.CreateModule(DeviceType.TriggerMod);
				triggers.ModuleNr = 2;
				io.AddModule(triggers);
				IExpressionSignal trigger = (IExpressionSignal)triggers.Links[0].Analog[0];
				trigger.Info = new ExpressionInfo((SignalBase)trigger, "[1:0] > 2");
				string xml = io.ToXmlString();
				// SetNewIOConfiguration takes the XML by ref and returns false if the server
				// rejects it.
				Assert.True(((IIoManagerXml)manager).SetNewIOConfiguration(ref xml, null));
				// level 0 starts by the pool's rising edge of 2:0
				string folder = ConfigureLevel(manager, (config, level) =>
				{
					level.StartTrigger.UseTriggerPool = true;
					level.StartTrigger.TriggerPool.Signals.Add(new SignalId(2, 0, false));
				});
				Assert.True(manager.Start(null));
				// Half a second of running with 1:0 at 0 keeps 2:0 false, so no file may exist
				// yet.
				Thread.Sleep(500);
				Assert.Empty(Directory.GetFiles(folder, "*.dat"));
				File.WriteAllText(server.BoardFile, "1:0 = 5\n");
				Thread.Sleep(1000);
				// Stop ends the recording, so the file is complete before it is read.
				manager.Stop();

				string[] files = Directory.GetFiles(folder, "*.dat");
				Assert.Single(files);
				IPdaDatFileReader reader = (IPdaDatFileReader)((IIoManager2)manager).CreateProvider(typeof(IPdaDatFileReader));
				reader.Open(files[0], "", "");
				long timebase, offset;
				float[] values = reader.ReadSignal("1:0", out timebase, out offset);
				reader.Close();
				Assert.InRange(values.Length, 50, 130);
				// Only the value 5 in the file shows that recording began after the input changed,
				// not while it was still 0.
				Assert.All(values, v => Assert.Equal(5f, v));
			}
			finally
			{
				manager.Disconnect();
			}
		}
	}
}
