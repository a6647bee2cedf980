/*
 * Covers the wider model. It creates every module kind and round-trips it through XML, and checks
 * expression signals on the virtual module and their removal from groups. It also checks parsing
 * of S7 operands and PLC file addresses, bit numbering when a module's digital count grows, and
 * the readers for address books and INI files. The last test drives the account edit dialog
 * through its private controls, which it reaches by reflection.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using qualelia;
using qualelia.IoConfiguration;
using Xunit;

namespace qualelia.Tests.IoConfig
{
    // module kinds, operand parsing, readers and the account dialog
    public class ModelKindsTests
    {
        [Fact]
        public void EachModuleKind_CreatesSignalsAndSurvivesXml()
        {
            global::IoConfig cfg = new global::IoConfig();
            int kinds = 0;
            // Enum.GetValues returns one entry per name, so aliases of one value would repeat;
            // Distinct creates one module per value.
            foreach (DeviceType t in Enum.GetValues(typeof(DeviceType)).Cast<DeviceType>().Distinct())
            {
                ModuleBase m;
                try
                {
                    m = cfg.CreateModule(t);
                }
                catch (ConfigException)
                {
                    continue;   // no module class of this kind in the build
                }
                Assert.Equal(t, m.Type);
                Assert.NotNull(m.Links);
                // Each module gets the next free number before it is added, so the numbers are
                // distinct and GetModule finds each one after loading.
                m.ModuleNr = cfg.GetNextModuleNr();
                m.Name = "M" + m.ModuleNr;
                // Null links are skipped; the first signal found gets a marker name. The search
                // takes links in order and, within a link, analogs before digitals.
                SignalBase first = m.Links.Where(l => l != null).SelectMany(l => l.Analog.Cast<SignalBase>().Concat(l.Digital)).FirstOrDefault();
                if (first != null)
                    first.Name = "S" + m.ModuleNr;
                cfg.AddModule(m);
                kinds++;
            }
            // At least 20 kinds must be creatable, so the ConfigException skip cannot let the
            // check pass with only a few kinds.
            Assert.True(kinds >= 20, "module kinds: " + kinds);

            global::IoConfig back = global::IoConfig.FromXmlString(cfg.ToXmlString());
            Assert.Equal(cfg.Modules.Count, back.Modules.Count);
            foreach (ModuleBase m in cfg.Modules)
            {
                ModuleBase b = back.GetModule(m.ModuleNr);
                Assert.Equal(m.GetType(), b.GetType());
                Assert.Equal(m.Name, b.Name);
                Assert.Equal(m.Links.Length, b.Links.Length);
                // The same search on the loaded module must reach the same signal, which holds
                // only if the order of links and signals survives loading.
                SignalBase first = b.Links.Where(l => l != null).SelectMany(l => l.Analog.Cast<SignalBase>().Concat(l.Digital)).FirstOrDefault();
                if (first != null)
                    Assert.Equal("S" + m.ModuleNr, first.Name);
            }
        }

        [Fact]
        public void VirtualModule_KeepsItsExpressionSignals()
        {
            global::IoConfig cfg = new global::IoConfig();
            SignalValidator v = (SignalValidator)cfg.CreateModule(DeviceType.Virtual);
            // AddSignal(true) adds an analog and AddSignal(false) a digital, as the loaded Analog
            // and Digital lists confirm.
            IExpressionSignal a = v.AddSignal(true);
            // The expression text is kept as written; GetExpression returns it unchanged after
            // loading.
            a.Info = new ExpressionInfo((SignalBase)a, "[0:1] * 2");
            ((SignalBase)a).Name = "Double";
            IExpressionSignal d = v.AddSignal(false);
            d.Info = new ExpressionInfo((SignalBase)d, "[0:1] > 5");
            cfg.AddModule(v);

            global::IoConfig back = global::IoConfig.FromXmlString(cfg.ToXmlString());
            ModuleBase b = back.GetModule(v.ModuleNr);
            Assert.Single(b.Links[0].Analog);
            Assert.Equal("[0:1] * 2", ((IExpressionSignal)b.Links[0].Analog[0]).GetExpression());
            Assert.Equal("Double", b.Links[0].Analog[0].Name);
            Assert.Equal("[0:1] > 5", ((IExpressionSignal)b.Links[0].Digital[0]).GetExpression());
        }

        [Fact]
        public void VirtualModule_RemovedAnalogSignalLeavesTheGroups()
        {
            global::IoConfig cfg = new global::IoConfig();
            SignalValidator v = (SignalValidator)cfg.CreateModule(DeviceType.Virtual);
            SignalBase first = (SignalBase)v.AddSignal(true);
            SignalBase second = (SignalBase)v.AddSignal(true);
            cfg.Groups.Add(new SignalGroup("Calc"));
            cfg.AddSignalsToGroups(new[] { first, second });

            // Only the removed signal leaves the group; the other keeps its membership.
            v.RemoveSignal(first);

            Assert.Same(second, Assert.Single(((SignalGroup)cfg.Groups[0]).Signals));
        }

        [Fact]
        public void VirtualModule_RemovedDigitalSignalLeavesTheGroups()
        {
            global::IoConfig cfg = new global::IoConfig();
            SignalValidator v = (SignalValidator)cfg.CreateModule(DeviceType.Virtual);
            SignalBase first = (SignalBase)v.AddSignal(false);
            SignalBase second = (SignalBase)v.AddSignal(false);
            cfg.Groups.Add(new SignalGroup("Alarms"));
            cfg.AddSignalsToGroups(new[] { first, second });

            // Here the later signal is removed, so the two tests cover removal from both ends of
            // the group.
            v.RemoveSignal(second);

            Assert.Same(first, Assert.Single(((SignalGroup)cfg.Groups[0]).Signals));
        }

        [Theory]
        [InlineData("DB10.DBW20", "DB 10.DBW 20", "WORD", 10, 20, -1)]
        [InlineData("M 2.5", "M 2.5", "BOOL", 2, -1, 5)]
        [InlineData("Q 1.7", "A 1.7", "BOOL", 1, -1, 7)]
        [InlineData("IW8", "EW 8", "WORD", 8, -1, -1)]
        public void S7Operand_Parses(string text, string formatted, string dataType, int off0, int off1, int bit)
        {
            S7Operand o = new S7Operand(text);
            Assert.Equal(formatted, o.FormatOperand());
            Assert.Equal(dataType, o.GetDataTypeName());
            Assert.Equal(off0, o.GetOffset(0));
            Assert.Equal(off1, o.GetOffset(1));
            Assert.Equal(bit, o.GetBitIndex());
        }

        [Fact]
        public void RawEth_AddedDigitalsTakeTheNextBit()
        {
            RawEthModule m = new RawEthModule(new global::IoConfig());
            // The count is set twice so the second call grows an existing list; the two new
            // digitals take bits 10 and 11.
            m.NrDigitalSignals = 10;
            m.NrDigitalSignals = 12;
            Assert.Equal(10, ((DigitalSignal4)m.Links[0].Digital[10]).BitNr);
            Assert.Equal(11, ((DigitalSignal4)m.Links[0].Digital[11]).BitNr);
        }

        [Fact]
        public void S7Operand_RejectsGarbage()
        {
            // An unknown operand gives a type index of -1 rather than throwing.
            Assert.Equal(-1, new S7Operand("XX").GetOperandTypeIndex());
        }

        [Theory]
        [InlineData("N7:10", "N7", 7, 10, -1, IoDataType.Integer)]
        [InlineData("F8:2", "F8", 8, 2, -1, IoDataType.Float)]
        [InlineData("B3:1/5", "B3", 3, 1, 5, IoDataType.Digital)]
        [InlineData("T4:3.ACC", "T4", 4, 3, -1, IoDataType.Integer)]
        public void Plc5Address_Parses(string text, string file, int fileNr, int element, int bit, IoDataType type)
        {
            PlcAddress a = new PlcAddress();
            // The file letter and number come before the colon, the element after it, and a bit
            // after a slash; T4:3.ACC has a sub-element and reads as Integer. Format must give
            // back the exact input.
            Assert.True(a.Parse(text));
            Assert.Equal(file, a.GetFileName());
            Assert.Equal(fileNr, a.GetFileNr());
            Assert.Equal(element, a.GetElement());
            Assert.Equal(bit, a.GetBit());
            Assert.Equal(type, a.GetDataType());
            Assert.Equal(text, a.Format());
            Assert.False(new PlcAddress().Parse("XX"));
        }

        [Fact]
        public void AddressBook_ReadsTabSeparatedLines()
        {
            string file = Path.Combine(Path.GetTempPath(), "iocfg_" + Guid.NewGuid().ToString("N") + ".adr");
            // Segments are separated by tabs, and the blank line between the two entries must be
            // skipped.
            File.WriteAllText(file, "CPU1\tDB10.DBW20\tSpeed\n\nCPU1\tM 2.5\tRunning\n");
            try
            {
                using (CAddressBook book = new CAddressBook(file, false))
                {
                    Assert.True(book.NextNonEmptyLine());
                    Assert.Equal(3, book.NrSegments);
                    Assert.Equal("DB10.DBW20", book[1]);
                    long afterFirst = book.GetPosition();
                    // The position after the first line is its length including the newline: 4 + 1
                    // + 10 + 1 + 5 + 1 = 22 characters.
                    Assert.Equal("CPU1\tDB10.DBW20\tSpeed\n".Length, afterFirst);
                    Assert.True(book.NextNonEmptyLine());
                    Assert.Equal("Running", book[2]);
                    // false marks the end of the file.
                    Assert.False(book.NextNonEmptyLine());
                }
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void IoModule2_AddedDigitalSignalTakesTheNextBit()
        {
            // A Dummy module is created as an IoModule2.
            IoModule2 m = (IoModule2)new global::IoConfig().CreateModule(DeviceType.Dummy);
            m.NrDigitalSignals = 2;
            m.NrDigitalSignals = 3;
            DigitalSignal2 last = (DigitalSignal2)m.Links[0].Digital[2];
            // Growing from 2 to 3 digitals gives the new one the same address as the previous
            // digital and the next bit, 2.
            Assert.Equal(((DigitalSignal2)m.Links[0].Digital[1]).Address, last.Address);
            Assert.Equal(2, last.BitNr);
        }

        [Fact]
        public void IniFile_ReadsValues()
        {
            string file = Path.Combine(Path.GetTempPath(), "iocfg_" + Guid.NewGuid().ToString("N") + ".ini");
            File.WriteAllText(file, "[Device]\nName=Mill 1\nPort=5020\n[Other]\nName=x\n");
            try
            {
                // Sections keep equal keys apart: Name is "Mill 1" in Device and "x" in Other, and
                // GetInt parses the number.
                IniFile ini = new IniFile(file);
                Assert.Equal("Mill 1", ini.GetValue("Device", "Name"));
                Assert.Equal(5020, ini.GetInt("Device", "Port"));
                Assert.Equal("x", ini.GetValue("Other", "Name"));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void AccountDialog_EditsTheAccount()
        {
            using (EditAccountForm form = new EditAccountForm())
            {
                // Assigning fields on default(UserAccount) works only because UserAccount is a
                // value type. Account therefore hands out copies, and the value is read again
                // after the click.
                UserAccount acc = default(UserAccount);
                acc.Domain = "plant";
                acc.UserName = "op";
                acc.Password = "pw";
                form.Account = acc;
                form.Show();
                // The dialog's text box and OK button are private fields, reached by reflection.
                TextBox user = (TextBox)typeof(EditAccountForm).GetField("tbUserName", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
                Button ok = (Button)typeof(EditAccountForm).GetField("btOk", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
                Assert.Equal("op", user.Text);
                user.Text = "engineer";
                // Clicking OK sets DialogResult to OK and copies the edited user name into
                // Account, while the domain stays unchanged.
                ok.PerformClick();
                Assert.Equal(DialogResult.OK, form.DialogResult);
                Assert.Equal("engineer", form.Account.UserName);
                Assert.Equal("plant", form.Account.Domain);
            }
        }
    }
}
