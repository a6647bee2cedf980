/*
 * Keeps the controller list in step with address-book files. Settings name a remote folder and its
 * credentials. ReloadAddressbooks copies changed .adr files from that folder into a local one and
 * then rebuilds the controllers from the local copies. Controllers are held in Cpus, which is
 * sorted by name after each load, and in ShortCpus, keyed by short name, while pathToCpu caches
 * lookups made from project folders. Lookups take a backslash path and descend from controller to
 * point, block and connector, loading each level on first use; one shared instance is reached
 * through Current.
 */
using System;
using System.IO;
using System.Text;
using System.Data;
using System.Collections;
using System.Windows.Forms;
using qualelia;
using qualelia.Utility;
using qualelia.Logging;
using qualelia.IoConfiguration;



public class ConfigBase
{
	public ArrayList Cpus;
	/// <summary>
	/// Maps short names to controllers; several keys may lead to the same CpuInfo object, which is
	/// what GetAliases reports.
	/// </summary>
	public SortedList ShortCpus;
	public MessageLogger Logger;

	protected static ConfigBase current = null;
	protected string addressbookPath;
	protected string addressbookUserName;
	protected string addressbookPassword;
	protected string localSymbolPath;
	/// <summary>
	/// Set once a load has run; ReloadAddressbooks skips its work while this is set unless forced,
	/// and ApplySettings and DeleteAddressbooks clear it.
	/// </summary>
	protected bool bLoaded;
	/// <summary>
	/// Caches LoadCpuFromDragDrop results per project folder, including folders that yielded no
	/// controller.
	/// </summary>
	protected Hashtable pathToCpu;
	
    public static ConfigBase Current
    {
        get
        {
            // The instance is created on first access; the constructor is protected, so this is
            // how callers obtain it.
            if (current == null)
                current = new ConfigBase();
            return current;
        }
    }


    /// <summary>
    /// Only a real change resets state: path and user name are compared ignoring case, the password
    /// exactly. On a change the lists are emptied and bLoaded cleared, so the next
    /// ReloadAddressbooks loads again; the local files are left in place until a sync copies over
    /// them.
    /// </summary>
    public void ApplySettings(ControllerSettings settings)
    {
        bool bChanged = false;
        if (String.Compare(settings.AddressbookPath,addressbookPath,true) != 0)
            bChanged = true;
        else if (String.Compare(settings.AddressbookUserName,addressbookUserName,true) != 0)
            bChanged = true;
        else if (String.Compare(settings.AddressbookPassword,addressbookPassword,false) != 0)
            bChanged = true;
        if (!bChanged)
            return;
        addressbookPath = settings.AddressbookPath;
        addressbookUserName = settings.AddressbookUserName;
        addressbookPassword = settings.AddressbookPassword;
        bLoaded = false;
        Cpus.Clear();
        ShortCpus.Clear();
        pathToCpu.Clear();
    }


    /// <summary>
    /// Returns true when anything changed. Either a sync copied files, which also empties all lists
    /// so every controller is rebuilt, or LoadCpus reported a newly attached or removed controller.
    /// Without bForce, a call after a completed load returns false at once.
    /// </summary>
    public virtual bool ReloadAddressbooks(bool bForce)
	{
        
		if(bLoaded && !bForce)
			return false;
		int j = 0;
		if(this.SyncFromRemote())
		{
			Cpus.Clear();
			ShortCpus.Clear();
			pathToCpu.Clear();
			j = 1;
		}
		bLoaded=true;
		bool cpusChanged = this.Load();
		return ((cpusChanged || (j != 0)) ? 1 : 0) != 0;
	}

    /// <summary>
    /// Deletes the whole local folder and recreates it empty, so the next reload finds no local
    /// files and copies everything from the remote folder again.
    /// </summary>
    public virtual void DeleteAddressbooks()
	{
		this.Log(false, "*********** Deleting addressbooks **************");
		bLoaded=false;
		Cpus.Clear();
		ShortCpus.Clear();
		pathToCpu.Clear();
		this.ClearLocalAddressbooks();
	}

