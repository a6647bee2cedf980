using System.IO;
using System.Text;
using System.Threading;
using qualelia.IoConfiguration;
using Xunit;

namespace qualelia.Tests.Server2
{
	public partial class Server2Tests
	{
		[Fact(Skip = "the S7 analyzer module needs a licence: without a dongle the server refuses the start (issue 21, item 5); to run behind the licence check")]
		public void RecordedS7SignalNamesItsCpuSymbolAndOperand()
		{
			IPdaServerManager4 manager = server.Connect("admin", "");
			try
			{
				// an S7 analyzer module (S7CpuModule2) of CPU "PLC1" as module 1; its signal 1:0 takes symbol and operand from the address book
				File.WriteAllText(server.BoardFile, "1:0 = 2.5\n");
				global::IoConfig io = new global::IoConfig();
				S7CpuModule2 module = (S7CpuModule2)io.CreateModule(DeviceType.S7AnaTcp);
				module.ModuleNr = 1;
				module.CPUName = "PLC1";
				io.AddModule(module);
				((S7AnalogSignal)module.Links[0].Analog[0]).SetS7Connector(new S7Connector("Speed", "DB10.DBD4", "REAL", ""), false, false);
				string xml = io.ToXmlString();
				Assert.True(((IIoManagerXml)manager).SetNewIOConfiguration(ref xml, null));
				string folder = ConfigureLevel(manager, (config, level) => { });
				Assert.True(manager.Start(null));
				((IArchiver)manager).ManualTrigger(0, true);
				Thread.Sleep(300);
				((IArchiver)manager).ManualTrigger(0, false);
				manager.Stop();

				string header = Encoding.ASCII.GetString(File.ReadAllBytes(Directory.GetFiles(folder, "*.dat")[0]));
				Assert.Contains("$PDA_symbol:PLC1\\Speed\r\n", header);
				Assert.Contains("$PDA_S7_Operand:DB 10.DBD 4\r\n", header);
			}
			finally
			{
				manager.Disconnect();
			}
		}
	}
}
