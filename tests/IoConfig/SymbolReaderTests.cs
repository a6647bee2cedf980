/*
 * Feeds each controller symbol reader a small file of its format and checks lookups against it.
 * Test files live in a data folder beside the source, found through CallerFilePath; Place copies
 * them into the symbol folder that ConfigLoader derives from its data directory, which the static
 * constructor points at a fresh temp folder. The S7, TDC, OpenPCS and XPact readers are singletons
 * loaded from there, while the MMC program, the DPMS CSV import and the EtherCAT file read their
 * data directly. Names that do not exist are expected to give null rather than throw.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using qualelia.IoConfiguration;
using Xunit;

namespace qualelia.Tests.IoConfig
{
    // the controller symbol readers, each reading a small file of its format (data/)
    public class SymbolReaderTests
    {
        /// <summary>
        /// A new GUID, formatted without dashes, gives each run its own temp folder, so files left
        /// by an earlier run are not loaded.
        /// </summary>
        internal static readonly string Root = Path.Combine(Path.GetTempPath(), "iocfg2-tests-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// An explicit static constructor runs before any static member is used, so DataDirectory
        /// is set even when another class calls Data first.
        /// </summary>
        static SymbolReaderTests()
        {
            ConfigLoader.DataDirectory = Root;
        }

        /// <summary>
        /// CallerFilePath fills source at compile time with the caller's file path, so the folder
        /// is the data folder next to the calling file: tests/IoConfig/SettingsTests.cs resolves to
        /// tests/IoConfig/data/name.
        /// </summary>
        internal static string Data(string name, [CallerFilePath] string source = "")
        {
            return Path.Combine(Path.Combine(Path.GetDirectoryName(source), "data"), name);
        }

        private static void Place(string dataFile, string symbolFolder)
        {
            string dir = ConfigLoader.GetSymbolPath(symbolFolder);
            Directory.CreateDirectory(dir);
            // With overwrite true, copying a file that is already there replaces it instead of
            // throwing IOException.
            File.Copy(Data(dataFile), Path.Combine(dir, dataFile), true);
        }

        [Fact]
        public void S7AddressBookResolvesConnectorAndParsesItsOperand()
        {
            Place("s7.adr", "S7");
            // Load(true) reads the address book from the S7 symbol folder just filled.
            Assert.True(S7ConfigurationManager.Current.Load(true));
            S7Connector speed = S7ConfigurationManager.Current.FindConnector("CPU1\\PROG\\DB10\\Speed");
            Assert.NotNull(speed);
            Assert.True(speed.IsSupported);
            Assert.Equal("REAL", speed.DataTypeAsString);
            S7Operand operand = new S7Operand(speed.OperandName, speed.DataType);
            // For Speed the operand yields block 10 and byte 4; Run's operand below yields bit 1.
            Assert.Equal(10, operand.GetOffset(0));   // data block
            Assert.Equal(4, operand.GetOffset(1));    // byte
            S7Connector run = S7ConfigurationManager.Current.FindConnector("CPU1\\PROG\\DB10\\Run");
            Assert.Equal(1, new S7Operand(run.OperandName, run.DataType).GetBitIndex());
            Assert.Null(S7ConfigurationManager.Current.FindConnector("CPU1\\PROG\\DB10\\Missing"));
        }

        [Fact]
        public void S7AddressBookKeepsProgramsAfterSymbolProgram()
        {
            Place("s7sym.adr", "S7");
            Assert.True(S7ConfigurationManager.Current.Load(true));
            // The program under CPU2 must still be found in this address book.
            Assert.NotNull(S7ConfigurationManager.Current.FindConnector("CPU2\\PROG\\DB10\\Speed"));
        }

        [Fact]
        public void TdcAddressBookGivesControllerPointsBlocksAndConnectors()
        {
            Place("tdc.adr", "TDC");
            // The cache is a shared singleton, so it is reloaded from the TDC folder before
            // lookup.
            TdcSymbolCache.Instance.ReloadAddressbooks(true);
            CpuInfo cpu = TdcSymbolCache.Instance.FindCpu("CPU1\\RACK1", false);
            Assert.NotNull(cpu);
            // Points and blocks are loaded on request: LoadPoints fills FPs and LoadBlocks fills
            // FBs, each called before its list is read.
            cpu.LoadPoints();
            FieldPoint fp = Assert.IsType<FieldPoint>(Assert.Single(cpu.FPs));
            Assert.Equal("PT1", fp.Name);
            fp.LoadBlocks();
            FunctionBlock fb = Assert.IsType<FunctionBlock>(Assert.Single(fp.FBs));
            Assert.Equal(2, fb.Connectors.Count);
            // The first connector is digital and the second a 32-bit float.
            Assert.True(((SDConnector)fb.Connectors[0]).IsDigital);
            Assert.Equal(IoDataType.eF32, ((SDConnector)fb.Connectors[1]).Type);
            Assert.True(fb.MatchesConnectorMode(2));
        }

        [Fact]
        public void OpenPcsAddressBookFindsNestedVariable()
        {
            Place("openpcs.adr", "OpenPCS");
            OpenPcsSymbolCache.Current.Load(true);
            // Lookup follows the dotted path through nested levels; a path whose middle level does
            // not exist gives null.
            COpenPcsVar level = OpenPcsSymbolCache.Current.FindVariable("Main.Sub.Level");
            Assert.NotNull(level);
            Assert.Equal(4, level.VarType);
            Assert.Equal("Main.Sub.Level", level.GetFullSymbolName());
            Assert.Equal(3, OpenPcsSymbolCache.Current.FindVariable("Main.Speed").VarType);
            Assert.Null(OpenPcsSymbolCache.Current.FindVariable("Main.Missing.Speed"));
        }

        [Fact]
        public void XPactAdvAddressBookFindsNestedVariableOnlyUnderItsOwnBlocks()
        {
            Place("toc.ini", "XPactAdv");
            Place("CFG1-RES1.adr", "XPactAdv");
            // Both toc.ini and the .adr file are placed in the XPactAdv folder before Load.
            Assert.True(SymbolNormalizer.Instance.Load(true));
            Assert.Equal(12, SymbolNormalizer.Instance.GetVar("CFG1.RES1.Main.Sub.Speed").Offset);
            // "Sbu" is not a block, so Speed is not found there even though a Speed exists under
            // Main.Sub.
            Assert.Null(SymbolNormalizer.Instance.GetVar("CFG1.RES1.Main.Sbu.Speed"));
        }

        [Fact]
        public void MmcProgramFindsArrayElementWithItsAddress()
        {
            // The MMC program reads its files straight from the data/mmc folder, not from the temp
            // symbol folder.
            MmcProgram program = new MmcProgram(new ConfigurationHost(Data("mmc")), "prog1");
            Assert.True(program.RescanFiles());
            MmcSymbol pos = program.FindSymbol("Axis[1].Pos");
            Assert.NotNull(pos);
            // 0x110 is 272.
            Assert.Equal(0x110, pos.GetAbsoluteAddress());
            Assert.Equal("Axis[1].Pos", pos.GetFullSymbolName());
            // The symbol's Type indexes SignalTypes.Types, whose entry carries the data type.
            Assert.Equal(IoDataType.Float32, SignalTypes.Types[pos.Type].DataType);
        }

        [Fact]
        public void DpmsAnalogSignalsFileSetsTheModulesSignals()
        {
            DpmsModule dpms = new DpmsModule(new global::IoConfig());
            GinaConfigArgs args = dpms.CreateGinaConfigArgs();
            // Replaces the analog-signal file in the args with the CSV and applies the args, so
            // the module's signals come from the file.
            args.ConfigFiles[1] = File.ReadAllText(Data("dpms_analog.csv"));
            dpms.ApplyGinaConfigArgs(args);
            AnalogSignal3 pressure = Assert.IsType<AnalogSignal3>(Assert.Single(dpms.Links[0].Analog));
            Assert.Equal("Pressure", pressure.Name);
            Assert.Equal(3, pressure.SlaveNr);
            Assert.Equal(8, pressure.Address);
            Assert.Equal("DINT", pressure.RawDataTypeString);
            // Creating the args again writes the same row, so import and export formats agree.
            Assert.Contains(";0;3;8;INPUT;DINT;IO;YES;0;Pressure;bar;0", dpms.CreateGinaConfigArgs().ConfigFiles[1]);
        }

        [Fact]
        public void EtherCatDescriptionGivesVariableAddress()
        {
            SymbolKey key = new SymbolKey();
            key.Path = Data("eni.xml");
            // The description is read from the data folder; the second argument is a folder under
            // the temp root.
            SymbolFile file = new SymbolFile(key, Path.Combine(Root, "Ethercat"));
            Assert.True(file.Load(true));
            CEthercatVar value = file.FindVariable("Master.Term1.Inputs.Value");
            Assert.NotNull(value);
            // The variable sits at address 11, bit 0, and is an input.
            Assert.Equal(11u, value.Address);
            Assert.Equal(0, value.BitNr);
            Assert.False(value.Output);
        }
    }
}