    /// <summary>
    /// Resolves a path of the form shortName\point\block\connector, matching each level ignoring
    /// case within the level above. The controller's points and the point's blocks are loaded on
    /// first use. The reference arguments are filled as far as resolution got, so a three-part path
    /// sets cpu, fp and fb but still returns false; true needs all four levels.
    /// </summary>
    public bool TryResolvePath(string path, ref CpuInfo cpu, ref FieldPoint fp, ref FunctionBlock fb, ref SDConnector connector)
	{
		// All outputs are cleared first, so a failed lookup never leaves values from an earlier
		// call.
		cpu = null;
		fp = null;
		fb = null;
		connector = null;
		if(path == null) return false;
        char[] aChar = new char [1];
        aChar[0] = '\\';
		string[] splat = path.Split(aChar);
		if(splat.Length < 1) return false;
        CpuInfo foundCpu;
        foundCpu = this.FindCpuByShortName(splat[0]);
		if(foundCpu==null)
			return false;
		cpu = foundCpu;
        foundCpu.LoadPoints();
		if(splat.Length < 2) return false;
        FieldPoint sdfp = this.FindSymbolByName(foundCpu.FPs, splat[1]) as FieldPoint;
		if(sdfp == null) return false;
		fp = sdfp;
		sdfp.LoadBlocks();
		if(splat.Length < 3) return false;
        FunctionBlock block = this.FindSymbolByName(sdfp.FBs, splat[2]) as FunctionBlock;
		if(block == null) return false;
		fb = block;
		if(splat.Length < 4) return false;
        connector = this.FindSymbolByName(block.Connectors, splat[3]) as SDConnector;
		return connector != null;
	}

	/// <summary>
	/// Keeps only the connector and returns null unless all four path levels resolve.
	/// </summary>
	public SDConnector FindConnector(string path)
	{
		SDConnector connector = null;
		CpuInfo cpu = null;
		FieldPoint fp = null;
		FunctionBlock fb = null;
		if(this.TryResolvePath(path, ref cpu, ref fp, ref fb, ref connector))
			return connector;
		return null;
	}

	// zoekt een cpu met een pad of kortere naam
	public CpuInfo FindCpu(string name, bool byShortName)
	{
		// With byShortName set, it scans the values of ShortCpus and compares each controller's
		// Name ignoring case. Otherwise it binary-searches Cpus, which depends on the sort done in
		// LoadCpus, and the comparer matches the string key against each CpuInfo.
		if(byShortName)
		{
			for(int i=0;i<ShortCpus.Count;i++)
			{
				CpuInfo c = ShortCpus.GetByIndex(i) as CpuInfo;
				if(String.Compare(c.Name,name,true) == 0)
					return c;
			}
		}
		else
		{
			int i = Cpus.BinarySearch(name,new CpuNameComparer());
			if(i>=0)
				return Cpus[i] as CpuInfo;
		}
		return null;
	}

	public CpuInfo FindCpuByShortName(string shortName)
	{
		// Exact key lookup in the sorted list; an absent key gives null.
		return ShortCpus[shortName] as CpuInfo;
	}

	/// <summary>
	/// Reverse lookup by object identity: returns the first key whose value is this very object, or
	/// "??" when no key maps to it.
	/// </summary>
	public string GetShortName(CpuInfo cpu)
	{
		for(int i=0;i<ShortCpus.Count;i++)
		{
			if(ShortCpus.GetByIndex(i) == cpu)
				return (string) ShortCpus.GetKey(i);
		}
        return "??";
	}

	/// <summary>
	/// Collects every other short name that maps to the same controller object as shortName. The
	/// name itself is left out by a case-sensitive compare, so a key differing from it only in case
	/// is still listed.
	/// </summary>
	public string[] GetAliases(string path, string shortName)
	{
		ArrayList aliases = new ArrayList();
		CpuInfo cpu = this.FindCpuByShortName(shortName);
		string key = null;
		for(int i=0;i<ShortCpus.Count;i++)
		{
			if(cpu == ShortCpus.GetByIndex(i))
			{
				key = (string) ShortCpus.GetKey(i);
				if(String.Compare(shortName,key,false) != 0)
					aliases.Add(key);
			}
		}
		return (string[]) aliases.ToArray(typeof(string));
	}


	/// <summary>
	/// Errors carry the localized message text; without a Logger, both errors and information go to
	/// the general log at Debug level.
	/// </summary>
	public virtual void Log(bool isError, string message)
	{
		if (this.Logger!=null)
		{
			if (isError)
				Logger.LogError(Localizer.GetString("ErrSimadynAddressbook",message));
			else
				Logger.LogInfo("Simadyn config : "+ message);
		}
		else
		{
			if (isError)
				qualeliaLogger.Log(Level.Debug, Localizer.GetString("ErrSimadynAddressbook",message));
			else
				qualeliaLogger.Log(Level.Debug, "Simadyn config : "+message);
		}
	}

