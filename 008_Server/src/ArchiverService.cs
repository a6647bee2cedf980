/*
 * Keeps the archiver levels and the QdrLevel and checks and updates their configuration.
 * ApplyConfiguration builds the configuration from an IO config. ValidateLevel is static: it
 * checks one level's file settings, fixes some of them in place, and reports problems to a message
 * sink; callers pass the shared activeLevels, compensatedPaths and ignorePath values to every
 * call. AssignSignals and MergeInfoFields add new signals and new technostring sections to the
 * active, unlocked levels. Advance passes a timestamp to the levels, and the status readers look
 * at Levels and the QdrLevel while holding syncRoot.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using qualelia;
using qualelia.Logging;
using qualelia.Utility;
using qualelia.IoConfiguration;
using qualelia.Server.Archiver;

internal partial class ArchiverService
{
	public ArchiverConfiguration Configuration;
	public ArchiverLevel[] Levels;
	/// <summary>
	/// GetStatus, WriteNativeStatus, AppendStatus and GetLevelValue hold this lock while they read
	/// Levels; Advance and Reset do not take it.
	/// </summary>
	protected object syncRoot;
	protected object stateLock;
	protected long generation;
	/// <summary>
	/// While this is false, GetStatus reports only Running and leaves the level status empty.
	/// </summary>
	protected bool running;
	protected QdrLevel qdrArchiver;
	protected FileScanner link;

	public ArchiverService()
	{
		syncRoot = new object();
		stateLock = new object();
		running = false;
		link = null;
		Levels = new ArchiverLevel[0];
		qdrArchiver = null;
	}

	public QdrLevel QdrArchiver { get { return qdrArchiver; } }

	public FileScanner Link { get { return link; } }

	public void ApplyConfiguration(CIoConfig ioConfig)
	{
		// The configuration is built into a local first, so Configuration.Levels and buffer.Levels
		// are the same array inside the loop.
		ArchiverConfiguration buffer = new ArchiverConfiguration(ioConfig);
		Configuration = buffer;

		for (int i = 0; i < buffer.Levels.Length; ++i)
		{
			// Every level name gets the localized prefix once per call, because each call builds a
			// new configuration object.
			Configuration.Levels[i].Name = ResourceText.GetString("ArchiverLevel") + Configuration.Levels[i].Name;
		}
	}

	public bool ArchiverReady { get { return running; } }

	public void Advance(long time)
	{
		for (int i = 0; i < Levels.Length; ++i)
			Levels[i].SetTimestamp(time);

		// Copying the field into a local means the null check and the call use the same reference,
		// even if Reset clears the field between them.
		QdrLevel qdrMan = qdrArchiver;
		if (qdrMan != null)
			qdrMan.ProcessSample(time);
	}

	/// <summary>
	/// Returns false if any error was reported; ok reflects only the backup directory checks, and
	/// warnings alone leave both values true.
	/// </summary>
	public static bool ValidateLevel(ArchiverFileConfiguration config, IoConfig ioConfig, IMessageSink messages, 
		string levelName, List<Pair<string,string> > activeLevels, ref bool ok, List<string> compensatedPaths, ref bool ignorePath)
	{
		bool success = true;

		if (ioConfig.GetTimeSyncSource() == TimeSource.None && !config.UseSystemTime)
			messages.Report(qualeliaMessageType.Warning, ResourceText.GetString("WarningUseSystemTime"));

		// Date and DateTime naming are both rewritten in place to DateDateTime.
		if (config.FileNaming == FileNamingEnum.Date ||
		    config.FileNaming == FileNamingEnum.DateTime)
			config.FileNaming = FileNamingEnum.DateDateTime;

		//check base file
		int invalidCharIndex = LegalFileName.IndexOfInvalidChar(config.BaseFileName);
		if (invalidCharIndex != -1)
		{
			success = false;
			char invalidChar = config.BaseFileName[invalidCharIndex];
			string message = ResourceText.GetFormatted2("ArchiveInvalidFileName", config.BaseFileName, invalidChar.ToString());
			messages.Report(qualeliaMessageType.Error, message);
		}

		//check technostring
		CGlobalTechnostringConfig siter = ioConfig.TechnoConfig;
		if ( config.AddTechno && !siter.ContainsTechnostring(config.TechnoFileName)) 
		{
			success = false;
			string message = ResourceText.GetFormatted1("UnknownTechnostring", config.TechnoFileName);
			messages.Report(qualeliaMessageType.Error, message);
		}

		// The backup directory is trimmed. If it is empty or "\", it falls back to the
		// BaseDirectory value as it stands. It then gets a trailing separator, so "D:\Bak" becomes
		// "D:\Bak\".
		config.BackupDirectory = config.BackupDirectory.Trim();
		string backupPath = config.BackupDirectory;
		if (backupPath == string.Empty || backupPath == "\\")
		{
			backupPath = config.BaseDirectory;
			config.BackupDirectory = backupPath;
		}
		if (!backupPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
		{
			backupPath = backupPath + Path.DirectorySeparatorChar;
			config.BackupDirectory = backupPath;
		}

		config.BaseDirectory = config.BaseDirectory.Trim();
		string basePath = config.BaseDirectory;
		if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
		{
			basePath = basePath + Path.DirectorySeparatorChar;
			config.BaseDirectory = basePath;
		}

		ok = true;
		// The backup path has to pass three checks in order: rooted, local, then reachable. It is
		// created if missing and write-tested without credentials. The nesting test runs only
		// after all three pass.
		if (!Path.IsPathRooted(backupPath))
		{
			success = false;
			ok = false;						
			string message = ResourceText.GetFormatted1("ArchiveDirectoryNotAbsolutePath", backupPath);
			messages.Report(qualeliaMessageType.Error, message);
		}
		else if (!AppPaths.IsLocalRootedPath(backupPath))
		{
			success = false;
			ok = false;
			string message = ResourceText.GetFormatted1("BackupDirectoryNotLocal", config.BackupDirectory);
			messages.Report(qualeliaMessageType.Error, message);
		}
		else
		{
			string exceptionString = string.Empty;
			if (!TryAccessDirectory(backupPath, string.Empty, string.Empty, true, true, ref exceptionString))
			{
				success = false;
				ok = false;
				string message = ResourceText.GetFormatted2("ArchiveDirectoryCreateError", config.BackupDirectory, exceptionString);
				messages.Report(qualeliaMessageType.Error, message);
			}
			else
			{
				// The comparison ignores case. Because both paths end in a separator, "D:\ARCH\"
				// is not counted as a prefix of "D:\ARCHIVE\".
				string backupuc = config.BackupDirectory.ToUpper();
				string baseuc = config.BaseDirectory.ToUpper();
				if (String.Compare(backupuc, baseuc) != 0 )
				{
					if (baseuc.StartsWith(backupuc))
					{
						success = false;
						ok = false;
						string message = ResourceText.GetFormatted2("BaseDirIsSubdirOfBackup", config.BaseDirectory, config.BackupDirectory);
						messages.Report(qualeliaMessageType.Error, message);
					}
					else if (backupuc.StartsWith(baseuc))
					{
						success = false;
						ok = false;
						string message = ResourceText.GetFormatted2("BackupIsSubdirOfBaseDir", config.BackupDirectory, config.BaseDirectory);
						messages.Report(qualeliaMessageType.Error, message);
					}
				}
			}
		}
					
		if (!Path.IsPathRooted(config.BaseDirectory))
		{
			success = false;
			string message = ResourceText.GetFormatted1("ArchiveDirectoryNotAbsolutePath", config.BaseDirectory);
			messages.Report(qualeliaMessageType.Error, message);
		}
		else
		{	
			//check directories:
			string directory = config.BaseDirectory;
			string exceptionString = string.Empty;
			if (!TryAccessDirectory(directory, config.DriveUserName, config.DrivePassword, true, true, ref exceptionString))
			{
				// A UNC base path that cannot be reached gives only warnings and leaves success
				// unchanged; any other unreachable path is an error.
				if (config.BaseDirectory.StartsWith("\\\\"))
				{
					// must be a connection error => give a warning and switch automatically to the backup directory during runtime
					string message = ResourceText.GetFormatted2("ArchiveDirectoryCreateError", config.BaseDirectory, exceptionString);
					messages.Report(qualeliaMessageType.Warning, message);

					// give a warning so the user knows the archive switches automatically during runtime to the backup path
					messages.Report(qualeliaMessageType.Warning, ResourceText.GetFormatted2("ArchiverLevelSwitchToBackup", levelName, config.BackupDirectory));
				}
				else
				{
					success = false;
					string message = ResourceText.GetFormatted2("ArchiveDirectoryCreateError", config.BaseDirectory, exceptionString);
					messages.Report(qualeliaMessageType.Error, message);
				}
			}
			if (success)
			{
				//check that directories are not equal or subdirs of each other:
				basePath = config.BaseDirectory.ToUpper();
				backupPath = config.BackupDirectory.ToUpper();

				// The first other level whose stored path is a prefix of this level's base or
				// backup path causes an error, and the search stops there; the current level is
				// skipped by name.
				foreach (Pair<string, string> level in activeLevels)
				{
					if (level.First == levelName)
						continue;

					if (basePath.StartsWith(level.Second) ||
						backupPath.StartsWith(level.Second))
					{
						success = false;
						string message = ResourceText.GetFormatted1("ArchiverLevelSubDir", level.First);
						messages.Report(qualeliaMessageType.Error, message);
						break;
					}
				}
			}
		}
		
		//Technostrings
		for (int i = config.InfoFields.Count - 1; i >= 0; --i)
		{
			string s = (string)config.InfoFields[i];
			if (!siter.ContainsTechnostring(s))
			{
				config.InfoFields.RemoveAt(i);

				string message = ResourceText.GetFormatted1("UnknownTechnostring", s);
				messages.Report(qualeliaMessageType.Warning, message);
			}
		}

		//add unique path for this machine
		if (config.AutoCleanup)
		{
			if (config.CleanupMode == CleanupModeEnum.TimeBased)
			{
				string rootPath = GetDriveRoot(config.BaseDirectory);
				// ignorePath is set by an earlier time-based level, so a second time-based level
				// on the same drive root reports an error. Example: "D:\A\" and "D:\B\" both give
				// "D:\". The root is added to the list in every case.
				if (ignorePath)
				{
					for (int pathIndex = 0; pathIndex < compensatedPaths.Count; ++pathIndex)
					{
						string checkPath = compensatedPaths[pathIndex];
						if (String.Compare(rootPath, checkPath, true) == 0)
						{
							success = false;
							string message = ResourceText.GetFormatted1("ArchiverLevelDriveLimit", checkPath);
							messages.Report(qualeliaMessageType.Error, message);
							break;
						}
					}
				}
				compensatedPaths.Add(rootPath);
				ignorePath = true;
			}
			else if (config.CleanupMode == CleanupModeEnum.SizeBased)
			{
				// Only checked when KeepMinFiles is set; for example, MinFiles 10 with MaxFiles 5
				// is an error.
				if (config.KeepMinFiles && config.MinFiles > config.MaxFiles)
				{
					success = false;
					int max = config.MaxFiles;
					int min = config.MinFiles;
					messages.Report(qualeliaMessageType.Error, ResourceText.GetFormatted2("ArchiverLevelMinFilesTooLarge", min.ToString(), max.ToString()));
				}
			}
		}

		return success;
	}

	public void Reset()
	{
		Levels = new ArchiverLevel[0];
		qdrArchiver = null;
	}

	/// <summary>
	/// Returns true once the directory exists, or has been created when create is set, and the
	/// optional write test passes; otherwise errorMessage holds the reason.
	/// </summary>
	public static bool TryAccessDirectory(string path, string user, string password, bool create, bool checkForWriting, ref string errorMessage)
	{
		string connectionName = null;

		DirectoryInfo info = null;
		errorMessage = string.Empty;
		// For UNC paths, the code first connects to the root share (for example "\\srv\share")
		// with the given credentials. A nonzero return code is turned into a Win32Exception to get
		// its message.
		if (path.StartsWith("\\\\"))
		{
			try
			{
				connectionName = Path.GetPathRoot(path);
				int returnCode = Shares.ConnectToComputer(connectionName, user, password);

				if (returnCode != 0)
				{
					Exception ex = new System.ComponentModel.Win32Exception(returnCode);
					errorMessage = ex.Message;
					return false;
				}	
			}
			catch (Exception ex)
			{
				errorMessage = ex.Message;
				return false;
			}
		}

		try
		{
			info = new DirectoryInfo(path);
			
			if (!info.Exists)
			{
				if (create)
					info.Create();
				else
				{
					errorMessage = ResourceText.GetString("ErrDirectoryDoesNotExist");
					return false;
				}
			}

			if (checkForWriting)
			{
				// The probe uses a new GUID in "N" format as the file name, so it cannot match an
				// existing file. The probe file is deleted afterwards, and a failed delete is
				// ignored.
				Guid g = Guid.NewGuid();//just a give name
				string fileName = Path.Combine(path, g.ToString("N"));
				System.IO.FileStream f = System.IO.File.Open(fileName, FileMode.Create, FileAccess.Write);
				f.Close();
				try
				{
					System.IO.File.Delete(fileName);
				}
				catch{}//we don't care if we cannot delete the file
			}
			return true;
		}
		catch (Exception ex)
		{
			errorMessage = ex.Message;
			return false;
		}
		finally
		{
			// Runs after every outcome of the second try and disconnects the share connected
			// above.
			if (path.StartsWith("\\\\"))
			{
				Shares.DisconnectFromComputer(Path.GetPathRoot(path), false);
			}
		}
	}

	/// <summary>
	/// Returns true when info fields or signals were added, and the merge result alone when no
	/// signal was added.
	/// </summary>
	public bool AssignSignals(CIoConfig oldIoConfig, CIoConfig ioConfig)
	{	
		// if new techno-strings are there we add those to the active archive levels
		bool bModifiedConfig = MergeInfoFields(oldIoConfig, ioConfig);

		// if signals are included, they are added to the archiver level, that includes their module to archive
		// first get a list of active levels
		ArrayList activeLevels = new ArrayList();
		for (int j = 0; j < Configuration.Levels.Length; j++)
		{
			ArchiverLevelConfiguration levelCfg = Configuration.Levels[j];
			// profile may no longer exist
			// if so, use first profile
			if (levelCfg.DefaultProfileIndex >= Configuration.Profiles.Count)
				levelCfg.DefaultProfileIndex = Math.Min(0, Configuration.Profiles.Count - 1);

			if (levelCfg.Active && !levelCfg.Locked && levelCfg.DefaultProfileIndex >= 0 && levelCfg.DefaultProfileIndex < Configuration.Profiles.Count)
				activeLevels.Add(levelCfg);
		}

		// return if there are no active levels
		if (activeLevels.Count == 0)
			return bModifiedConfig;

		// now create a list with the new signals in
		ArrayList newSignals = new ArrayList();
		for (int i = 0; i < ioConfig.Modules.Length; i++)
		{
			CModule sigModule = ioConfig.Modules[i];
			CModule archModule = null;

			// find corresponding module in the old configuration
			int moduleNr = sigModule.ModuleNr;
			// The search starts at position i and wraps with the modulo, so a module at the same
			// position is found on the first try.
			for (int j = 0; j < oldIoConfig.Modules.Length; ++j)
			{
				CModule module = oldIoConfig.Modules[(j + i) % oldIoConfig.Modules.Length];
				if (module.ModuleNr == moduleNr)
				{
					archModule = module;
					break;
				}
			}

			// if module doesn't exist, all signals are new, otherwise compare
			if (archModule == null)
			{
				// When the module has no match in the old configuration, all of its analog and
				// digital signals are added, valid or not.
				newSignals.AddRange(sigModule.Analog);
				newSignals.AddRange(sigModule.Digital);
			}
			else
			{
				// check analog signals:
				for (int a = 0; a <  sigModule.Analog.Length; ++a)
				{
					CSignal sigSignal = sigModule.Analog[a];
					if (!sigSignal.Valid)
						continue;

					// Signals are matched by CompactNr. A valid signal counts as new if it is
					// missing from the old module or its old copy is invalid.
					ulong sign32Bit = sigSignal.Id.CompactNr;

					int foundIndex = -1;
					for (int a2 = 0; a2 <  archModule.Analog.Length; ++a2)
					{
						int idx = (a2 + a) % archModule.Analog.Length;
						CSignal archSignal = archModule.Analog[idx];
						if (archSignal.Id.CompactNr == sign32Bit)
						{
							foundIndex = idx;
							break;
						}
					}

					// if signal doesn't exist add it to new signals
					if (foundIndex < 0  ||  archModule.Analog[foundIndex].Valid == false)
					{
						newSignals.Add(sigSignal);
					}
				}

				// check digital signals:
				for (int d = 0; d < sigModule.Digital.Length; ++d)
				{
					CSignal sigSignal = sigModule.Digital[d];
					if (!sigSignal.Valid)
						continue;

					ulong sign32Bit = sigSignal.Id.CompactNr;

					int foundIndex = -1;
					for (int d2 = 0; d2 <  archModule.Digital.Length; ++d2)
					{
						int idx = (d2 + d) % archModule.Digital.Length;
						CSignal archSignal = archModule.Digital[idx];
						if (archSignal.Id.CompactNr == sign32Bit)
						{
							foundIndex = idx;
							break;
						}							
					}
					
					// if signal doesn't exist add it to new signals
					if (foundIndex < 0 || archModule.Digital[foundIndex].Valid == false)
					{
						newSignals.Add(sigSignal);
					}
				}
			}
		}		

		//combine the new signals to the active levels
		if (newSignals.Count == 0)
			return bModifiedConfig;
		
		for (int i = 0; i < activeLevels.Count; i++)
		{
			ArchiverLevelConfiguration levelCfg = (ArchiverLevelConfiguration)activeLevels[i];
			Profile profile = (Profile)Configuration.Profiles[levelCfg.DefaultProfileIndex];

			for (int a = 0; a < newSignals.Count; ++a )
			{
				CSignal signal = (CSignal)newSignals[a];
				ArchiverSignal newArchSignal = new ArchiverSignal(signal.Id, profile);
				// Signals must stay sorted for BinarySearch to work. Inserting at the complement
				// (~found) of a miss keeps them sorted, and signals already present are skipped.
				int found = levelCfg.Signals.BinarySearch(newArchSignal);

				// if signal doesn't exist yet add it
				if (found < 0)
				{
					levelCfg.Signals.Insert (~found, newArchSignal);
				}
			}
		}
		// Reached whenever there were new signals, even if every level already held all of them.
		return true;
	}

	public ArchStatus GetStatus(bool realTime)
	{
		using (new LockScope(syncRoot)) //synchronize
		{
			ArchStatus status = new ArchStatus();
			// Any exception is logged at debug level, and the status filled in so far is returned.
			try
			{
				status.Running = running;
				if (running)
				{
					QdrLevel qdrMan = qdrArchiver;
					if (qdrMan != null)
						status.QdrLevel = qdrMan.GetStatus(realTime);

					status.Levels = new qualelia.Server.Archiver.ArchiverLevelStatus[Levels.Length];
					for (int i = 0; i < Levels.Length; ++i)
					{
						status.Levels[i] = Levels[i].GetStatus(realTime);
					}
				}
			}
			catch(Exception ex)
			{
				qualeliaLogger.Log(qualelia.Logging.Level.Debug, "Error getting archiver status: " + ex.ToString());
			}

			return status;
		}
	}

	public unsafe void WriteNativeStatus(void* archivedValues)
	{
		using (new LockScope(syncRoot)) //synchronize
		{
			// Each level writes its status into a 12-byte slot starting at offset 44; level 2, for
			// example, writes at 44 + 24 = 68. A null level leaves its slot untouched but still
			// moves the pointer on.
			byte* p = (byte*)archivedValues + 44;
			for (int i = 0; i < Levels.Length; ++i)
			{
				if (Levels[i] != null)
					Levels[i].WriteNativeStatus(p);
				p += 12;
			}

			QdrLevel qdrMan = qdrArchiver;
			if (qdrMan != null)
				qdrMan.WriteNativeStatus((byte*)archivedValues + 32);
		}
	}

	public void AppendStatus(System.Text.StringBuilder sb)
	{
		using (new LockScope(syncRoot)) //synchronize
		{
			for (int i = 0; i < Levels.Length; i++)
			{
				if (Levels[i] != null)
					Levels[i].AppendStatus(sb);
			}

			QdrLevel qdrMan = qdrArchiver;
			if (qdrMan != null)
				qdrMan.AppendStatus(sb);
		}
	}

	public double GetLevelValue(int level, FrameKind stamp)
	{
		using (new LockScope(syncRoot)) //synchronize
		{
			// A non-negative index selects a level, and an index past the end gives 0.0. A
			// negative index selects the QdrLevel, and 0.0 is returned when there is none.
			if (level >= 0)
			{
				ArchiverLevel[] elements = Levels;
				if (level < elements.Length)
					return elements[level].GetStatusValue(stamp);
				else
					return 0.0;
			}

			QdrLevel qdrMan = qdrArchiver;
			if (qdrMan != null)
			{
				return qdrMan.GetStatusValue(stamp);
			}
		}
		return 0.0;
	}


	/// <summary>
	/// Gets a part of a path that is the same for the same machine and drive but different services.
	/// </summary>
	/// <param name="origPath">Full Path</param>
	/// <returns>Path only containing the remote machine and share or the local drive root; if the path cannot be split, it is returned unchanged.</returns>
	protected static string GetDriveRoot(string origPath)
	{
		// For example, "\\srv\share\dir\" gives "\\srv\share" and "D:\Arch\" gives "D:\", since
		// two characters are kept after the index of the colon.
		if (origPath.StartsWith("\\\\"))
		{
			int firstIndex = origPath.IndexOf("\\", 2);
			if (firstIndex >= 0)
			{
				int index = origPath.IndexOf("\\", firstIndex + 1);
				if (index >= 0)
					return origPath.Substring(0, index);
			}
			return origPath;
		}

		int index2 = origPath.IndexOf(":", 0);
		if (index2 >= 0)
		{
			return origPath.Substring(0, index2 + 2);
		}

		return origPath;
	}

	/// <summary>
	/// Collects "technostring.section" names that are new or that come from new technostrings, adds
	/// the missing ones to each active, unlocked level's info fields, and sorts those lists.
	/// </summary>
	protected bool MergeInfoFields(CIoConfig oldIoConfig, CIoConfig ioConfig)
	{
		ArrayList newXSections = new ArrayList();
		for(int i = 0; i < ioConfig.TechnoConfig.Technostrings.Count; ++i)
		{
			CTechnostringConfig cfg = ioConfig.TechnoConfig.Technostrings[i] as CTechnostringConfig;
			if (cfg == null)
				continue;

			CTechnostringConfig oldCfg = oldIoConfig.TechnoConfig.GetTechnostring(cfg.Name);
			if (oldCfg == null)
			{
				for(int j = 0; j < cfg.Sections.Count; ++j)
				{
					CTechnostringConfig.CTechnostringSection elem = (CTechnostringConfig.CTechnostringSection)cfg.Sections[j];
					newXSections.Add(cfg.Name + "." + elem.Name);
				}

			}
			else
			{
				for(int j = 0; j < cfg.Sections.Count; ++j)
				{
					CTechnostringConfig.CTechnostringSection elem = (CTechnostringConfig.CTechnostringSection)cfg.Sections[j];
					if (!oldCfg.ContainsSection(elem.Name))
					{
						newXSections.Add(cfg.Name + "." + elem.Name);
					}
				}
			}				
		}
	
		if (newXSections.Count == 0)
			return false;
	
		bool atLeastOneFieldsChanged = false;
		// now adding this fields also to existant Archivelevels:
		for(int i=0; i < Configuration.Levels.Length; ++i)
		{
			if (Configuration.Levels[i].Locked)
				continue;
			if (!Configuration.Levels[i].Active)
				continue;

			ArrayList xsections = Configuration.Levels[i].FileConfig.InfoFields;
		
			foreach (string item in newXSections)
			{
				if (xsections.Contains(item))
					continue;
				xsections.Add(item);
				atLeastOneFieldsChanged = true;
			}
		
			// sort if new items where added
			if (atLeastOneFieldsChanged)
			{
				xsections.Sort();
			}
		}

		return atLeastOneFieldsChanged;
	}	

	protected void CheckTriggerSignals(TriggerPoolConfiguration tpc, IoConfig ioConfig, IMessageSink messages)
	{
		foreach (qualelia.SignalId sid in tpc.Signals)
		{
			AnalogChannel2 sig = ioConfig.FindSignal(sid) as AnalogChannel2;
			// A warning is reported for each signal that is missing, inactive, not an
			// AnalogChannel2, or not on a trigger module.
			if (sig == null || !sig.Active || sig.ModuleLink.module.GetModuleType() != DeviceType.TriggerMod)
			{
				messages.Report(qualeliaMessageType.Warning, ResourceText.GetFormatted1("TriggerPoolUnavailableSignal", sid));
			}
		}
	}	
}
