/*
 * Holds the settings for one archive file set (directories, base name, file and subdirectory
 * limits, cleanup thresholds, naming-part flags, drive credentials and calendar rules) and moves
 * them to and from XML. The constructor fills defaults that depend on an index, so each index gets
 * its own directory under C:\dat. LoadFromXml reads into an existing instance, passing each
 * current value to the helper along with the element name, and maps older stored layouts onto the
 * newer fields according to the version number it is given. SaveToXml always writes the newest
 * layout inside one element, and IsSame compares two instances member by member to tell whether
 * anything differs.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Xml;
using System.Threading;
using qualelia.Utility;

namespace qualelia.Server.Archiver
{
	[Serializable]
    public class ArchiverFileConfiguration
    {
        #region properties
        string baseFileName;
        public string BaseFileName
        {
            get { return baseFileName; }
            set { baseFileName = value; }
        }
        string baseDirectory;
        public string BaseDirectory
        {
            get { return baseDirectory; }
            set { baseDirectory = value; }
        }
        string backupDirectory;
        public string BackupDirectory
        {
            get { return backupDirectory; }
            set { backupDirectory = value; }
        }
        int maxFileNumber;
        public int MaxFileNumber
        {
            get { return maxFileNumber; }
            set { maxFileNumber = value; }
        }
        int maxSubdirs;
        public int MaxSubdirs
        {
            get { return maxSubdirs; }
            set { maxSubdirs = value; }
        }
        /// <summary>
        /// Files below version 7 store this as the enum member name, and later files store it as
        /// its integer value, which is what SaveToXml writes.
        /// </summary>
        SubdirectoryOrganization subDir;
        public SubdirectoryOrganization SubDirOrg
        {
            get { return subDir; }
            set { subDir = value; }
        }
        bool autoCleanup;
        public bool AutoCleanup
        {
            get { return autoCleanup; }
            set { autoCleanup = value; }
        }
        /// <summary>
        /// From version 10 on this is stored directly; older files only have a UseDiskQuota flag,
        /// which LoadFromXml maps onto Quota or MaxNrFiles.
        /// </summary>
        CleanupModeEnum cleanupMode;
        public CleanupModeEnum CleanupMode
        {
            get { return cleanupMode; }
            set { cleanupMode = value; }
        }
		int minFreespace;
		public int MinFreespace
		{
			get { return minFreespace; }
			set { minFreespace = value; }
		}
		int quota;
		public int Quota
		{
			get { return quota; }
			set { quota = value; }
		}
		bool keepMinFiles;
		public bool KeepMinFiles
		{
			get { return keepMinFiles; }
			set { keepMinFiles = value; }
		}
		int minFiles;
		public int MinFiles
		{
			get { return minFiles; }
			set { minFiles = value; }
		}
        int maxFiles;
        public int MaxFiles
        {
            get { return maxFiles; }
            set { maxFiles = value; }
        }
        string postProcCmd;
        public string PostProcCmd
        {
            get { return postProcCmd; }
            set { postProcCmd = value; }
        }
        bool technoFileNameAtStart;
        public bool TechnoFileNameAtStart
        {
            get { return technoFileNameAtStart; }
            set { technoFileNameAtStart = value; }
        }
        bool reuseTechnoFileName;
        public bool ReuseTechnoFileName
        {
            get { return reuseTechnoFileName; }
            set { reuseTechnoFileName = value; }
        }
        string technoFileName;
        public string TechnoFileName
        {
            get { return technoFileName; }
            set { technoFileName = value; }
        }
        /// <summary>
        /// Holds strings only. SaveToXml's foreach and IsSame both cast each item to string, so any
        /// other item type would throw InvalidCastException there.
        /// </summary>
        ArrayList infoFields;
        public ArrayList InfoFields
        {
            get { return infoFields; }
            set { infoFields = value; }
        }
        bool infoFieldsAtStart;
        public bool InfoFieldsAtStart
        {
            get { return infoFieldsAtStart; }
            set { infoFieldsAtStart = value; }
        }
        bool reuseInfoFields;
        public bool ReuseInfoFields
        {
            get { return reuseInfoFields; }
            set { reuseInfoFields = value; }
        }
        /// <summary>
        /// Persisted from version 2 on and included in IsSame, so two configurations at different
        /// positions in the file sequence never compare as the same.
        /// </summary>
        int currentFileIndex;
        public int CurrentFileIndex
        {
            get { return currentFileIndex; }
            set { currentFileIndex = value; }
        }
		/// <summary>
		/// Neither saved nor compared. The constructor clears it and every LoadFromXml call sets
		/// it, so it tells whether this instance went through loading.
		/// </summary>
		public bool resetFileIndex;
		string driveUserName;
		public string DriveUserName
		{
			get { return driveUserName; }
			set { driveUserName = value; }
		}
		/// <summary>
		/// Kept as given in memory. SaveToXml passes it through Crypt.Encrypt and LoadFromXml
		/// passes the stored text through Crypt.Decrypt, so those two calls must stay paired.
		/// </summary>
		string drivePassword;
		public string DrivePassword
		{
			get { return drivePassword; }
			set { drivePassword = value; }
		}
		/// <summary>
		/// Bit flags. AddBase, AddIndex, AddTechno, AddDate and AddTrigger each read or set one bit
		/// and leave the others alone, and the enum is persisted as a single integer.
		/// </summary>
		FileNamingEnum fileNaming;
		public FileNamingEnum FileNaming
		{
			get { return fileNaming; }
			set { fileNaming = value; }
		}
		/// <summary>
		/// Example: with fileNaming = Base | Index, setting AddBase to false clears only the Base
		/// bit and leaves Index, and the getter is true only when every bit of Base is set.
		/// </summary>
		public bool AddBase
		{
			get { return (fileNaming & FileNamingEnum.Base) == FileNamingEnum.Base; }
			set 
			{
				if (value)
					fileNaming |= FileNamingEnum.Base;
				else
					fileNaming &= ~(FileNamingEnum.Base);
			}
		}		
		public bool AddIndex
		{
			get { return (fileNaming & FileNamingEnum.Index) == FileNamingEnum.Index; }
			set 
			{
				if (value)
					fileNaming |= FileNamingEnum.Index;
				else
					fileNaming &= ~(FileNamingEnum.Index);
			}
		}

		public bool AddTechno
		{
			get { return (fileNaming & FileNamingEnum.Techno) == FileNamingEnum.Techno; }
			set
			{
				if (value)
					fileNaming |= FileNamingEnum.Techno;
				else
					fileNaming &= ~(FileNamingEnum.Techno);
			}
		}
				
		public bool AddDate
		{
			get { return (fileNaming & FileNamingEnum.Date) == FileNamingEnum.Date; }
			set 
			{
				if (value)
					fileNaming |= FileNamingEnum.Date;
				else
					fileNaming &= ~(FileNamingEnum.Date);
			}
		}
		public bool AddTrigger
		{
			get { return (fileNaming & FileNamingEnum.Trigger) == FileNamingEnum.Trigger; }
			set 
			{
				if (value)
					fileNaming |= FileNamingEnum.Trigger;
				else
					fileNaming &= ~(FileNamingEnum.Trigger);
			}
		}	
		bool useSystemTime;
		public bool UseSystemTime
		{
			get { return useSystemTime; }
			set { useSystemTime = value; }
		}
		/// <summary>
		/// Persisted as total minutes. For example, 6 hours 30 minutes is written as 390 and read
		/// back with TimeSpan.FromMinutes(390).
		/// </summary>
		TimeSpan startOfDay;
		public TimeSpan StartOfDay
		{
			get { return startOfDay; }
			set { startOfDay = value; }
		}

		/// <summary>
		/// The default comes from the culture of the thread that builds the instance, so two new
		/// instances made under different cultures can differ here and IsSame then reports them as
		/// not the same.
		/// </summary>
		DayOfWeek firstDayOfWeek;
		public DayOfWeek FirstDayOfWeek
		{
			get { return firstDayOfWeek; }
			set { firstDayOfWeek = value; }
		}

		CalendarWeekRule weekRule;
		public CalendarWeekRule WeekRule
		{
			get { return weekRule; }
			set { weekRule = value; }
		}
		bool resetFileIndexOnNewDir;
		public bool ResetFileIndexOnNewDir
		{
			get { return resetFileIndexOnNewDir; }
			set { resetFileIndexOnNewDir = value; }
		}
		bool splitSubdirs;
		public bool SplitSubdirs
		{
			get { return splitSubdirs; }
			set { splitSubdirs = value; }
		}
		bool trimAtEnd;
		public bool TrimAtEnd
		{
			get { return trimAtEnd; }
			set { trimAtEnd = value; }
		}
		bool trimAll;
		public bool TrimAll
		{
			get { return trimAll; }
			set { trimAll = value; }
		}
		bool use4NumberYears;
		public bool Use4NumberYears
		{
			get { return use4NumberYears; }
			set { use4NumberYears = value; }
		}


		#endregion

		#region constructor
		/// <summary>
		/// Index 0 uses C:\dat for both directories and any other index appends it, so index 3
		/// gives C:\dat\level3 (and -1 would give C:\dat\level-1). All other defaults are the same
		/// for every index.
		/// </summary>
		public ArchiverFileConfiguration(int index)
        {
			fileNaming = FileNamingEnum.Default;
			baseFileName = "pda";

            if (index == 0)
            {
                baseDirectory = "C:\\dat";
                backupDirectory = "C:\\dat";
            }
            else
            {
                baseDirectory = "C:\\dat\\level" + index;
                backupDirectory = "C:\\dat\\level" + index;
            }
			maxFileNumber = 1000;
            maxSubdirs = 20;
			currentFileIndex = 0; 
			resetFileIndex = false;

			driveUserName = "";
			drivePassword = "";
            subDir = SubdirectoryOrganization.None;
            autoCleanup = false;
            cleanupMode = CleanupModeEnum.Quota;
			minFreespace = 100;
			quota = 1000;
			keepMinFiles = false;
			minFiles = 100;
            maxFiles = 1000;
            postProcCmd = "";
			trimAtEnd = false;
			trimAll = false;

            technoFileName = "";
            technoFileNameAtStart = true;
            reuseTechnoFileName = false;
            infoFields = new ArrayList();
            infoFieldsAtStart = true;
			reuseInfoFields = false;
			useSystemTime = false;
			resetFileIndexOnNewDir = false;
			splitSubdirs = false;
			use4NumberYears = false;
			startOfDay = TimeSpan.FromMinutes(0.0);
			firstDayOfWeek = Thread.CurrentThread.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
			weekRule = CalendarWeekRule.FirstFourDayWeek;
        }
		#endregion

		#region Comparison
		/// <summary>
		/// Returns false at the first member that differs and true only if all checked members
		/// match. A null argument throws NullReferenceException on the first access.
		/// </summary>
		public bool IsSame(ArchiverFileConfiguration fileConfig)
		{
			if (BaseFileName != fileConfig.BaseFileName)
				return false;
			if (BaseDirectory != fileConfig.BaseDirectory)
				return false;
			if (BackupDirectory != fileConfig.BackupDirectory)
				return false;
			if (MaxFileNumber != fileConfig.MaxFileNumber)
				return false;
			if (MaxSubdirs != fileConfig.MaxSubdirs)
				return false;
			if (SubDirOrg != fileConfig.SubDirOrg)
				return false;
			if (AutoCleanup != fileConfig.AutoCleanup)
				return false;
			if (CleanupMode != fileConfig.CleanupMode)
				return false;
			if (MinFreespace != fileConfig.MinFreespace)
				return false;
			if (MinFiles != fileConfig.MinFiles)
				return false;
			if (Quota != fileConfig.Quota)
				return false;
			if (KeepMinFiles != fileConfig.KeepMinFiles)
				return false;
			if (MinFiles != fileConfig.MinFiles)
				return false;
			if (MaxFiles != fileConfig.MaxFiles)
				return false;
			if (PostProcCmd != fileConfig.PostProcCmd)
				return false;
			if (TrimAtEnd != fileConfig.TrimAtEnd)
				return false;
			if (TrimAll != fileConfig.TrimAll)
				return false;
			if (FileNaming != fileConfig.FileNaming)
				return false;
			if (TechnoFileName != fileConfig.TechnoFileName)
				return false;
			if (TechnoFileNameAtStart != fileConfig.TechnoFileNameAtStart)
				return false;
			if (ReuseTechnoFileName != fileConfig.ReuseTechnoFileName)
				return false;
			if (InfoFieldsAtStart != fileConfig.InfoFieldsAtStart)
				return false;
			if (ReuseInfoFields != fileConfig.ReuseInfoFields)
				return false;
			// Checking the counts first keeps the loop below from indexing past the end of the
			// shorter list. After that, InfoFields must match in order, entry by entry.
			if (InfoFields.Count != fileConfig.InfoFields.Count)
				return false;
			for (int i = 0; i < InfoFields.Count; i++)
			{
				if ((string)InfoFields[i] != (string)fileConfig.InfoFields[i])
					return false;
			}
			// Private fields of the other instance are read directly here, which C# allows within
			// the same class.
			if (currentFileIndex != fileConfig.currentFileIndex)
				return false;
			if (driveUserName != fileConfig.driveUserName)
				return false;
			if (drivePassword != fileConfig.drivePassword)
				return false;
			if (useSystemTime != fileConfig.useSystemTime)
				return false;
			if (startOfDay != fileConfig.startOfDay)
				return false;
			if (firstDayOfWeek != fileConfig.firstDayOfWeek)
				return false;
			if (weekRule != fileConfig.weekRule)
				return false;
			if (resetFileIndexOnNewDir != fileConfig.resetFileIndexOnNewDir)
				return false;
			if (splitSubdirs != fileConfig.splitSubdirs)
				return false;
			if (use4NumberYears != fileConfig.use4NumberYears)
				return false;
			return true;
		}
		#endregion

        #region XmlSerialization
        /// <summary>
        /// Writes one element named nodeName containing every persisted setting in the newest
        /// format. Booleans are written as 1 or 0 and enums as their integer values. The version
        /// number is not written, so the caller must supply a matching version to LoadFromXml.
        /// </summary>
        public void SaveToXml(XmlWriter xmlOut, string nodeName)
        {
            xmlOut.WriteStartElement(nodeName);

            xmlOut.WriteElementString("BaseDirectory", BaseDirectory);
            xmlOut.WriteElementString("BackupDirectory", BackupDirectory);
            xmlOut.WriteElementString("BaseFileName", BaseFileName);
            xmlOut.WriteElementString("MaxFileNumber", MaxFileNumber.ToString());
            xmlOut.WriteElementString("SubDirOrganization", ((int)SubDirOrg).ToString());
			xmlOut.WriteElementString("MaxSubDirs", MaxSubdirs.ToString());
            xmlOut.WriteElementString("AutoCleanup", AutoCleanup ? "1" : "0");
			xmlOut.WriteElementString("Quota", Quota.ToString());
			xmlOut.WriteElementString("MinimumFreeSpace", MinFreespace.ToString());
            xmlOut.WriteElementString("KeepMinimumFiles", KeepMinFiles ? "1" : "0");
			xmlOut.WriteElementString("MinimumNumberOfFiles", MinFiles.ToString());
            xmlOut.WriteElementString("PostProcessingCommand", PostProcCmd);

            xmlOut.WriteElementString("TechnoFileNameAtStart", TechnoFileNameAtStart ? "1" : "0");
            xmlOut.WriteElementString("ReuseTechnoFileName", ReuseTechnoFileName ? "1" : "0");
            xmlOut.WriteElementString("TechnoFileName", TechnoFileName);
            xmlOut.WriteElementString("InfoFieldsAtStart", InfoFieldsAtStart ? "1" : "0");
            xmlOut.WriteElementString("ReuseInfoFields", ReuseInfoFields ? "1" : "0");
            // The Count attribute is written for readers, but LoadFromXml ignores it and takes
            // every child node instead.
            xmlOut.WriteStartElement("InfoFields");
			xmlOut.WriteAttributeString("Count", InfoFields.Count.ToString());
			foreach (string info in InfoFields)
			{
				xmlOut.WriteElementString("InfoField", info);
			}
			xmlOut.WriteEndElement();
			xmlOut.WriteElementString("CurrentFileIndex", CurrentFileIndex.ToString());

			xmlOut.WriteElementString("DriveUserName", DriveUserName);
            // Only the Crypt.Encrypt output is stored, never the in-memory text.
            xmlOut.WriteElementString("DrivePassword", Crypt.Encrypt(DrivePassword));

			xmlOut.WriteElementString("UseSystemTime", useSystemTime ? "1" : "0");

			// The minutes are written as a double, so a fractional minute survives the round trip
			// through LoadElementDouble.
			xmlOut.WriteElementString("StartOfDay", startOfDay.TotalMinutes.ToString());
			xmlOut.WriteElementString("FirstDayOfWeek", ((int)firstDayOfWeek).ToString());
			xmlOut.WriteElementString("WeekRule", ((int)weekRule).ToString());

			xmlOut.WriteElementString("FileNaming", ((int)fileNaming).ToString());

			xmlOut.WriteElementString("ResetFileIndexOnNewDir", resetFileIndexOnNewDir ? "1": "0");
			xmlOut.WriteElementString("SplitSubdirs", splitSubdirs ? "1" : "0");
            xmlOut.WriteElementString("CleanupMode", ((int)CleanupMode).ToString());
            xmlOut.WriteElementString("MaxFiles", maxFiles.ToString());
			xmlOut.WriteElementString("TrimAtEnd", trimAtEnd ? "1" : "0");
			xmlOut.WriteElementString("Use4NumberYears", use4NumberYears ? "1" : "0");
            xmlOut.WriteElementString("TrimAll", trimAll ? "1" : "0");

            xmlOut.WriteEndElement();
        }

        /// <summary>
        /// version selects which elements exist and in what form. Elements added in later versions
        /// are read only when version is high enough, and older flags are translated into the
        /// current fields.
        /// </summary>
        public void LoadFromXml(XmlNode fileNode, int version)
        {
            BaseDirectory = XmlHelper.LoadElementString(fileNode, "BaseDirectory", BaseDirectory);
            BackupDirectory = XmlHelper.LoadElementString(fileNode, "BackupDirectory", BackupDirectory);
            BaseFileName = XmlHelper.LoadElementString(fileNode, "BaseFileName", BaseFileName);
            MaxFileNumber = XmlHelper.LoadElementInt(fileNode, "MaxFileNumber", MaxFileNumber);
            // Before version 7 the value was stored as a name, so Enum.Parse is used, and it
            // throws ArgumentException if the text names no member. The fallback passed is the
            // current member's name, so it parses back to the current value.
            if (version < 7)
            {
                string txt;
                txt = XmlHelper.LoadElementString(fileNode, "SubDirOrganization", SubDirOrg.ToString());
                SubDirOrg = (SubdirectoryOrganization)Enum.Parse(typeof(SubdirectoryOrganization), txt);
            }
            else
            {
                SubDirOrg = (SubdirectoryOrganization)XmlHelper.LoadElementInt(fileNode, "SubDirOrganization", (int)SubDirOrg);
            }
            maxSubdirs = XmlHelper.LoadElementInt(fileNode, "MaxSubDirs", maxSubdirs);
            AutoCleanup = XmlHelper.LoadElementBool(fileNode, "AutoCleanup", AutoCleanup);
			Quota = XmlHelper.LoadElementInt(fileNode, "Quota", Quota);
			minFreespace = XmlHelper.LoadElementInt(fileNode, "MinimumFreeSpace", minFreespace);
			keepMinFiles = XmlHelper.LoadElementBool(fileNode, "KeepMinimumFiles", keepMinFiles);
			MinFiles = XmlHelper.LoadElementInt(fileNode, "MinimumNumberOfFiles", MinFiles);
			PostProcCmd = XmlHelper.LoadElementString(fileNode, "PostProcessingCommand", PostProcCmd);

            TechnoFileNameAtStart = XmlHelper.LoadElementBool(fileNode, "TechnoFileNameAtStart", TechnoFileNameAtStart);
            ReuseTechnoFileName = XmlHelper.LoadElementBool(fileNode, "ReuseTechnoFileName", ReuseTechnoFileName);
            TechnoFileName = XmlHelper.LoadElementString(fileNode, "TechnoFileName", TechnoFileName);

            InfoFieldsAtStart = XmlHelper.LoadElementBool(fileNode, "InfoFieldsAtStart", InfoFieldsAtStart);
            ReuseInfoFields = XmlHelper.LoadElementBool(fileNode, "ReuseInfoFields", ReuseInfoFields);
            // The XmlNode indexer returns the first child element with this name, or null, in
            // which case the foreach throws NullReferenceException. Each child's InnerText is
            // appended to the list the instance already holds.
            XmlNode infoNode = fileNode["InfoFields"];
            foreach (XmlNode field in infoNode.ChildNodes)
            {
                InfoFields.Add(field.InnerText);
            }
			// Version 1 files have no index or drive credentials, so those keep their current
			// values. The password read passes no current value, unlike the other reads.
			if (version > 1)
			{
				CurrentFileIndex = XmlHelper.LoadElementInt(fileNode, "CurrentFileIndex", CurrentFileIndex);
				DriveUserName = XmlHelper.LoadElementString(fileNode, "DriveUserName", DriveUserName);
                DrivePassword = Crypt.Decrypt(XmlHelper.LoadElementString(fileNode, "DrivePassword"));
			}
			// Set on every load, whatever the version.
			resetFileIndex = true;
			if (version > 5)
			{
				useSystemTime = XmlHelper.LoadElementBool(fileNode, "UseSystemTime", useSystemTime);
			}
			// Calendar settings exist only from version 8. StartOfDay falls back to 0 minutes
			// rather than to the current value.
			if (version > 7)
			{
				startOfDay = TimeSpan.FromMinutes(XmlHelper.LoadElementDouble(fileNode, "StartOfDay", 0.0));
				firstDayOfWeek = (DayOfWeek)XmlHelper.LoadElementInt(fileNode, "FirstDayOfWeek", (int)firstDayOfWeek);
				weekRule = (CalendarWeekRule)XmlHelper.LoadElementInt(fileNode, "WeekRule", (int)weekRule);
			}
			// From version 10 the naming flags, cleanup mode and file limit are stored directly,
			// matching what SaveToXml writes.
			if (version > 9)
			{
				fileNaming = (FileNamingEnum)XmlHelper.LoadElementInt(fileNode, "FileNaming", (int)fileNaming);
				resetFileIndexOnNewDir = XmlHelper.LoadElementBool(fileNode, "ResetFileIndexOnNewDir", resetFileIndexOnNewDir);
				splitSubdirs = XmlHelper.LoadElementBool(fileNode, "SplitSubdirs", splitSubdirs);
                cleanupMode = (CleanupModeEnum)XmlHelper.LoadElementInt(fileNode, "CleanupMode", (int)cleanupMode);
                maxFiles = XmlHelper.LoadElementInt(fileNode, "MaxFiles", maxFiles);
			}
			else
			{
				// Older files have only the UseDiskQuota flag: true, or the fallback true, gives
				// Quota, and false gives MaxNrFiles.
				cleanupMode = XmlHelper.LoadElementBool(fileNode, "UseDiskQuota", true) ? CleanupModeEnum.Quota : CleanupModeEnum.MaxNrFiles;
				fileNaming = FileNamingEnum.Default;
				// The steps run in order and each can override the last. For example, a version 9
				// file with UseTechnoFileName, TimePart and UseTimeAsName all true first sets
				// Techno alone, then adds Date, and finally is replaced by Date alone.
				if (XmlHelper.LoadElementBool(fileNode, "UseTechnoFileName", AddTechno))
					fileNaming = FileNamingEnum.Techno;
				// TimePart only adds the Date bit and keeps whatever bits are already set.
				if (version>4 && XmlHelper.LoadElementBool(fileNode, "TimePart", AddDate))
				{
					AddDate = true;
				}
				if (version>8 && XmlHelper.LoadElementBool(fileNode, "UseTimeAsName", false))
					fileNaming = FileNamingEnum.Date;
			}
			// These three are read for every version, using the current value as the fallback.
			TrimAtEnd = XmlHelper.LoadElementBool(fileNode, "TrimAtEnd", TrimAtEnd);
			Use4NumberYears = XmlHelper.LoadElementBool(fileNode, "Use4NumberYears", Use4NumberYears);
            TrimAll = XmlHelper.LoadElementBool(fileNode, "TrimAll", TrimAll);
		}
        #endregion

    }
}