    public string GetLocalSymbolPath()
	{
		return localSymbolPath;
	}

	//  SimadynConfiguration

	protected ConfigBase()
	{
		// Starts empty and unloaded with an empty remote path, so SyncFromRemote copies nothing
		// until ApplySettings supplies a path.
		Cpus = new ArrayList();
		ShortCpus = new SortedList();
		pathToCpu = new Hashtable();
		bLoaded = false;
		localSymbolPath = ConfigLoader.GetDataPath("Simadyn");
		addressbookPath = String.Empty;
		addressbookUserName = String.Empty;
		addressbookPassword = String.Empty;
	}

	protected void EnsureLocalPath()
	{
		Exception ex = null;
		// A failure to create the folder is only logged; later reads of the missing folder then
		// find no files.
		if(!System.IO.Directory.Exists(localSymbolPath))
		{
			try
			{
				System.IO.Directory.CreateDirectory(localSymbolPath);
			}
			catch(System.Exception exc)
			{
				ex = exc;
				this.Log(true, String.Format("Cannot create local addressbook path {0} : {1}",localSymbolPath,ex.Message));
			}
		}
	}

    /// <summary>
    /// Copies the remote .adr files over the local ones when the local folder lacks any of them,
    /// and returns true only when that copy ran. A UNC path is first connected at its root with the
    /// stored credentials. The finally block disconnects it on every exit, including the early
    /// returns. Any error while reading or copying is logged and gives false.
    /// </summary>
    protected virtual bool SyncFromRemote()
	{
		this.EnsureLocalPath(); // ervoor zorgen dat local bestaat
		if(String.IsNullOrEmpty(addressbookPath))
			return false;

		AddressbookFile[] remoteAdrFiles;
        AddressbookFile[] localAdrFiles;
		string netPath=null;
		int result;
		bool netUsed = false;
		try
		{
			if(addressbookPath.StartsWith("\\\\"))
			{
				// Example: "\\srv\share\books" has the root "\\srv\share".
				netPath = Path.GetPathRoot(addressbookPath);
				try
				{
					result = Shares.ConnectToComputer(netPath,addressbookUserName,addressbookPassword);
					if(result != 0)
					{
						// A nonzero result is treated as a Win32 error code and turned into its
						// system message.
						string message = new System.ComponentModel.Win32Exception(result).Message;
						this.Log(true, String.Format("Error accessing remote path {0} : {1}",addressbookPath,message));
						return false;
					}
				}
				catch(System.Exception exc)
				{
					this.Log(true, String.Format("Error accessing remote path {0} : {1}",addressbookPath,exc.Message));
					return false;
				}
				netUsed = true;
			}

			try
			{
				remoteAdrFiles = ReadAddressbookFiles(addressbookPath);
				localAdrFiles  = ReadAddressbookFiles(localSymbolPath);

				// allowExtra lets the local folder hold more files than the remote one. An empty
				// remote listing, which is also what an unreadable folder produces, never triggers
				// a copy, so the local copies survive an unreachable share.
				if(remoteAdrFiles.Length > 0 && !AreFileListsEqual(localAdrFiles,remoteAdrFiles,true))
				{
					// adr files naar lokale map kopiren
					for (int i = 0; i < remoteAdrFiles.Length; i++)
					{
						string localFilename = Path.Combine(localSymbolPath,remoteAdrFiles[i].FileName);
						string remoteFilename = Path.Combine(addressbookPath,remoteAdrFiles[i].FileName);
						File.Copy(remoteFilename,localFilename,true);
						// Each copy gets the remote file's write time instead of the time of
						// copying.
						File.SetLastWriteTimeUtc(localFilename,remoteAdrFiles[i].LastWriteTimeUtc);
					}
					return true;
				}
				return false;
			}
			catch(System.Exception ex)
			{
				this.Log(true,ex.Message);
			}
		}
		finally
		{
			if(netUsed)
			{
				netPath = Path.GetPathRoot(addressbookPath);
				Shares.DisconnectFromComputer(netPath,false);
			}
		}

		return false;
	}

	protected void ClearLocalAddressbooks()
	{
		// Errors while deleting are swallowed, and the folder is recreated only after a delete
		// that succeeds.
		if(Directory.Exists(localSymbolPath))
		{
			try
			{
				Directory.Delete(localSymbolPath,true);
				this.EnsureLocalPath();
			}
			catch(System.Exception)
			{
			}
		}
		else
		{
			this.EnsureLocalPath();
		}
	}

