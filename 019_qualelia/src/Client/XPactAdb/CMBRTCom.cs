/*
 * Wraps a COM project-database access object. The constructor creates it, ConnectDb opens the
 * database under a fixed data-source name, and the Get methods then read lists from it, each
 * wrapped in a CQuery row cursor. Every Get method casts the same COM object to the interface it
 * needs. When the object is missing or lacks that interface, it returns an empty result.
 * DisconnectDb closes the data source, and Dispose or the finalizer also releases the COM object,
 * after which ConnectDb refuses to run.
 */
using System;
using LPBObjectDBAccessLib;

namespace qualelia.Client.XPactAdb
{
    class CMBRTCom : IDisposable
    {
        /// <summary>
        /// Data-source name passed to Initialize, Terminate and every list call, so all of them
        /// address the same open source.
        /// </summary>
        private string dsName;
        /// <summary>
        /// Set only after Initialize returns, so a failing Initialize leaves the object
        /// disconnected and a later ConnectDb tries again.
        /// </summary>
        private bool connected;

        private IPBProjectDBInit pInit = null;

        public CMBRTCom()
        {
            connected = false;
            dsName = "PDA";
            pInit = new PBObjectDBAccess();
        }

        #region Dispose
        public void Dispose()
        {
            Cleanup(true);
        }

        ~CMBRTCom()
        {
            Cleanup(false);
        }

        /// <summary>
        /// Shared by Dispose and the finalizer. The disconnect must come first because Terminate
        /// still goes through pInit, which is released and nulled next. The finalizer is suppressed
        /// only on the Dispose path, since on the other path it is already running.
        /// </summary>
        private void Cleanup(bool bDisposing)
        {
            DisconnectDb();
            if (pInit != null)
            {
                if (System.Runtime.InteropServices.Marshal.IsComObject(pInit))
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(pInit);
                pInit = null;
            }
            if (bDisposing) GC.SuppressFinalize(this);
        }
        #endregion

        public bool Connected
        {
            get { return connected; }
        }

        public void ConnectDb(string path)
        {
            // A second call while connected is ignored, even with a different path, so
            // DisconnectDb must come first to switch databases.
            if (connected) return;

            if (pInit == null)
                throw new Exception("No database access because COM dll is not accessible");

            // The path is upper-cased before the suffix test, so the match ignores case. For
            // example " c:\work\x " becomes "C:\WORK\X\PROJ.MDB", while "C:\WORK\MYPROJ.MDB"
            // already ends with the suffix and is used as is.
            string dbPath = path.ToUpper().Trim();
            if (!dbPath.EndsWith("PROJ.MDB"))
                dbPath = System.IO.Path.Combine(dbPath, "PROJ.MDB");

            pInit.Initialize(dsName, dbPath, "PDA MBRT COM access", "", "Microsoft Access", 1);
            connected = true;
        }

        public void DisconnectDb()
        {
            if (!connected || pInit == null) return;
            // Cleared before Terminate so that, even if Terminate throws, the object counts as
            // disconnected and Cleanup does not call Terminate again.
            connected = false;
            pInit.Terminate(dsName);
        }
        
        // retrieves the Configuration list
        public CQuery GetCnfgList()
        {
            // A failure is rethrown as a plain Exception that carries only a prefixed message. The
            // list methods below follow the same pattern, adding the configuration name or object
            // ID for context.
            try
            {
                if (pInit as IPBConfigurationDBAccess != null)
                    return new CQuery((pInit as IPBConfigurationDBAccess).GetConfigurationList(dsName, 0));
            }
            catch (Exception excm)
            {
                string info = "Error retrieving configuration list : " + excm.Message;
                throw new Exception(info);
            }

            // Reached when pInit is null or lacks the interface. The empty CQuery has Count 0 and
            // its first Next returns false, so callers looping on Next see no rows.
            return new CQuery();
        }

        // retrieves the Resources list (Resource object IDs, Resources names)
        public CQuery GetResourceList(int cfgObjId, string cfgName)
        {
            try
            {
                if (pInit as IPBResourceDBAccess != null)
                    return new CQuery((pInit as IPBResourceDBAccess).GetResourceList(dsName, cfgObjId));
            }
            catch (Exception excm)
            {
                string info = String.Format("{0}: Error retrieving resources list : {1}", cfgName, excm.Message);
                throw new Exception(info);
            }

            return new CQuery();
        }

        // retrieves the Hardware Components list (Component object IDs, Component names)
        public CQuery GetHwCompList(int cfgObjId, string cfgName)
        {
            try
            {
                if (pInit as IPBHwCompDBAccess != null)
                    return new CQuery((pInit as IPBHwCompDBAccess).GetHwCompList(dsName, cfgObjId));
            }
            catch (Exception excm)
            {
                string info = String.Format("{0}: Error retrieving hardware components list : {1}", cfgName, excm.Message);
                throw new Exception(info);
            }

            return new CQuery();
        }

