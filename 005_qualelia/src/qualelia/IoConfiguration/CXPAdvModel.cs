/*
 * The X-Pact advanced project model: a project holds configurations (each with resources and at
 * most one set of reflective-memory variables), a resource holds blocks of variables, an RFM set
 * holds RFM blocks of RFM variables. XPactAdb (019) fills it from the project database and writes
 * one address book per resource (<cfg>-<res>.adr) and per RFM set (<cfg>-RfmVars.adr) plus toc.ini;
 * SymbolNormalizer reads toc.ini back through LoadIniFile and each book on demand through Load().
 * Symbol names are built on CXPAdvSymbolObject: Cfg.Res.Block....Var and Cfg.RfmBlock.Var.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace qualelia.IoConfiguration
{
    public class CXPAdvProject
    {
        public List<CXPAdvConfig> Configurations = new List<CXPAdvConfig>();
        public string ProjectPath = "";
        public string ProjectPath2 = "";
        public DateTime LastModifiedTime = DateTime.MinValue;
        /// <summary>Folder of the toc.ini last read or written; the address books lie next to it.</summary>
        public string IniDirectory = "";

        /// <summary>
        /// Reads toc.ini: [Project] Path, Path2, LastModified; one [Config&lt;n&gt;] section per configuration
        /// with Name, Id, ProjectNr, Resource&lt;i&gt;=name|file|time and Rfm=file|time. Returns false when the
        /// file does not exist.
        /// </summary>
        public bool LoadIniFile(string fileName)
        {
            Configurations.Clear();
            IniDirectory = Path.GetDirectoryName(fileName);
            if (!File.Exists(fileName))
                return false;

            CXPAdvConfig cfg = null;
            string section = "";
            foreach (string raw in File.ReadAllLines(fileName, Encoding.GetEncoding(1252)))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith(";"))
                    continue;
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    section = line.Substring(1, line.Length - 2);
                    cfg = null;
                    continue;
                }
                int eq = line.IndexOf('=');
                if (eq < 0)
                    continue;
                string key = line.Substring(0, eq).Trim();
                string value = line.Substring(eq + 1);

                if (section == "Project")
                {
                    if (key == "Path") ProjectPath = value;
                    else if (key == "Path2") ProjectPath2 = value;
                    else if (key == "LastModified") LastModifiedTime = ParseTime(value);
                }
                else if (section.StartsWith("Config"))
                {
                    if (key == "Name")
                    {
                        cfg = new CXPAdvConfig(this, value);
                        Configurations.Add(cfg);
                    }
                    else if (cfg == null)
                        continue;
                    else if (key == "Id") cfg.Id = int.Parse(value, CultureInfo.InvariantCulture);
                    else if (key == "ProjectNr") cfg.ProjectNr = int.Parse(value, CultureInfo.InvariantCulture);
                    else if (key.StartsWith("Resource"))
                    {
                        string[] parts = value.Split('|');
                        CXPAdvResource res = new CXPAdvResource(cfg, parts[0]);
                        if (parts.Length > 1) res.FileName = parts[1];
                        if (parts.Length > 2) res.LastModifiedTime = ParseTime(parts[2]);
                        cfg.Resources.Add(res);
                    }
                    else if (key == "Rfm")
                    {
                        string[] parts = value.Split('|');
                        cfg.RfmVars = new CXPAdvRfmVars(cfg);
                        cfg.RfmVars.FileName = parts[0];
                        if (parts.Length > 1) cfg.RfmVars.LastModifiedTime = ParseTime(parts[1]);
                    }
                }
            }
            return true;
        }

        /// <summary>Writes toc.ini in the format LoadIniFile reads.</summary>
        public void SaveIniFile(string fileName)
        {
            IniDirectory = Path.GetDirectoryName(fileName);
            LastModifiedTime = DateTime.Now;
            using (StreamWriter w = new StreamWriter(fileName, false, Encoding.GetEncoding(1252)))
            {
                w.WriteLine("[Project]");
                w.WriteLine("Path=" + ProjectPath);
                w.WriteLine("Path2=" + ProjectPath2);
                w.WriteLine("LastModified=" + FormatTime(LastModifiedTime));
                for (int i = 0; i < Configurations.Count; i++)
                {
                    CXPAdvConfig cfg = Configurations[i];
                    w.WriteLine();
                    w.WriteLine("[Config" + i.ToString(CultureInfo.InvariantCulture) + "]");
                    w.WriteLine("Name=" + cfg.Name);
                    w.WriteLine("Id=" + cfg.Id.ToString(CultureInfo.InvariantCulture));
                    w.WriteLine("ProjectNr=" + cfg.ProjectNr.ToString(CultureInfo.InvariantCulture));
                    for (int r = 0; r < cfg.Resources.Count; r++)
                    {
                        CXPAdvResource res = cfg.Resources[r];
                        w.WriteLine("Resource" + r.ToString(CultureInfo.InvariantCulture) + "=" + res.Name + "|" + res.FileName + "|" + FormatTime(res.LastModifiedTime));
                    }
                    if (cfg.RfmVars != null)
                        w.WriteLine("Rfm=" + cfg.RfmVars.FileName + "|" + FormatTime(cfg.RfmVars.LastModifiedTime));
                }
            }
        }

        internal static string FormatTime(DateTime t)
        {
            return t.ToString("o", CultureInfo.InvariantCulture);
        }

        internal static DateTime ParseTime(string s)
        {
            DateTime t;
            return DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out t) ? t : DateTime.MinValue;
        }

        /// <summary>Header lines "Key:\tValue" up to the first empty line.</summary>
        internal static void SkipHeader(StreamReader r)
        {
            string line;
            while ((line = r.ReadLine()) != null && line.Length > 0) { }
        }
    }

    public class CXPAdvConfig : CXPAdvSymbolObject
    {
        public int Id;
        public int ProjectNr;
        public CXPAdvProject Project;
        public List<CXPAdvResource> Resources = new List<CXPAdvResource>();
        public CXPAdvRfmVars RfmVars;

        public CXPAdvConfig(CXPAdvProject project, string name) : base(null, name)
        {
            Project = project;
        }
    }

    public class CXPAdvResource : CXPAdvSymbolObject
    {
        public string FileName = "";
        public DateTime LastModifiedTime = DateTime.MinValue;
        public List<CXPAdvBlock> Blocks = new List<CXPAdvBlock>();
        private bool loaded;

        public CXPAdvResource(CXPAdvConfig cfg, string name) : base(cfg, name)
        {
        }

        /// <summary>
        /// Reads the resource's address book once (next to toc.ini): after the header, each block is a
        /// line "name imageIndex nrVars nrBlocks" (tab-separated, indented by its depth), followed by its
        /// variables "\tname type typeNr epNr offset comment" and then its child blocks.
        /// </summary>
        public void Load()
        {
            if (loaded || FileName.Length == 0)
                return;
            loaded = true;
            Blocks.Clear();
            string file = Path.Combine(((CXPAdvConfig)parent).Project.IniDirectory, FileName);
            if (!File.Exists(file))
                return;
            using (StreamReader r = new StreamReader(file, Encoding.GetEncoding(1252)))
            {
                CXPAdvProject.SkipHeader(r);
                string line;
                while ((line = r.ReadLine()) != null)
                {
                    if (line.Trim().Length == 0)
                        continue;
                    Blocks.Add(ReadBlock(r, line, this));
                }
            }
        }

        private static CXPAdvBlock ReadBlock(StreamReader r, string line, CSymbolObject parent)
        {
            string[] f = line.TrimStart('\t').Split('\t');
            CXPAdvBlock block = new CXPAdvBlock(parent, f[0], int.Parse(f[1], CultureInfo.InvariantCulture));
            int nrVars = int.Parse(f[2], CultureInfo.InvariantCulture);
            int nrBlocks = int.Parse(f[3], CultureInfo.InvariantCulture);
            for (int i = 0; i < nrVars; i++)
            {
                string[] v = r.ReadLine().TrimStart('\t').Split('\t');
                block.Variables.Add(new CXPAdvVar(block, v[0], v[1], int.Parse(v[2], CultureInfo.InvariantCulture),
                    int.Parse(v[3], CultureInfo.InvariantCulture), int.Parse(v[4], CultureInfo.InvariantCulture), v.Length > 5 ? v[5] : ""));
            }
            for (int i = 0; i < nrBlocks; i++)
                block.Blocks.Add(ReadBlock(r, r.ReadLine(), block));
            return block;
        }
    }

    public class CXPAdvBlock : CXPAdvSymbolObject
    {
        public int ImageIndex;
        public List<CXPAdvVar> Variables = new List<CXPAdvVar>();
        public List<CXPAdvBlock> Blocks = new List<CXPAdvBlock>();

        public CXPAdvBlock(CSymbolObject parent, string name, int imageIndex) : base(parent, name)
        {
            ImageIndex = imageIndex;
        }

        /// <summary>Deep copy named name+suffix under a new parent, with every variable offset moved by offset.</summary>
        public CXPAdvBlock CreateCopy(CSymbolObject newParent, string suffix, int offset)
        {
            CXPAdvBlock copy = new CXPAdvBlock(newParent, Name + suffix, ImageIndex);
            foreach (CXPAdvVar v in Variables)
                copy.Variables.Add(new CXPAdvVar(copy, v.Name, v.Datatype, v.TypeNr, v.EpNr, v.Offset + offset, v.Description));
            foreach (CXPAdvBlock b in Blocks)
                copy.Blocks.Add(b.CreateCopy(copy, "", offset));
            return copy;
        }
    }

    public class CXPAdvVar : CXPAdvSymbolObject
    {
        /// <summary>Image index of a global-data block (see XPactAdb's image list).</summary>
        public const int GlobVarImageIndex = 3;

        public string Datatype;
        public int TypeNr;
        public int EpNr;
        public int Offset;
        public string Description;

        public CXPAdvVar(CXPAdvBlock block, string name, string datatype, int typeNr, int epNr, int offset, string comment) : base(block, name)
        {
            Datatype = datatype;
            TypeNr = typeNr;
            EpNr = epNr;
            Offset = offset;
            Description = comment ?? "";
        }

        /// <summary>True when the variable lies in a global-data block of its resource.</summary>
        public bool IsGlobVar
        {
            get
            {
                CXPAdvBlock top = parent as CXPAdvBlock;
                while (top != null && top.Parent is CXPAdvBlock)
                    top = (CXPAdvBlock)top.Parent;
                return top != null && top.ImageIndex == GlobVarImageIndex;
            }
        }
    }

    public class CXPAdvRfmVars : CXPAdvSymbolObject
    {
        public string FileName = "";
        public DateTime LastModifiedTime = DateTime.MinValue;
        public List<CXPAdvRfmBlock> Blocks = new List<CXPAdvRfmBlock>();
        private bool loaded;

        public CXPAdvRfmVars(CXPAdvConfig cfg) : base(cfg, "Rfm")
        {
        }

        /// <summary>
        /// Reads the configuration's RFM address book once: after the header, each block is a line
        /// "name nrVars" followed by its variables "\tname type unit description offset".
        /// </summary>
        public void Load()
        {
            if (loaded || FileName.Length == 0)
                return;
            loaded = true;
            Blocks.Clear();
            string file = Path.Combine(((CXPAdvConfig)parent).Project.IniDirectory, FileName);
            if (!File.Exists(file))
                return;
            using (StreamReader r = new StreamReader(file, Encoding.GetEncoding(1252)))
            {
                CXPAdvProject.SkipHeader(r);
                string line;
                while ((line = r.ReadLine()) != null)
                {
                    if (line.Trim().Length == 0)
                        continue;
                    string[] f = line.Split('\t');
                    CXPAdvRfmBlock block = new CXPAdvRfmBlock(this, f[0]);
                    int nrVars = int.Parse(f[1], CultureInfo.InvariantCulture);
                    for (int i = 0; i < nrVars; i++)
                    {
                        string[] v = r.ReadLine().Split('\t');
                        block.Variables.Add(new CXPAdvRfmVar(block, v[1], v[2], v[3], v[4], int.Parse(v[5], CultureInfo.InvariantCulture)));
                    }
                    Blocks.Add(block);
                }
            }
        }
    }

    /// <summary>A global variable instance on an RFM board; named under its configuration (Cfg.Block).</summary>
    public class CXPAdvRfmBlock : CXPAdvSymbolObject, IComparable<CXPAdvRfmBlock>
    {
        public CXPAdvRfmVars RfmVars;
        public List<CXPAdvRfmVar> Variables = new List<CXPAdvRfmVar>();

        public CXPAdvRfmBlock(CXPAdvRfmVars rfm, string name) : base(rfm.Parent, name)
        {
            RfmVars = rfm;
        }

        public int CompareTo(CXPAdvRfmBlock other)
        {
            return other == null ? 1 : string.Compare(Name, other.Name, StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>A variable in RFM memory; sorts by its offset.</summary>
    public class CXPAdvRfmVar : CXPAdvSymbolObject, IComparable<CXPAdvRfmVar>
    {
        public string Datatype;
        public string Unit;
        public string Description;
        public int RfmOffset;

        public CXPAdvRfmVar(CXPAdvRfmBlock block, string name, string type, string unit, string descr, int offset) : base(block, name)
        {
            Datatype = type;
            Unit = unit ?? "";
            Description = descr ?? "";
            RfmOffset = offset;
        }

        public int CompareTo(CXPAdvRfmVar other)
        {
            if (other == null) return 1;
            int c = RfmOffset.CompareTo(other.RfmOffset);
            return c != 0 ? c : string.Compare(Name, other.Name, StringComparison.OrdinalIgnoreCase);
        }
    }
}
