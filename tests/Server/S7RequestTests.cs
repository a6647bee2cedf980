using System.IO;
using System.Text;
using System.Threading;
using qualelia.IoConfiguration;
using Xunit;

namespace qualelia.Tests.Server
{
	public partial class ArchiverTests
	{
		[Fact]
		public void RecordedS7SignalNamesItsCpuSymbolAndOperand()
		{
			// an S7 analyzer module (S7CpuModule2) of CPU "PLC1"; it needs a licence, so the test begins behind that check:
			// the header the archiver's file channel writes for its signal takes symbol and operand from the address book
			global::IoConfig io = new global::IoConfig();
			S7CpuModule2 module = (S7CpuModule2)io.CreateModule(DeviceType.S7AnaTcp);
			module.ModuleNr = 1;
			module.CPUName = "PLC1";
			io.AddModule(module);
			((S7AnalogSignal)module.Links[0].Analog[0]).SetS7Connector(new S7Connector("Speed", "DB10.DBD4", "REAL", ""), false, false);
			StringBuilder header = new StringBuilder();
			typeof(DeviceSubsystem).Assembly.GetType("FileChannel").GetMethod("AppendDescription").Invoke(null, new object[] { header, module.Links[0].Analog[0] });
			Assert.Contains("$PDA_symbol:PLC1\\Speed\r\n", header.ToString());
			Assert.Contains("$PDA_S7_Operand:DB 10.DBD 4\r\n", header.ToString());
		}
	}
}