        //retrieves the Variable OpGroups list (Variable, OpGroup object IDs, Names: group, signal)
        public CQuery GetVariableList()
        {
            try
            {
                if (pInit as IPBDataTypeDBAccess != null)
                    return new CQuery((pInit as IPBDataTypeDBAccess).GetVariableList(dsName));

            }
            catch (Exception excm)
            {
                string info = String.Format("Error retrieving variables list : {0}", excm.Message);
                throw new Exception(info);
            }

            return new CQuery();
        }

        // retrieves the Configuration Global Shared Memory list
        public CQuery GetCfgShmList(int cfgObjId, string cfgName)
        {
            try
            {
                // The shared-memory list comes through the hardware-component interface rather
                // than a separate one.
                if (pInit as IPBHwCompDBAccess != null)
                    return new CQuery((pInit as IPBHwCompDBAccess).GetConfigurationShmList(dsName, cfgObjId));

            }
            catch (Exception excm)
            {
                string info = String.Format("{0}: Error retrieving global variables list : {1}", cfgName, excm.Message);
                throw new Exception(info);
            }

            return new CQuery();
        }

        // retrieves the list of the configuration's global variables
        public CQuery GetGVList(int cfgObjId, string cfgName)
        {
            try
            {
                if (pInit as IPBGlobalVariableDBAccess != null)
                    return new CQuery((pInit as IPBGlobalVariableDBAccess).GetGlobalVariableList(dsName, cfgObjId));
            }
            catch (Exception excm)
            {
                string info = String.Format("{0}: Error retrieving global variables : {1}", cfgName, excm.Message);
                throw new Exception(info);
            }

            return new CQuery();
        }

        // retrieves the list of the Global Variable's Instances
        public CQuery GetGVInstList(int gvId)
        {
            try
            {
                // The global variable's object ID is passed as given, with no check that it
                // belongs to an open configuration.
                if (pInit as IPBGlobalVariableDBAccess != null)
                    return new CQuery((pInit as IPBGlobalVariableDBAccess).GetGlobalVariableInstList(dsName, gvId, 0));
            }
            catch (Exception excm)
            {
                string info = String.Format("Error retrieving global variables instance list for global variable with ID {0} : {1}", gvId.ToString(), excm.Message);
                throw new Exception(info);
            }

            return new CQuery();
        }

        // retrieves the list of members of a datatype
        public CQuery GetDTVarList(string datatype, string gv)
        {
            try
            {
                if (pInit as IPBDataTypeDBAccess != null)
                    return new CQuery((pInit as IPBDataTypeDBAccess).GetDataTypeVarList(dsName, datatype));
            }
            catch (Exception excm)
            {
                throw new Exception(string.Format("Error getting members of datatype {0} of global variable {1} : {2}", datatype, gv, excm.Message));
            }

            return new CQuery();
        }

        /// <summary>
        /// Unlike the list methods, this returns the raw array without a CQuery wrapper. When the
        /// interface is unavailable it returns an empty object array.
        /// </summary>
        public Array GetDataType(string dataTypeName)
        {
            try
            {
                if (pInit as IPBDataTypeDBAccess != null)
                    return (pInit as IPBDataTypeDBAccess).GetDataType(dsName, dataTypeName);
            }
            catch (Exception excm)
            {
                throw new Exception(string.Format("Error retrieving datatype {0} : {1}", dataTypeName, excm.Message));
            }

            return new object[] {};
        }
    }

    /// <summary>
    /// Forward-only cursor over a two-dimensional array whose first index is the row and second the
    /// column. Next must be called before the first read, and the column numbers mean whatever the
    /// producing list call puts there.
    /// </summary>
    class CQuery
    {
        private object[,] cells;
        private int rowNr;
        private int rows;

        public CQuery()
        {
            cells = new object[0, 0];
            rowNr = -1;
            rows = 0;
        }

        public CQuery(Array data)
        {
            // data must be a two-dimensional object array, because for any other shape the cast
            // yields null and GetLength then fails.
            cells = data as object[,];
            rowNr = -1;
            rows = cells.GetLength(0);
        }

        public bool Next()
        {
            // Starting at -1, the first call moves to row 0. With three rows, Next returns true
            // for rows 0, 1 and 2 and false on the fourth call, and rowNr keeps growing on further
            // calls.
            rowNr++;
            return (rowNr < rows);
        }

        public void Reset()
        {
            rowNr = -1;
        }

        public string GetStr(int colNr)
        {
            // Returns null when the cell holds something other than a string, instead of
            // converting it.
            return cells[rowNr, colNr] as string;
        }

        public int GetInt(int colNr)
        {
            // Unboxes directly, so the cell must hold a boxed int; any other type, including null,
            // throws.
            return (int)cells[rowNr, colNr];
        }

        public int CurrentRow
        {
            get { return rowNr; }
            // The setter repositions without any check, and reads then need a value from 0 to
            // Count-1.
            set { rowNr = value; }
        }

        public int Count
        {
            get { return rows; }
        }
    }
}