    /// <summary>
    /// Lists the *.adr files of a folder; any error, such as a missing folder, gives an empty array
    /// instead of an exception.
    /// </summary>
    protected AddressbookFile[] ReadAddressbookFiles(string path)
	{
		DirectoryInfo directory = null;
		FileInfo[] fileinfo = null;
		AddressbookFile[] files = null;
		try
		{
			directory = new DirectoryInfo(path);
			fileinfo = directory.GetFiles("*.adr");
			files = new AddressbookFile[fileinfo.Length];
			for(int i=0;i<files.Length;i++)
			{
				files[i]=new AddressbookFile(fileinfo[i]);
			}
            return files;

		}

		catch(System.Exception)
		{
		}

        return new AddressbookFile[0];
		
	}

	// vergelijkt twee lijsten van adr files
	// iedere adr-file in deze map moet voorkomen in andere

    protected bool AreFileListsEqual(AddressbookFile[] files, AddressbookFile[] otherFiles, bool allowExtra)
	{
		// Checks that every entry of otherFiles has a match in files. The lengths must agree
		// unless allowExtra is set and files is the longer list. Each search starts just after the
		// previous match and wraps to the start, so lists in the same order cost one step per
		// entry. Example: files {a,b,c} and otherFiles {c,a} pass the length check; c is found at
		// index 2, then the search wraps and finds a at 0.
		if(files.Length != otherFiles.Length)
			if(!allowExtra || files.Length < otherFiles.Length)
				return false;

		int startIndex = 0;
		for(int j = 0; j < otherFiles.Length; j++)
		{
			AddressbookFile adrinfo = otherFiles[j];
			bool flag = false;
			int k = startIndex;
			while(k < files.Length)
			{
				if(AddressbookFile.IsSame(adrinfo,files[k]))
				{
					flag = true;
					startIndex = k + 1;
					break;
				}
				k++;
			}
			if (flag)
				continue;
			for(int i = 0; i < startIndex; i++)
				if(AddressbookFile.IsSame(adrinfo,files[i]))
				{
					flag = true;
					startIndex = i + 1;
					break;
				}
			if(!flag)
				return false;
		}
		return true;
	}

	/// <summary>
	/// Rebuilds the controller list from the local .adr files. Every controller is first marked
	/// detached, and each file then attaches itself to the controller named in its header.
	/// Controllers that no file claimed are dropped. Returns true when an attach reported a new
	/// file or timestamp, or when a controller was removed; a file that fails to parse is logged
	/// and skipped.
	/// </summary>
	protected virtual bool Load()
	{
		return this.LoadCpus();
	}

	protected bool LoadCpus()
	{
		bool changed = false;
		// gesignaleerde cpu's vallen buiten de boot
		for(int i=0;i<Cpus.Count;i++)
		{
			CpuInfo sdcpu = (CpuInfo) Cpus[i];
			sdcpu.addressbookAttached = false;
		}

		string[] array;
		try
		{
			if(localSymbolPath.Length == 0) array = new string[]{};
			else array = Directory.GetFiles(localSymbolPath,"*.adr");
		}
		catch(System.Exception fex)
		{
			this.Log(true, fex.Message);
			array = new string[]{};
		}
		for(int j=0;j<array.Length;j++)
		{
			string path = Path.Combine(localSymbolPath,array[j]);
			CAddressBook addressbook = null;
			try
			{
				addressbook = new CSimadynAddressBook(path);
                // The name is joined from the first token of the third and fourth non-empty lines:
                // "A" and "B" give the controller "A\B".
                addressbook.NextNonEmptyLine();
				addressbook.NextNonEmptyLine();
				addressbook.NextNonEmptyLine();
				string name = addressbook[0];
				addressbook.NextNonEmptyLine();
				string name2 = addressbook[0];
				string name3 = name + "\\" + name2;
				CpuInfo cpu = this.GetOrCreateCpu(name3);
				// Skips to the first line whose first token is FP; its second token is the number
				// of points. The reader stays just after that line, and AttachAddressbook records
				// that position.
				do
				{
					addressbook.NextNonEmptyLine();
				}
				while (String.Compare(addressbook[0],"FP") != 0);
				int numFPs = int.Parse(addressbook[1]);
				changed |= cpu.AttachAddressbook(addressbook, numFPs);
			}
			catch(System.Exception ex)
			{
				this.Log(true, ex.Message);
			}
			finally
			{
				if(addressbook != null)
					addressbook.Close();
			}
		}

		// Sorting restores the order that the binary search in FindCpu needs, since GetOrCreateCpu
		// appends new controllers at the end.
		Cpus.Sort();
		
		// Walks backwards so that RemoveAt never shifts entries that are still to be visited.
		for(int i=Cpus.Count-1;i>=0;i--)
		{
			CpuInfo c = (CpuInfo) Cpus[i];
			if(!c.addressbookAttached)
			{
				Cpus.RemoveAt(i);
				changed = true;
			}
		}

		return changed;
	}

