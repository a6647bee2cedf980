// Stand-in for the COM library LPBObjectDBAccessLib (the engineering project database read by 019 CMBRTCom and
// 008 DbAccess). Instead of the Access file <proj>\db\proj.mdb it reads plain text tables kept next to it, in
// the same db folder, one file per list call:
//
//   Configurations.txt  GetConfigurationList          Resources.txt     GetResourceList(cfgId)
//   HwComps.txt         GetHwCompList(cfgId)          ConfigShm.txt     GetConfigurationShmList(cfgId)
//   GlobalVars.txt      GetGlobalVariableList(cfgId)  GlobalVarInst.txt GetGlobalVariableInstList(gvId)
//   DataTypeVars.txt    GetDataTypeVarList(type)      DataTypeVarInfo.txt GetDataTypeVarInfoList(type)
//   Variables.txt       GetVariableList / GetVariable(name)   DataTypes.txt GetDataType(name)
//   HwIoSignals.txt     GetHwObjIoSignalAssignmentList(boardId)  ConfigNets.txt GetConfigurationNetList(cfgId)
//   Objects.txt         GetObj(id)
//
// Format: tab-separated, first line the column names, '#' lines are comments. A column whose name ends in '#'
// holds integers (boxed int), the others strings. Columns whose name starts with '@' are keys: a call with a key
// argument returns the rows whose key equals it, without the key columns. The list calls return object[rows, cols];
// the single-row calls (GetDataType, GetVariable, GetObj) return the first matching row as object[], else GetDataType an
// empty array and the others null.
// Initialize fails when the database (the db folder with Configurations.txt) does not exist.
// Paths are matched ignoring case and with '\' read as '/', as the callers build Windows paths.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace LPBObjectDBAccessLib
{
    public interface IPBProjectDBInit
    {
        void Initialize(string dataSourceName, string dbPath, string description, string user, string driver, int flags);
        void Terminate(string dataSourceName);
    }

    public interface IPBConfigurationDBAccess
    {
        Array GetConfigurationList(string dataSourceName, int flags);
    }

    public interface IPBResourceDBAccess
    {
        Array GetResourceList(string dataSourceName, int configurationId);
    }

    public interface IPBHwCompDBAccess
    {
        Array GetHwCompList(string dataSourceName, int configurationId);
        Array GetConfigurationShmList(string dataSourceName, int configurationId);
        Array GetHwObjIoSignalAssignmentList(string dataSourceName, int boardId, object filter);
        Array GetConfigurationNetList(string dataSourceName, int configurationId);
    }

    public interface IPBDataTypeDBAccess
    {
        Array GetVariableList(string dataSourceName);
        Array GetDataTypeVarList(string dataSourceName, string dataTypeName);
        Array GetDataTypeVarInfoList(string dataSourceName, string dataTypeName);
        Array GetDataType(string dataSourceName, string dataTypeName);
        object GetVariable(string dataSourceName, string variableName);
    }

    public interface IPBGlobalVariableDBAccess
    {
        Array GetGlobalVariableList(string dataSourceName, int configurationId);
        Array GetGlobalVariableInstList(string dataSourceName, int globalVariableId, int flags);
    }

    public interface IPBProjectManagerDBAccess
    {
        object GetObj(string dataSourceName, int objectId);
    }

    /// <summary>The database access object (coclass).</summary>
    public class PBObjectDBAccess : IPBProjectDBInit, IPBConfigurationDBAccess, IPBResourceDBAccess, IPBHwCompDBAccess,
        IPBDataTypeDBAccess, IPBGlobalVariableDBAccess, IPBProjectManagerDBAccess
    {
        /// <summary>Open data sources: name to db folder.</summary>
        private readonly Dictionary<string, string> sources = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public void Initialize(string dataSourceName, string dbPath, string description, string user, string driver, int flags)
        {
            string folder = ResolvePath(Path.GetDirectoryName(dbPath.Replace('\\', '/')));
            if (folder == null || ResolvePath(Path.Combine(folder, "Configurations.txt")) == null)
                throw new FileNotFoundException("Project database not found: " + dbPath);
            sources[dataSourceName] = folder;
        }

        public void Terminate(string dataSourceName)
        {
            sources.Remove(dataSourceName);
        }

        public Array GetConfigurationList(string dataSourceName, int flags) { return List(dataSourceName, "Configurations.txt"); }
        public Array GetResourceList(string dataSourceName, int configurationId) { return List(dataSourceName, "Resources.txt", configurationId); }
        public Array GetHwCompList(string dataSourceName, int configurationId) { return List(dataSourceName, "HwComps.txt", configurationId); }
        public Array GetConfigurationShmList(string dataSourceName, int configurationId) { return List(dataSourceName, "ConfigShm.txt", configurationId); }
        public Array GetHwObjIoSignalAssignmentList(string dataSourceName, int boardId, object filter) { return List(dataSourceName, "HwIoSignals.txt", boardId); }
        public Array GetConfigurationNetList(string dataSourceName, int configurationId) { return List(dataSourceName, "ConfigNets.txt", configurationId); }
        public Array GetVariableList(string dataSourceName) { return List(dataSourceName, "Variables.txt"); }
        public Array GetDataTypeVarList(string dataSourceName, string dataTypeName) { return List(dataSourceName, "DataTypeVars.txt", dataTypeName); }
        public Array GetDataTypeVarInfoList(string dataSourceName, string dataTypeName) { return List(dataSourceName, "DataTypeVarInfo.txt", dataTypeName); }
        public Array GetGlobalVariableList(string dataSourceName, int configurationId) { return List(dataSourceName, "GlobalVars.txt", configurationId); }
        public Array GetGlobalVariableInstList(string dataSourceName, int globalVariableId, int flags) { return List(dataSourceName, "GlobalVarInst.txt", globalVariableId); }
        public Array GetDataType(string dataSourceName, string dataTypeName) { return Single(dataSourceName, "DataTypes.txt", dataTypeName) ?? new object[0]; }
        public object GetVariable(string dataSourceName, string variableName) { return Single(dataSourceName, "Variables.txt", variableName); }
        public object GetObj(string dataSourceName, int objectId) { return Single(dataSourceName, "Objects.txt", objectId); }

        private object[,] List(string ds, string table, params object[] keys)
        {
            List<object[]> rows = Query(ds, table, keys);
            int cols = rows.Count > 0 ? rows[0].Length : 0;
            object[,] result = new object[rows.Count, cols];
            for (int r = 0; r < rows.Count; r++)
                for (int c = 0; c < cols; c++)
                    result[r, c] = rows[r][c];
            return result;
        }

        private object[] Single(string ds, string table, object key)
        {
            List<object[]> rows = Query(ds, table, new[] { key });
            return rows.Count > 0 ? rows[0] : null;
        }

        /// <summary>Rows of a table whose key columns equal the keys (in order), without the key columns.</summary>
        private List<object[]> Query(string ds, string table, object[] keys)
        {
            string folder;
            if (!sources.TryGetValue(ds, out folder))
                throw new InvalidOperationException("Data source not initialized: " + ds);
            List<object[]> result = new List<object[]>();
            string file = ResolvePath(Path.Combine(folder, table));
            if (file == null)
                return result;

            string[] header = null;
            foreach (string raw in File.ReadAllLines(file, Encoding.UTF8))
            {
                if (raw.Length == 0 || raw.StartsWith("#")) continue;
                string[] cells = raw.Split('\t');
                if (header == null) { header = cells; continue; }

                List<object> row = new List<object>();
                int keyIndex = 0;
                bool match = true;
                for (int c = 0; c < header.Length; c++)
                {
                    string name = header[c].Trim();
                    string text = c < cells.Length ? cells[c] : "";
                    bool isInt = name.EndsWith("#");
                    object value = text;
                    int n;
                    if (isInt) value = int.TryParse(text.Trim(), out n) ? (object)n : null;
                    if (name.StartsWith("@"))
                    {
                        if (keyIndex < keys.Length && keys[keyIndex] != null &&
                            !string.Equals(Convert.ToString(keys[keyIndex]), Convert.ToString(value), StringComparison.OrdinalIgnoreCase))
                            match = false;
                        keyIndex++;
                        continue;
                    }
                    row.Add(value);
                }
                if (match) result.Add(row.ToArray());
            }
            return result;
        }

        /// <summary>The existing file or folder a path names, matching each part ignoring case; null if none.</summary>
        internal static string ResolvePath(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            path = path.Replace('\\', '/');
            if (File.Exists(path) || Directory.Exists(path)) return path;
            string full = Path.GetFullPath(path);
            string current = Path.GetPathRoot(full);
            foreach (string part in full.Substring(current.Length).Split(new[] { '/', Path.DirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (!Directory.Exists(current)) return null;
                string found = null;
                foreach (string entry in Directory.GetFileSystemEntries(current))
                    if (string.Equals(Path.GetFileName(entry), part, StringComparison.OrdinalIgnoreCase)) { found = entry; break; }
                if (found == null) return null;
                current = found;
            }
            return current;
        }
    }

    /// <summary>The coclass under the name 008 uses.</summary>
    public class PBObjectDBAccessClass : PBObjectDBAccess
    {
    }
}
