/*
 * Checks that a ScramNet technostring diagnosis reads its text out of board memory. The test
 * creates a diagnosis over 16 bytes at offset 3000, writes a NUL-terminated string to that same
 * place through the diagnose provider, and then polls the status until the first message has been
 * counted.
 */
using System.Text;
using System.Threading;
using qualelia;
using qualelia.IoConfiguration;
using Xunit;

namespace qualelia.Tests.Server
{
	/// <summary>Technostrings a board keeps in its memory, as a client diagnoses them.</summary>
	[Collection("ArchiverServer")]
	public class BoardTechnostringTests
	{
		private readonly ServerProcess server;

		public BoardTechnostringTests(ServerProcess server)
		{
			this.server = server;
		}

		[Fact]
		public void ScramNetTechnostringIsReadFromTheBoardMemory()
		{
			IPdaServerManager4 manager = server.Connect("admin", "");
			try
			{
				CTechnostringInterfaceConfig itf = new CTechnostringInterfaceConfig(TechnostringInterfaceType.ScramNet);
				itf.DataOffset = 3000;
				itf.DataLength = 16;
				ITechnostringDiagnoseProvider diagnosis = ((IIoManager)manager).CreateTechnostringDiagnoseProvider();
				int id = diagnosis.CreateDiagTechnostring(itf);
				((IIoManager)manager).CreateDiagnoseProvider().WriteMemory(0, 3000, Encoding.ASCII.GetBytes("COIL4711\0"));
				CTechnostringStatus status = null;
				// Polls up to 30 times at 100 ms each, about 3 s in all, and stops at the first
				// counted message; if it times out, the last status read is still asserted.
				for (int i = 0; i < 30; i++)
				{
					Thread.Sleep(100);
					status = ((IIoManager)manager).GetTechnostringStatus(id);
					if (status.MessageCounter == 1)
					{
						break;
					}
				}
				Assert.Equal("COIL4711", status.CurrentString);
				diagnosis.DeleteDiagTechnostring(id);
			}
			finally
			{
				manager.Disconnect();
			}
		}
	}
}
