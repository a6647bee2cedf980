/*
 * Wraps a COM project-database object in a connect, query and dispose lifecycle, and exposes query
 * rows through a small forward cursor. ProjectDbAccess creates the COM object in its constructor.
 * Connect initializes it with the plugin id and a path ending in PROJ.MDB. Disconnect and Dispose
 * both terminate that session, but Dispose also releases the COM reference, so the instance cannot
 * connect again. Each query casts the one COM object to the interface it needs and wraps the
 * returned two-dimensional array in a ResultSet; on an exception it logs and reports the message
 * and returns an empty result instead of throwing. Callers walk a ResultSet with MoveNext and read
 * columns of the current row by index.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using LPBObjectDBAccessLib;
using qualelia;
using qualelia.Logging;


	class ProjectDbAccess : IDisposable
	{
		#region Datas
		private int nPluginDatabaseError;
		/// <summary>
		/// Plugin id passed as the first argument of every COM call, so Initialize, Terminate and
		/// all the queries use the same value "PDA".
		/// </summary>
		private string sPluginId;
		/// <summary>
		/// True only between an Initialize in Connect that returned and the next Disconnect or
		/// Dispose; it gates both, so Terminate runs at most once per connection.
		/// </summary>
		private bool bIsDatabaseAccessible;
		/// <summary>
		/// The single COM object. The query methods reach its other interfaces by casting it, and
		/// it is null after Dispose2.
		/// </summary>
		private IPBProjectDBInit projectDB;
		/// <summary>
		/// Receives the error text of each failed query, alongside the debug log.
		/// </summary>
		private IXPactProgressReporter progressReporter;
		#endregion

		#region c-tors, d-tors
			public ProjectDbAccess(IXPactProgressReporter pr)
			{
				progressReporter = pr;
				bIsDatabaseAccessible = false;
				nPluginDatabaseError = 0;
				sPluginId = "PDA";
				// Created eagerly, so a failure to create the COM class surfaces from the
				// constructor rather than from Connect.
				projectDB = new LPBObjectDBAccessLib.PBObjectDBAccessClass();
			}
		#endregion

		public bool IsDatabaseAccessible
		{
			get
			{
				return bIsDatabaseAccessible;
			}
		}

		#region private methods

		/// <summary>
		/// Both branches call Dispose2, so explicit disposal and finalization do the same cleanup:
		/// terminate an open session and release the COM object.
		/// </summary>
		protected virtual void Dispose8(bool disposing)
		{

			if(disposing)
			{
				// Free managed resources and other referenced objects
				Dispose2(true);
			}
			else
			{	
				// Free other resources
				Dispose2(false);
			}
		}

		/// <summary>
		/// Runs only if Dispose was not called, since Dispose suppresses finalization.
		/// </summary>
		~ProjectDbAccess()
		{
			// Do not re-create Dispose() clean-up code here.
			// Calling Dispose(false) is optimal in terms of 
			// readability and maintainability.
			Dispose8(false);
		}


		#region methods provided for dispose invocation

		/// <summary>
		/// Terminates the session before releasing the reference, because Terminate has to go
		/// through projectDB while it is still held. The flag is cleared before Terminate, so a
		/// Terminate that throws does not leave the instance marked as connected.
		/// </summary>
		private void Dispose2(bool bKeepFile)
		{
			if(bIsDatabaseAccessible)
			{
				if (projectDB != null)
				{
					this.bIsDatabaseAccessible = false;
					projectDB.Terminate(sPluginId);
				}
			}
			
			// Release the reference to the com object
			IPBProjectDBInit db = projectDB;
			// After the field is nulled, any later Connect throws and every later query returns an
			// empty result, because casting a null field yields null.
			if (db != null)
			{
				if (System.Runtime.InteropServices.Marshal.IsComObject(db)) // the stand-in of the COM library is no COM object
					System.Runtime.InteropServices.Marshal.ReleaseComObject(db);
				projectDB = null;
			}
		}

		#endregion

        #endregion 
	
		#region public methods from qualeliaPDAServer : Server

		#region public methods inherited from qualeliaPDAServer Plugin interface

		/// <summary>
		/// Initialize Database access to XPact project database
		/// </summary>
		/// <param name="sPath">Access file path</param>
		public void Connect(string sPath)
		{
			// Does nothing when already connected, so a second Connect with a different path keeps
			// the first database.
			if(!bIsDatabaseAccessible)
			{
				if (projectDB == null)
				{
					throw new Exception("No database access because COM dll is not accessible");
				}

				// The path is uppercased and trimmed, and a directory path gets the file name
				// appended. For example, " c:\proj " becomes "C:\PROJ" and then
				// "C:\PROJ\PROJ.MDB", while "c:\x\proj.mdb" stays as "C:\X\PROJ.MDB". A null sPath
				// throws NullReferenceException here.
				string sFinalPath = sPath.ToUpper().Trim();
				if(!sFinalPath.EndsWith("PROJ.MDB"))
				{
					sFinalPath = Path.Combine(sFinalPath, "PROJ.MDB");
				}
				projectDB.Initialize(sPluginId, sFinalPath, "PDA MBRT COM access", "", "Microsoft Access", 1);
				// Set only after Initialize returns, so if Initialize throws, the instance stays
				// disconnected and Connect can be retried.
				bIsDatabaseAccessible = true;
			}
		}

		/// <summary>
		/// Disconnect from database
		/// </summary>
		public void Disconnect()
		{
			if(bIsDatabaseAccessible)
			{
				// Unlike Dispose2, this keeps the COM object, so a later Connect can initialize it
				// again.
				IPBProjectDBInit db = projectDB;
				if (db != null)
				{
					this.bIsDatabaseAccessible = false;
					db.Terminate(sPluginId);
				}
			}
		}

		/// <summary>
		/// Get configuration list
		/// </summary>
		public ResultSet GetConfigurations()
		{
			IPBConfigurationDBAccess pConfiguration = null; 
			
			try
			{
				// The query methods share this pattern. A failed cast returns an empty result
				// without any report. An exception is logged at debug level, reported, and also
				// turned into an empty result, so the return value alone does not tell an empty
				// table from a failure. IsDatabaseAccessible is not checked before querying.
				pConfiguration = projectDB as IPBConfigurationDBAccess;
				if (pConfiguration != null)
				{
					return new ResultSet(pConfiguration.GetConfigurationList(sPluginId, 0));
				}
			}
			catch(Exception ex)
			{
				string s = "Error retrieving configuration list : " + ex.Message;
				qualeliaLogger.Log(Level.Debug, s);
                progressReporter.ReportError(s);
			}
			
			return new ResultSet();
		}

		/// <summary>
		/// Get list of hardware components for a specified configuration
		/// </summary>
		public ResultSet GetHwComponents(int nConfID, string sConfName)
		{
			IPBHwCompDBAccess pHw = null;
			
			try
			{
				pHw = projectDB as IPBHwCompDBAccess;
				if (pHw != null)
				{
					return new ResultSet(pHw.GetHwCompList(sPluginId, nConfID));
				}
			}
			catch(Exception ex)
			{
				string s = String.Format("{0}: Error retrieving hardware components list : {1}", sConfName, ex.Message);
				qualeliaLogger.Log(Level.Debug, s);
                progressReporter.ReportError(s);
			}
			
			return new ResultSet();
		}

		/// <summary>
		/// Get global variables list for specified configuration
		/// </summary>
		public ResultSet GetGlobalVariables(int nConfID, string sConfName)
		{
			IPBGlobalVariableDBAccess pGV = null;
			
			try 	
			{
				pGV = projectDB as IPBGlobalVariableDBAccess;
				if(pGV != null)
				{
					return new ResultSet(pGV.GetGlobalVariableList(sPluginId, nConfID));
				}
			}
			catch(Exception ex)
			{
				string s = String.Format("{0}: Error retrieving global variables : {1}", sConfName, ex.Message);
				qualeliaLogger.Log(Level.Debug, s);
                progressReporter.ReportError(s);
			}
			
			return new ResultSet();
		}

		/// <summary>
		/// Get global variables instances list
		/// </summary>
		public ResultSet GetGlobalVariableInstances(int nIdGlobalVariable)
		{
			IPBGlobalVariableDBAccess pGV = null;
			
			try
			{
				pGV = projectDB as IPBGlobalVariableDBAccess;
				if(pGV != null)
				{
					return new ResultSet(pGV.GetGlobalVariableInstList(sPluginId, nIdGlobalVariable, 0));
				}
			}
			catch(Exception ex)
			{
				int n = nIdGlobalVariable;
				string s = String.Format("Error retrieving global variables instance list for global variable with ID {0} : {1}", n.ToString(), ex.Message);
				qualeliaLogger.Log(Level.Debug, s);
                progressReporter.ReportError(s);
			}
			
			return new ResultSet();
		}

		/// <summary>
		/// Get SHM input list
		/// </summary>
		public ResultSet GetConfigurationShms(int nIdConfiguration, string sConfName)
		{
			IPBHwCompDBAccess pHw = null;
			
			try
			{
				pHw = projectDB as IPBHwCompDBAccess;
				if (pHw != null)
				{
					return new ResultSet(pHw.GetConfigurationShmList(sPluginId, nIdConfiguration));
				}
			}
			catch(Exception ex)
			{
				string s = String.Format("{0}: Error retrieving global variables list : {1}", sConfName, ex.Message);
				qualeliaLogger.Log(Level.Debug, s);
                progressReporter.ReportError(s);
			}
			
			return new ResultSet();
		}

		/// <summary>
		/// Get variables list
		/// </summary>
		public ResultSet GetVariables()
		{
			IPBDataTypeDBAccess pDT  = null;
			
			try
			{
				pDT = projectDB as IPBDataTypeDBAccess;
				if (pDT != null)
				{
					return new ResultSet(pDT.GetVariableList(sPluginId));
				}
			}
			catch(Exception ex)
			{
				string s = String.Format("Error retrieving variables list : {0}", ex.Message);
				qualeliaLogger.Log(Level.Debug, s);
                progressReporter.ReportError(s);
			}
			
			return new ResultSet();
		}


		/// <summary>
		/// Get datatype members
		/// </summary>
		public ResultSet GetDataTypeMembers(string sDataName, string sDataDisplayName)
		{
			IPBDataTypeDBAccess pDT = null;

			try
			{
				pDT = projectDB as IPBDataTypeDBAccess;
				if (pDT != null)
				{
					return new ResultSet(pDT.GetDataTypeVarList(sPluginId, sDataName));
				}
			}
			catch(Exception ex)
			{
				string s = String.Format("Error getting members of datatype {0} of global variable {1} : {2}", sDataName, sDataDisplayName, ex.Message);
				qualeliaLogger.Log(Level.Debug, s);
                progressReporter.ReportError(s);
			}

			return new ResultSet();
		}


		/// <summary>
		/// Get datatype members
		/// </summary>
		public ResultSet GetDataTypeVarInfos(string sDataName, string sDataDisplayName)
		{
			IPBDataTypeDBAccess pDT = null;
			
			try
			{
				pDT = projectDB as IPBDataTypeDBAccess;
				if (pDT != null)
				{
					return new ResultSet(pDT.GetDataTypeVarInfoList(sPluginId, sDataName));
				}
			}
			catch(Exception ex)
			{
				string s = String.Format("Error getting members of datatype {0} of global variable {1} : {2}", sDataName, sDataDisplayName, ex.Message);
				qualeliaLogger.Log(Level.Debug, s);
                progressReporter.ReportError(s);
			}
			
			return new ResultSet();
		}

		/// <summary>
		/// Get datatype
		/// </summary>
		public Array GetDataType(string sDataName)
		{
			IPBDataTypeDBAccess pDT = null;
			
			try
			{
				pDT = projectDB as IPBDataTypeDBAccess;
				if (pDT != null)
				{
					// Returns the COM array as it is, without a ResultSet. A missing interface or
					// an exception gives an empty object array rather than null.
					return pDT.GetDataType(sPluginId, sDataName);
				}
			}
			catch(Exception ex)
			{
				string s = String.Format("Error retrieving datatype {0} : {1}", sDataName, ex.Message);
				qualeliaLogger.Log(Level.Debug, s);
                progressReporter.ReportError(s);
			}
			
			return new object[0];
		}

		/// <summary>
		/// Get hardware object assignements list
		/// </summary>
		public ResultSet GetIoChannels(int nBoardId)
		{
			IPBHwCompDBAccess pHw = null;
			
			try
			{
				pHw = projectDB as IPBHwCompDBAccess;
				if (pHw != null)
				{
					return new ResultSet(pHw.GetHwObjIoSignalAssignmentList(sPluginId, nBoardId, null));
				}
			}
			catch(Exception ex)
			{
				int n = nBoardId;
				string s = String.Format("Error retrieving I/O channels for board with ID {0} : {1}", n.ToString(), ex.Message);
				qualeliaLogger.Log(Level.Debug, s);
                progressReporter.ReportError(s);
			}
			
			return new ResultSet();
		}


		public ResultSet GetResources(int nConfID, string sConfName)
		{
			IPBResourceDBAccess pResource = null;

			try
			{
				pResource = projectDB as IPBResourceDBAccess;
				if (pResource != null)
				{
					return new ResultSet(pResource.GetResourceList(sPluginId, nConfID));
				}
			}
			catch(Exception ex)
			{
				string s = String.Format("{0}: Error retrieving resources list : {1}", sConfName, ex.Message);
				qualeliaLogger.Log(Level.Debug, s);
                progressReporter.ReportError(s);
			}

			return new ResultSet();
		}


		public ResultSet GetNetworkInterfaces(int nConfID, string sConfName)
		{
			IPBHwCompDBAccess pProject = null;

			try
			{
				pProject = projectDB as IPBHwCompDBAccess;
				if (pProject != null)
				{
					return new ResultSet(pProject.GetConfigurationNetList(sPluginId, nConfID));
				}
			}
			catch(Exception ex)
			{
				string s = String.Format("{0}: Error retrieving network interfaces list : {1}", sConfName, ex.Message);
				qualeliaLogger.Log(Level.Debug, s);
                progressReporter.ReportError(s);
			}

			return new ResultSet();
		}


		/// <summary>
		/// Get signal address and type
		/// </summary>
		public string[] GetVariableInfo(string sSignal)
		{
			IPBDataTypeDBAccess pGV = null;
			
			try
			{
				pGV = projectDB as IPBDataTypeDBAccess;
				if (pGV != null)
				{
					// The array needs at least 15 entries; a shorter one throws
					// IndexOutOfRangeException, which the catch turns into the empty pair.
					object[] tabRes = pGV.GetVariable(sPluginId, sSignal) as object[];
					if(tabRes != null)
					{
 						string[] sRes = new string[2];
						// Entries that are not strings come back as null in the result, not as
						// empty strings.
						sRes[0] = tabRes[3] as string;	// address
						sRes[1] = tabRes[14] as string;	// type
						return sRes;
					}
				}
			}
			catch(Exception ex)
			{
				string s = String.Format("Error retrieving variable {0} : {1}", sSignal, ex.Message);
				qualeliaLogger.Log(Level.Debug, s);
                progressReporter.ReportError(s);
			}
			
			// A missing interface, a non-array result and an exception all return two empty
			// strings, never null.
			string[] strRet = new string[2];
			strRet[0] = "";
			strRet[1] = "";
			return strRet;
		}

		/// <summary>
		/// Get parent object ID from child ID (global variable child => get global variable instance ID)
		/// </summary>
		public int GetParentObjectId(int nChildId)
		{
			IPBProjectManagerDBAccess pProject = null;
			object[]			    tabRes = null;

			try
			{
				pProject = projectDB as IPBProjectManagerDBAccess;
				if (pProject == null)
				{
					return 0;
				}

				// Entry 4 must be a boxed int; any other type makes the cast throw, which is
				// logged and gives 0. A null or short array also gives 0, so callers see the same
				// 0 for every failure case.
				tabRes = pProject.GetObj(sPluginId, nChildId) as object[];
				if (tabRes != null && tabRes.Length >= 5)
				{
					return (int)tabRes[4];
				}
				return 0;
			}
			catch(Exception ex)
			{
				int n = nChildId;
				string s = String.Format("Error getting parent object ID for ID {0} : {1}", n.ToString(), ex.Message);
				qualeliaLogger.Log(Level.Debug, s);
                progressReporter.ReportError(s);
			}
			
			return 0;
		}

		#endregion

		#endregion

		#region IDisposable Members

		public void Dispose()
		{
			// Finalization is suppressed after cleanup, so the finalizer does not run Dispose2 a
			// second time.
			this.Dispose8(true);
			GC.SuppressFinalize(this);
		}

		#endregion
	}

	/// <summary>
	/// Forward cursor over a two-dimensional object array whose first dimension is rows and whose
	/// second is columns.
	/// </summary>
	class ResultSet
	{
		#region Private fields
			object[,] tab;
			int count;
			int row;
		#endregion

		#region c-tors, d-tors
			public ResultSet(System.Array arr)
			{
                // arr must be a two-dimensional object array; any other array makes res null, and
                // GetLength then throws NullReferenceException.
                object[,] res = arr as object[,];
				tab = res;
				// Starts before the first row, so the first MoveNext lands on row 0.
				row = -1;
                count = res.GetLength(0);
			}

			public ResultSet()
			{
				tab = new object[0, 0];
				row = -1;
				count = 0;
			}
		#endregion

		#region Public fonctions
            public bool MoveNext()
            {
                // Increments first, then compares. With count 2, successive calls return true (row
                // 0), true (row 1), then false with row at 2, and row keeps growing on further
                // calls.
                return ++row < count;
            }
            
            public void Reset()
			{
				row = -1;
			}

			public string GetString(int n)
			{
				// Reads column n of the current row; a value that is not a string gives null.
				// Calling this before MoveNext, or after MoveNext returned false, uses an
				// out-of-range row and throws.
				return tab[row, n] as string;
			}

			public int GetInt(int n)
			{
				// Unboxing cast, so the cell must hold a boxed int; null or any other type throws.
				return (int)tab[row, n];
			}

			public int CurrentRow
			{
				get
				{
					return row;
				}
				set
				{
					// No bounds check; setting -1 has the same effect as Reset.
					row = value;
				}
			} 

		#endregion
	}
