/*
 * Exercises XPactAdbForm on throwaway copies of a small project kept under data beside this source
 * file. A helper loads the project as the Load button would. The tests check the project tree it
 * builds, the address books and zip written by the Create worker, and how a truncated CSV line is
 * handled. Non-public fields and handlers are reached by reflection through Field<T> and
 * GetMethod. Each temp root is recorded in roots and deleted in Dispose, which xUnit calls after
 * every test on that test's own instance.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Controls;
using ICSharpCode.SharpZipLib.Zip;
using qualelia.Client.XPactAdb;
using qualelia.IoConfiguration;
using Xunit;

namespace qualelia.Tests.XPactAdb
{
    /// <summary>
    /// Runs XPactAdb's jobs as the user does (Load button, Create through the progress dialog's worker) on a small
    /// project folder (data/proj1: db tables for the database stand-in, one resource's RTNameSF_PDA.csv),
    /// then reads the written address books back through 005's SymbolNormalizer.
    /// </summary>
    public class XPactAdbTests : IDisposable
    {
        private readonly List<string> roots = new List<string>();

        public void Dispose()
        {
            // Deletion errors are ignored, so a file still held open does not fail the test.
            foreach (string r in roots)
                try { Directory.Delete(r, true); } catch (IOException) { }
        }

        /// <summary>
        /// CallerFilePath gives this source file's path at compile time, so data is found next to
        /// the source.
        /// </summary>
        private static readonly string DataDir = Path.Combine(SourceDir(), "data");

        private static string SourceDir([CallerFilePath] string file = "")
        {
            return Path.GetDirectoryName(file);
        }

        /// <summary>
        /// Finds only instance, non-public fields declared on the object's runtime type; GetField
        /// does not return private fields of base classes.
        /// </summary>
        private static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
        }

        /// <summary>A fresh copy of the test project; the code builds its paths with '\', so without
        /// MONO_IOMAP the runtime-names file must also exist under that literal name.</summary>
        private static string CopyProject(string root)
        {
            string src = Path.Combine(DataDir, "proj1");
            string dst = Path.Combine(root, "proj1");
            foreach (string f in Directory.GetFiles(src, "*", SearchOption.AllDirectories))
            {
                // The + 1 skips the separator after the source folder.
                string rel = f.Substring(src.Length + 1);
                string target = Path.Combine(dst, rel);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(f, target);
                // On non-Windows systems each nested file outside db is also copied to the project
                // root. That copy's name holds the relative path with backslashes, for example
                // a/b.csv becomes a file literally named a\b.csv.
                if (Path.DirectorySeparatorChar != '\\' && rel.Contains(Path.DirectorySeparatorChar) && !rel.StartsWith("db"))
                    File.Copy(f, Path.Combine(dst, rel.Replace(Path.DirectorySeparatorChar, '\\')));
            }
            return dst;
        }

        /// <summary>
        /// Sets ClientPath's static root by reflection before creating the form, then runs the Load
        /// handler on the given project path.
        /// </summary>
        private static XPactAdbForm LoadForm(string root, string projPath)
        {
            Type clientPath = typeof(XPactAdbForm).Assembly.GetType("qualelia.Utility.ClientPath");
            clientPath.GetMethod("SetRootPath").Invoke(null, new object[] { root });
            XPactAdbForm form = new XPactAdbForm(true, null);
            Field<TextBox>(form, "tbProjPath").Text = projPath;
            form.GetType().GetMethod("btLoad_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { null, EventArgs.Empty });
            return form;
        }

        private string TempRoot()
        {
            // The GUID in "N" format gives each test its own folder name.
            string root = Path.Combine(Path.GetTempPath(), "xpactadb-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            roots.Add(root);
            return root;
        }

        [Fact]
        public void Load_ListsConfigurationsResourcesAndRfm_AndMarksMissingOutputs()
        {
            string root = TempRoot();
            using (XPactAdbForm form = LoadForm(root, CopyProject(root)))
            {
                CXPAdvProject project = Field<CXPAdvProject>(form, "project");
                Assert.Equal(new[] { "CFG1", "CFG2" }, project.Configurations.Select(c => c.Name));
                Assert.Equal(new[] { "RES1" }, project.Configurations[0].Resources.Select(r => r.Name));
                Assert.NotNull(project.Configurations[0].RfmVars);   // has a VMIPMC-5565 board
                Assert.Null(project.Configurations[1].RfmVars);

                // nothing generated yet: every resource and Rfm node is red and checked
                Node cfg1 = Field<TreeControl>(form, "tree").Nodes[0].Nodes[0];
                // Nothing has been generated yet, so every output is missing: each resource and
                // Rfm node must be red and checked.
                Assert.All(cfg1.Nodes, n => { Assert.Equal(Color.Red, n.ForeColor); Assert.True(n.Checked); });
                // The two nodes are RES1 and the Rfm node.
                Assert.Equal(2, cfg1.Nodes.Count);
            }
        }

        [Fact]
        public void Load_WithoutDatabase_ShowsTheErrorUnderTheProject()
        {
            string root = TempRoot();
            // An empty folder has no database, so loading must fail.
            string empty = Directory.CreateDirectory(Path.Combine(root, "nodb")).FullName;
            using (XPactAdbForm form = LoadForm(root, empty))
            {
                Node proj = Field<TreeControl>(form, "tree").Nodes[0];
                Assert.Single(proj.Nodes);
                // The error shows as the project's single child, and its text mentions the
                // database.
                Assert.Contains("database", proj.Nodes[0].Text, StringComparison.OrdinalIgnoreCase);
                Assert.Empty(Field<CXPAdvProject>(form, "project").Configurations);
            }
        }

        /// <summary>
        /// Sets the protected symbolPath so the normalizer reads the address books from the output
        /// folder.
        /// </summary>
        private class Normalizer : SymbolNormalizer
        {
            public Normalizer(string path) { symbolPath = path; }
        }

        [Fact]
        public void Create_WritesAddressBooksTocAndZip_ThatSymbolNormalizerReadsBack()
        {
            string root = TempRoot();
            string dest = Directory.CreateDirectory(Path.Combine(root, "out")).FullName;
            // An old .adr already in the output folder must not survive Create.
            File.WriteAllText(Path.Combine(dest, "stale.adr"), "old");
            string zip = Path.Combine(root, "addressbooks.zip");
            using (XPactAdbForm form = LoadForm(root, CopyProject(root)))
            {
                CXPAdvProject project = Field<CXPAdvProject>(form, "project");
                CXPAdvConfig cfg1 = project.Configurations[0];
                // One success flag per job: the resource and the Rfm variables.
                bool[] success = new bool[2];
                // the dialog's worker, run on this thread: no message loop or second UI thread under Mono
                using (XPAdvProgressForm progress = new XPAdvProgressForm(project, new List<CXPAdvResource>(cfg1.Resources),
                    new List<CXPAdvRfmVars> { cfg1.RfmVars }, dest, zip, success))
                    progress.GetType().GetMethod("CreateAddressbooks", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(progress, new object[] { null });
                // Both jobs must report success.
                Assert.Equal(new[] { true, true }, success);
            }

            // Only the two new files remain, so the stale one was removed.
            Assert.Equal(new[] { "CFG1-RES1.adr", "CFG1-RfmVars.adr" }, Directory.GetFiles(dest, "*.adr").Select(Path.GetFileName).OrderBy(s => s));
            using (ZipFile z = new ZipFile(zip))
                Assert.Equal(new[] { "CFG1-RES1.adr", "CFG1-RfmVars.adr", "toc.ini" }, z.Cast<ZipEntry>().Select(e => e.Name).OrderBy(s => s));

            Normalizer n = new Normalizer(dest);
            CXPAdvVar speed = n.GetVar("CFG1.RES1.Main.Speed");
            Assert.Equal("REAL", speed.Datatype);
            Assert.Equal(8, speed.TypeNr);
            // The array starts at offset 8 and each INT takes 2 bytes, so Arr[1] sits at 8 + 2 =
            // 10.
            Assert.Equal(10, n.GetVar("CFG1.RES1.Main.Arr[1]").Offset);   // array INT at 8, 2 bytes each
            Assert.True(n.GetVar("CFG1.RES1.GV.Flag").IsGlobVar);

            CXPAdvRfmVar temp1 = n.GetRfmVar("CFG1.RfmData.Temp[1]");
            // 2112 + 4 + 2 = 2118: Temp[1] follows the 4-byte REAL Speed and the 2-byte INT
            // Temp[0].
            Assert.Equal(2112 + 4 + 2, temp1.RfmOffset);                  // board 0: REAL Speed, INT Temp[0]
            Assert.Equal("degC", temp1.Unit);
            // Mode follows the 2-byte Temp[1], at 2118 + 2 = 2120.
            Assert.Equal(2112 + 4 + 2 + 2, n.GetRfmVar("CFG1.RfmData.Mode").RfmOffset);
        }

        [Fact]
        public void CreateAddressbook_ALineWithoutItsLastColumn_DoesNotStopTheResource()
        {
            string root = TempRoot();
            string csv = Path.Combine(CopyProject(root), "CFG1.L2C", "RES1.L2R", "public", "_code", "mbrt", "RTNameSF_PDA.csv");
            // the Count line lacks its Longname column (8 fields where the header has 9)
            File.WriteAllLines(csv, File.ReadAllLines(csv).Select(l => l.StartsWith("Count,") ? l.Substring(0, l.LastIndexOf(',')) : l));

            // Builds the resource directly, without loading the project through the form.
            CXPAdvResource res = new CXPAdvResource(new CXPAdvConfig(new CXPAdvProject(), "CFG1"), "RES1");
            Type genType = typeof(XPactAdbForm).Assembly.GetType("qualelia.Client.XPactAdb.XPAdvAdbGen");
            // A progress form with empty job lists is built only to be passed to
            // CreateAddressbook.
            using (XPAdvProgressForm progress = new XPAdvProgressForm(new CXPAdvProject(), new List<CXPAdvResource>(),
                new List<CXPAdvRfmVars>(), root, null, new bool[0]))
                genType.GetMethod("CreateAddressbook").Invoke(Activator.CreateInstance(genType),
                    new object[] { res, Path.Combine(root, "out", "CFG1-RES1.adr"), csv, progress });

            // Both blocks must still be read, compared without regard to order.
            Assert.Equal(new[] { "Main", "GV" }.OrderBy(s => s), res.Blocks.Select(b => b.Name).OrderBy(s => s));
            Assert.Contains("Speed", res.Blocks.Single(b => b.Name == "Main").Variables.Select(v => v.Name));
            // Arr[2] and Speed are still found, so parsing went on past the short line.
            Assert.Contains("Arr[2]", res.Blocks.Single(b => b.Name == "Main").Variables.Select(v => v.Name));
        }
    }
}
