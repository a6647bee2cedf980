/*
 * Tests for the archiver's QDR level, run against the shared server through ArchiverTests. Each
 * test connects as admin, calls SetInput, and then reshapes the configuration through
 * ConfigureLevel's callback, which receives the archiver config and its ordinary level. The first
 * two tests start acquisition, check the recording or feed shear and length inputs through the
 * board file, then stop and read the .dat files back through the server's file reader. The third
 * only checks that a QDR level with no shear signal refuses to start.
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
		public void QdrLevelRecordsItsMeasurementLineAndReadsTheFileBack()
		{
			IPdaServerManager4 manager = server.Connect("admin", "");
			try
			{
				SetInput(manager, server);
				// level 0 stays off; the QDR level's one measurement line (coil 1:0, shear 1:1) records 1:0 into the folder
				string folder = ConfigureLevel(manager, (config, level) =>
				{
					level.Active = false;
					QdrLevelConfiguration qdr = new QdrLevelConfiguration();
					// Removing the line at index 1 leaves a single measurement line, which
					// Assert.Single on the status relies on below.
					qdr.MLs.RemoveAt(1);
					qdr.Shear1Signal = new SignalId(1, 1, false);
					MLConfiguration line = (MLConfiguration)qdr.MLs[0];
					line.CoilId = new SignalId(1, 0, false);
					line.Signals.Add(level.Signals[0]);
					line.FileConfig = level.FileConfig;
					config.QdrLevel = qdr;
				});
				Assert.True(manager.Start(null));
				// Records for about one second before the status is read and the files are
				// checked.
				Thread.Sleep(1000);
				ArchiverQdrStatus status = ((IArchiver)manager).ArchiverStatus.QdrLevel;
				Assert.True(status.Active);
				Assert.Equal(ArchiverFileStatusEnum.Recording, Assert.Single(status.MLs).Files[0].Status);
				manager.Stop();

				// Exactly one .dat file must be in the folder ConfigureLevel returned, so it is
				// the measurement line's file.
				string[] files = Directory.GetFiles(folder, "*.dat");
				Assert.Single(files);
				IPdaDatFileReader reader = (IPdaDatFileReader)((IIoManager2)manager).CreateProvider(typeof(IPdaDatFileReader));
				reader.Open(files[0], "", "");
				long timebase, offset;
				float[] values = reader.ReadSignal("1:0", out timebase, out offset);
				reader.Close();
				// About one second of recording; the wide range allows for start and stop timing.
				Assert.InRange(values.Length, 70, 130);
				// Each recorded sample of 1:0 has to be 2.5.
				Assert.All(values, v => Assert.Equal(2.5f, v));
			}
			finally
			{
				manager.Disconnect();
			}
		}

		[Fact]
		public void CutByShearWritesTheProductFileThatReadsBack()
		{
			IPdaServerManager4 manager = server.Connect("admin", "");
			try
			{
				SetInput(manager, server);
				// shear 1:1; the line's input length 1:0 (2.5) and output length 1:2; product files named by date into the folder
				string folder = ConfigureLevel(manager, (config, level) =>
				{
					level.Active = false;
					QdrLevelConfiguration qdr = new QdrLevelConfiguration();
					qdr.MLs.RemoveAt(1);
					qdr.Shear1Signal = new SignalId(1, 1, false);
					MLConfiguration line = (MLConfiguration)qdr.MLs[0];
					line.L_In = new SignalId(1, 0, false);
					line.L_Out = new SignalId(1, 2, false);
					qdr.FileConfig = level.FileConfig;
					qdr.FileConfig.AddDate = true;
					config.QdrLevel = qdr;
				});
				Assert.True(manager.Start(null));
				// the first cut synchronizes; the product up to the second cut passes 3 metres of output length
				foreach (string inputs in new[] { "1:1 = 1", "1:1 = 0\n1:2 = 1", "1:1 = 0\n1:2 = 2", "1:1 = 0\n1:2 = 3.5", "1:1 = 1\n1:2 = 3.5" })
				{
					Thread.Sleep(300);
					File.WriteAllText(server.BoardFile, "1:0 = 2.5\n" + inputs + "\n");
				}
				Thread.Sleep(500);
				manager.Stop();

				string[] files = Directory.GetFiles(folder, "*.dat");
				// Two product files are expected; after sorting their date-based names, index 1 is
				// read as the product that ends at the second cut.
				Assert.Equal(2, files.Length);
				System.Array.Sort(files);
				IPdaDatFileReader reader = (IPdaDatFileReader)((IIoManager2)manager).CreateProvider(typeof(IPdaDatFileReader));
				reader.Open(files[1], "", "");
				long timebase, offset;
				float[] values = reader.ReadSignal("Lin resampled with Lout for ML 0", out timebase, out offset);
				reader.Close();
				// The input length 1:0, resampled on the output length, has to give exactly three
				// samples of 2.5.
				Assert.Equal(new[] { 2.5f, 2.5f, 2.5f }, values);
			}
			finally
			{
				manager.Disconnect();
			}
		}

		[Fact]
		public void QdrLevelWithoutAnAcquiredShearSignalRefusesTheStart()
		{
			IPdaServerManager4 manager = server.Connect("admin", "");
			try
			{
				SetInput(manager, server);
				// the default QDR level names no shear signal
				ConfigureLevel(manager, (config, level) => config.QdrLevel = new QdrLevelConfiguration());
				// The start fails because no acquired signal is named as the shear.
				Assert.False(manager.Start(null));
			}
			finally
			{
				manager.Disconnect();
			}
		}
	}
}