	/// <summary>
	/// Reuses the existing object when the name matches ignoring case, so points already loaded
	/// survive a reload of an unchanged file.
	/// </summary>
	protected CpuInfo GetOrCreateCpu(string name)
	{
		CpuInfo sdcpu = null;
		sdcpu = this.FindSymbolByName(Cpus,name) as CpuInfo;
		if(sdcpu == null)
		{
			sdcpu = new CpuInfo(this,name);
			Cpus.Add(sdcpu);
		}
		return sdcpu;
	}

	/// <summary>
	/// Finds the controller for a project folder by reading two quoted values near the end of its
	/// Gen\pswzlb.h file and joining them with a backslash. Results are cached per folder path,
	/// including null when the file is missing or unreadable, so each folder is read only once.
	/// </summary>
	protected CpuInfo LoadCpuFromDragDrop(string path)
	{
        char[] spl = new char [1];
        spl[0] = '"';
		CpuInfo cpu = null;
		StreamReader sr = null;
		if(pathToCpu.ContainsKey(path))
			return pathToCpu[path] as CpuInfo;
		string pswzlbFile = Path.Combine(path,"Gen\\pswzlb.h");
		if(File.Exists(pswzlbFile))
		{
			try
			{
				FileStream fs = File.Open(pswzlbFile,FileMode.Open,FileAccess.Read,FileShare.ReadWrite);
				// Only the last 512 bytes are read, decoded as code page 1252; a first line cut
				// short by the seek simply fails to match.
				fs.Seek(-Math.Min(512L,fs.Length),SeekOrigin.End);
				sr = new StreamReader(fs,Encoding.GetEncoding(1252));
				string cpuTyp = String.Empty;
				string cpuPath = String.Empty;
				string line = sr.ReadLine();
				while(line != null)
				{
					if(line.IndexOf("_N_RA_[]")>=0)
					{
						// Splitting on double quotes puts the first quoted text in s[1]: a line
						// ending in = "x"; gives three parts, so at least three parts means a
						// closing quote was present.
						string[] s = line.Split(spl);
						if(s.Length >= 3)
							cpuTyp = s[1];
					}
					else if(line.IndexOf("_N_PN_[]")>=0)
					{
						string[] s = line.Split(spl);
						if(s.Length >= 3)
							cpuPath = s[1];
					}
					line = sr.ReadLine();
				}
				string cpuName = cpuTyp + "\\" + cpuPath;
				// Passing true matches the joined text against each controller's Name rather than
				// against the short-name keys.
				cpu = this.FindCpu(cpuName,true);
			}
			catch(System.Exception ex)
			{
				this.Log(true, "Error retrieving CPU from drag&drop structure : "+ex.Message);
			}
			finally
			{
				if(sr != null)
					sr.Close();
			}
		}

		pathToCpu.Add(path,cpu);

		return cpu;
	}

    /// <summary>
    /// Linear search ignoring case that returns the first match, so later duplicates are never
    /// found.
    /// </summary>
    protected internal CSymbolObject FindSymbolByName(ArrayList symbols, string name)
	{
		CSymbolObject symbol = null;
		for(int i=0;i<symbols.Count;i++)
		{
			symbol = (CSymbolObject) symbols[i];
			if(String.Compare(symbol.Name,name,true) == 0)
				return symbol;
		}
		return null;
	}

	/// <summary>
	/// Used by BinarySearch in FindCpu, where one argument is the search string and the other a
	/// list element; any other pairing compares as equal.
	/// </summary>
	protected class CpuNameComparer: System.Collections.IComparer
    {
        public virtual int Compare(object o1, object o2)
		{
			if((o1 is String) && (o2 is CpuInfo))
				return ((string)o1).CompareTo(((CpuInfo)o2).Name);
			else if((o1 is CpuInfo) && (o2 is String))
				return ((CpuInfo)o1).Name.CompareTo((string) o2);
			return 0;
		}

    }
}
