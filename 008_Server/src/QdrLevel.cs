/*
 * Runs one QDR acquisition level. Start builds an archiver for each enabled, non-pre-welder ML and
 * opens the shear signal for virtual cuts. It also decides whether the main and entry-product
 * files go to their base or backup location, builds the info-field values, and creates the enable
 * tracker, the optional line-stop monitor and the background writer. ProcessSample passes each
 * timestamp to every line. Stop emits a final virtual cut on a normal stop, stops the writers and
 * clears all run state. Most fields are created in Start, so the other calls depend on it having
 * run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using qualelia;
using qualelia.Logging;
using qualelia.Server.Archiver;
using qualelia.Utility;

internal partial class QdrLevel
{
	protected partial class VirtualCutter
	{
		protected QdrLevel owner;

		protected IChannelIterator sourceCursor;

		protected IChannelIterator startCursor;

		protected IChannelIterator endCursor;

		protected FloatChangeTracker cutDescriptor;

		/// <summary>
		/// Zero means no cut position is known, and GenerateVirtualCut then does nothing.
		/// </summary>
		protected float virtualCutX;

		protected float virtualCutY;

		protected bool isGenerated;

		protected long pendingTime;

		protected long lastCutTime;

		public VirtualCutter(QdrLevel level, IChannelIterator source)
		{
			owner = level;
			sourceCursor = source;
		}

		/// <summary>
		/// Uses the stored X/Y as both the start and end of the cut. When entry-product files are
		/// active, the entry cut is added before the main cut.
		/// </summary>
		public void GenerateVirtualCut(long time, string reason)
		{
			if (virtualCutX != 0f)
			{
				AcquisitionLog.Info("{0} --> Generating virtual cut", reason);
				lastCutTime = time;
				QdrLevel level = owner;
				if (level.hasEntryFiles)
				{
					level.AddEntryCut(time, virtualCutX, virtualCutY, virtualCutX, virtualCutY, reason);
				}
				owner.AddCut(time, virtualCutX, virtualCutY, virtualCutX, virtualCutY, reason);
			}
		}
	}

	protected partial class LineStopMonitor
	{
		private QdrLevel owner;

		private float[] positions;

		private bool stopped;

		private bool restarted;

		private long stopTime;

		private long restartTime;
	}

	protected QdrLevelConfiguration levelConfiguration;

	protected bool isRunning;

	public List<float> CutPositions;

	protected EntryCoilArchiver[] lines;

	/// <summary>
	/// Static and shared by all levels. Each constructor overwrites it, so the most recently
	/// constructed level's unit applies everywhere.
	/// </summary>
	protected static string lengthUnit = "m";

	protected BackgroundWriter dataWriter;

	protected bool isCutting;

	protected List<TextValue> infoFiles;

	protected TextValue mainFile;

	protected string mainFileTag;

	protected bool mainOnShare;

	protected bool hasEntryFiles;

	protected List<TextValue> entryInfoFiles;

	protected TextValue entryFile;

	protected string entryFileTag;

	protected string entryFileName;

	protected bool entryOnShare;

	/// <summary>
	/// Null means no cut record is open. InitializeCut and the file-name builders depend on this.
	/// </summary>
	protected CutAction mainRecord;

	protected CutAction entryRecord;

	protected VirtualCutter virtualCutter;

	protected EnableSignalTracker enableTracker;

	protected LineStopMonitor lineStopMonitor;

	public bool IsRunning => isRunning;

	public QdrLevelConfiguration Configuration => levelConfiguration;

	public EntryCoilArchiver[] Lines => lines;

	public static string LengthUnit => lengthUnit;

	public bool IsCutting => isCutting;

	public QdrLevel(QdrLevelConfiguration configuration)
	{
		levelConfiguration = configuration;
		// When false, Start and ProcessSample return at once.
		isRunning = configuration.Active && !configuration.TempDisabled;
		// An empty array, so ProcessSample and Stop loop over nothing before Start.
		lines = new EntryCoilArchiver[0];
		virtualCutter = null;
		mainRecord = null;
		enableTracker = null;
		infoFiles = null;
		mainFile = null;
		mainFileTag = string.Empty;
		entryInfoFiles = null;
		entryFile = null;
		entryFileName = string.Empty;
		hasEntryFiles = false;
		CutPositions = new List<float>();
		isCutting = false;
		lengthUnit = configuration.UnitOfLength;
	}

	public void Start(ChannelList signals)
	{
		if (!isRunning)
		{
			return;
		}
		AcquisitionLog.Open();
		AcquisitionLog.Info("Starting QDR acquisition");
		// Sets a static default, which affects every HoldDelayBuffer and not only this level's.
		HoldDelayBuffer.DefaultLimit = levelConfiguration.MaxLengthDiff;
		EntryCoilArchiver previous = null;
		List<EntryCoilArchiver> list = new List<EntryCoilArchiver>(levelConfiguration.MLs.Count);
		for (int i = 0; i < levelConfiguration.MLs.Count; i++)
		{
			MLConfiguration mLConfiguration = levelConfiguration.MLs[i] as MLConfiguration;
			if (mLConfiguration.IsDisabled || mLConfiguration is MLPreWelderConfiguration)
			{
				continue;
			}
			EntryCoilArchiver line;
			// Offset MLs wrap the last real line. Only non-offset lines become the new previous
			// line.
			if (mLConfiguration is MLOffsetConfiguration)
			{
				line = new EntryCoilArchiverWrapper(previous, this, mLConfiguration);
			}
			else
			{
				// A real line with no earlier built line after index 0 becomes a chained line. For
				// example, [pre-welder, normal] gives a ChainedMeasurementLine at index 1, while
				// [normal, normal] gives two plain archivers.
				if (previous == null && i > 0)
				{
					line = new ChainedMeasurementLine(this, mLConfiguration);
				}
				else
				{
					line = new EntryCoilArchiver(this, mLConfiguration);
				}
				previous = line;
			}
			line.Prepare(signals);
			list.Add(line);
		}
		lines = list.ToArray();
		SignalId shear1Signal = levelConfiguration.Shear1Signal;
		IChannelIterator shearCursor = signals.GetChannel(shear1Signal);
		// An unknown shear signal throws, and lines is already assigned at that point, so Stop can
		// still stop those writers.
		if (shearCursor == null)
		{
			SignalId shear1Signal2 = levelConfiguration.Shear1Signal;
			throw new ServerException("UnknownSignal", shear1Signal2.ToString());
		}
		virtualCutter = new VirtualCutter(this, shearCursor);
		mainRecord = null;
		isCutting = false;
		CutPositions.Clear();

		string mainError = null;
		string entryError = null;
		ArchiverFileConfiguration fileConfig = levelConfiguration.FileConfig;
		mainFile = new TextValue(fileConfig.TechnoFileName, true);
		mainFileTag = string.Empty;
		// A UNC path begins with two backslashes. The flag ends up true when that share cannot be
		// accessed, which is the same state SwitchToBackup sets, while local paths leave it false.
		if (fileConfig.BaseDirectory.StartsWith("\\\\"))
		{
			mainOnShare = !ArchiverService.TryAccessDirectory(fileConfig.BaseDirectory, fileConfig.DriveUserName, fileConfig.DrivePassword, true, true, ref mainError);
		}
		else
		{
			mainOnShare = false;
		}
		infoFiles = new List<TextValue>();
		for (int j = 0; j < fileConfig.InfoFields.Count; j++)
		{
			string infoField = (string)fileConfig.InfoFields[j];
			infoFiles.Add(new TextValue(infoField, true));
		}
		hasEntryFiles = levelConfiguration.EntryProductFilesActive;
		entryFileName = string.Empty;
		if (hasEntryFiles)
		{
			ArchiverFileConfiguration entryProductFileConfig = levelConfiguration.EntryProductFileConfig;
			if (entryProductFileConfig.BaseDirectory.StartsWith("\\\\"))
			{
				entryOnShare = !ArchiverService.TryAccessDirectory(entryProductFileConfig.BaseDirectory, entryProductFileConfig.DriveUserName, entryProductFileConfig.DrivePassword, true, true, ref entryError);
			}
			else
			{
				entryOnShare = false;
			}
			// Without AddTechno, entryFile stays as it was, and BuildEntryFileName skips it when
			// it is null.
			if (entryProductFileConfig.AddTechno)
			{
				entryFile = new TextValue(entryProductFileConfig.TechnoFileName, true);
			}
			entryFileTag = string.Empty;
			entryInfoFiles = new List<TextValue>();
			for (int k = 0; k < entryProductFileConfig.InfoFields.Count; k++)
			{
				string entryInfoField = (string)entryProductFileConfig.InfoFields[k];
				entryInfoFiles.Add(new TextValue(entryInfoField, true));
			}
		}
		enableTracker = new EnableSignalTracker();
		enableTracker.BuildGroups(levelConfiguration, signals);
		if (levelConfiguration.IsLineStopEnabled)
		{
			lineStopMonitor = new LineStopMonitor(this);
		}
		else
		{
			lineStopMonitor = null;
		}
		dataWriter = new BackgroundWriter(this);
	}

	public void ProcessSample(long time)
	{
		if (!isRunning)
		{
			return;
		}
		for (int i = 0; i < lines.Length; i++)
		{
			lines[i].SetTimestamp(time);
		}
	}

	public void Stop([MarshalAs(UnmanagedType.U1)] bool isError)
	{
		EntryCoilArchiver[] array = lines;
		// With no lines there is nothing to stop. ResetState empties lines, so a second Stop does
		// nothing.
		if (array != null && array.Length != 0)
		{
			if (isError)
			{
				AcquisitionLog.Info("Stopping QDR acquisition with error");
			}
			else
			{
				AcquisitionLog.Info("Stopping QDR acquisition");
				// On a normal stop, the final cut at the current time is generated while the
				// writers still run. The thread then waits 100 ms before the writers are stopped.
				virtualCutter.GenerateVirtualCut(TimeBounds.Current, "Creating a product file because the QDR acquisition is stopped");
				Thread.Sleep(100);
			}
			for (int i = 0; i < lines.Length; i++)
			{
				lines[i].StopWriters(isError, null);
			}
			ResetState();
			AcquisitionLog.Info("QDR acquisition stopped\r\n\r\n\r\n");
		}
	}

	public void InitializeCut(long time, float length)
	{
		// With this option every call starts a new initial cut. Otherwise only the first call,
		// when no record is open, does.
		if (levelConfiguration.CutOnlyWhenSynchronized)
		{
			mainRecord = null;
		}
		if (mainRecord == null)
		{
			AcquisitionLog.Info("Initializing cut");
			// Initial cut from 0 to the given length at Y 0, with an empty reason.
			AddCut(time, 0f, 0f, length, 0f, "");
		}
	}

	public void AppendStatus(StringBuilder status)
	{
		if (isRunning)
		{
			status.Append(",QDR,Running");
		}
		else
		{
			status.Append(",QDR,Idle");
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool IsOnShare([MarshalAs(UnmanagedType.U1)] bool isEntryProductFile)
	{
		if (isEntryProductFile)
		{
			return entryOnShare;
		}
		return mainOnShare;
	}

	/// <summary>
	/// Entry files store the full body in entryFileName, while the main file stores it as the tag.
	/// </summary>
	public void SetFileName(string fileBody, [MarshalAs(UnmanagedType.U1)] bool isEntryProductFile)
	{
		if (isEntryProductFile)
		{
			entryFileName = fileBody;
		}
		else
		{
			mainFileTag = fileBody;
		}
	}

	/// <summary>
	/// tempSwitch true acts on the entry-product location and false on the main one. Both paths log
	/// the same warning to the qualelia logger and to the acquisition log.
	/// </summary>
	public void SwitchToBackup([MarshalAs(UnmanagedType.U1)] bool tempSwitch)
	{
		if (tempSwitch)
		{
			entryOnShare = true;
			string valueError = ResourceText.GetFormatted2("ArchiverLevelSwitchToBackup", levelConfiguration.Name + " " + ResourceText.GetString("QdrEntryProductFiles"), levelConfiguration.EntryProductFileConfig.BackupDirectory);
			qualeliaLogger.Log(Level.Warning, valueError);
			AcquisitionLog.Info(valueError);
		}
		else
		{
			mainOnShare = true;
			string valueError = ResourceText.GetFormatted2("ArchiverLevelSwitchToBackup", levelConfiguration.Name, levelConfiguration.FileConfig.BackupDirectory);
			qualeliaLogger.Log(Level.Warning, valueError);
			AcquisitionLog.Info(valueError);
		}
	}

	public void SwitchToMain([MarshalAs(UnmanagedType.U1)] bool tempSwitch)
	{
		if (tempSwitch)
		{
			entryOnShare = false;
			string valueError = ResourceText.GetFormatted2("ArchiverLevelSwitchToMain", levelConfiguration.Name + " " + ResourceText.GetString("QdrEntryProductFiles"), levelConfiguration.EntryProductFileConfig.BaseDirectory);
			qualeliaLogger.Log(Level.Warning, valueError);
			AcquisitionLog.Info(valueError);
		}
		else
		{
			mainOnShare = false;
			string valueError = ResourceText.GetFormatted2("ArchiverLevelSwitchToMain", levelConfiguration.Name, levelConfiguration.FileConfig.BaseDirectory);
			qualeliaLogger.Log(Level.Warning, valueError);
			AcquisitionLog.Info(valueError);
		}
	}

	/// <summary>
	/// Builds the main coil name from the techno value, optionally followed by "_" and the cut time
	/// in yyyy-MM-dd_HH.mm.ss, then applies blank trimming. mainRecord must already be set.
	/// </summary>
	protected void BuildMainFileName()
	{
		mainFile.Refresh();
		string fileName = mainFile.GetTrimmedDisplayValue();
		if (levelConfiguration.FileConfig.AddDate)
		{
			string cutTime = mainRecord.CutTime.ToString("yyyy-MM-dd_HH.mm.ss");
			if (fileName.Length > 0)
			{
				fileName = fileName + "_" + cutTime;
			}
			else
			{
				// With no techno value, the date alone becomes the name.
				fileName = cutTime;
			}
		}
		if (levelConfiguration.FileConfig.TrimAll)
		{
			fileName = StringHelper.RemoveAllBlanks(fileName);
		}
		else if (levelConfiguration.FileConfig.TrimAtEnd)
		{
			fileName = fileName.TrimEnd();
		}
		mainRecord.CoilName = fileName;
	}

	protected void BuildEntryFileName()
	{
		// MaxFileNumber 1000 gives log10(999) of about 2.9996, so 2 + 1 = 3 digits and the format
		// "d3". MaxFileNumber 100 gives "d2".
		int digits = (int)Math.Log10(levelConfiguration.EntryProductFileConfig.MaxFileNumber - 1) + 1;
		string format = $"d{digits}";
		QdrLevelConfiguration configuration = levelConfiguration;
		string fileName = ArchiverLevel.BuildFileName(mainRecord.CutTime, configuration.EntryProductFileConfig, entryOnShare, format, ref entryFileTag);
		// Only the bare name is kept, without directory or extension.
		fileName = Path.GetFileNameWithoutExtension(fileName);
		string coilName = "";
		// AddBase alone gives the base name, AddBase with AddIndex gives the whole file name, and
		// AddIndex alone strips the base prefix. For example, base "EP" and file "EP007" give
		// "007".
		if (levelConfiguration.EntryProductFileConfig.AddBase || levelConfiguration.EntryProductFileConfig.AddIndex)
		{
			if (levelConfiguration.EntryProductFileConfig.AddBase)
			{
				coilName = levelConfiguration.EntryProductFileConfig.BaseFileName;
			}
			if (levelConfiguration.EntryProductFileConfig.AddIndex)
			{
				if (levelConfiguration.EntryProductFileConfig.AddBase)
				{
					coilName = fileName;
				}
				else
				{
					coilName = fileName.Remove(0, levelConfiguration.EntryProductFileConfig.BaseFileName.Length);
				}
			}
		}
		if (entryFile != null)
		{
			entryFile.Refresh();
			string entryValue = entryFile.GetTrimmedDisplayValue();
			if (entryValue.Length != 0)
			{
				if (coilName.Length > 0)
				{
					coilName = coilName + "_" + entryValue;
				}
				else
				{
					coilName = entryValue;
				}
			}
		}
		if (levelConfiguration.EntryProductFileConfig.AddDate)
		{
			// The entry name uses the entry record's start time, whereas the main name uses the
			// cut time.
			string startTime = entryRecord.StartTime.ToString("yyyy-MM-dd_HH.mm.ss");
			if (coilName.Length > 0)
			{
				coilName = coilName + "_" + startTime;
			}
			else
			{
				coilName = startTime;
			}
		}
		if (levelConfiguration.EntryProductFileConfig.TrimAll)
		{
			coilName = StringHelper.RemoveAllBlanks(coilName);
		}
		else if (levelConfiguration.EntryProductFileConfig.TrimAtEnd)
		{
			coilName = coilName.TrimEnd();
		}
		// If every part is empty, the name falls back to the generated file name.
		if (coilName.Length == 0)
		{
			coilName = fileName;
		}
		entryRecord.CoilName = coilName;
	}

	protected void OnLineStop()
	{
		AcquisitionLog.Info("Line stop detected!");
		qualeliaLogger.Log(Level.Info, ResourceText.GetString("QdrLineStopDetected"));
		EntryCoilArchiver[] array = lines;
		for (int i = 0; i < array.Length; i++)
		{
			// A line stop pauses every line's writers, and OnLineRestart resumes them.
			array[i].PauseWriters();
		}
	}

	protected void OnLineRestart(string location)
	{
		AcquisitionLog.Info("Line restarted at measuring location " + location);
		qualeliaLogger.Log(Level.Info, ResourceText.GetString("QdrLineStartDetected"));
		EntryCoilArchiver[] array = lines;
		for (int i = 0; i < array.Length; i++)
		{
			array[i].ResumeWriters();
		}
	}

	/// <summary>
	/// Disposes the writer and drops the per-run objects. Emptying lines makes ProcessSample and
	/// Stop no-ops until the next Start.
	/// </summary>
	protected void ResetState()
	{
		BackgroundWriter writer = dataWriter;
		if (writer != null)
		{
			writer.Dispose();
			dataWriter = null;
		}
		virtualCutter = null;
		enableTracker = null;
		mainRecord = null;
		mainFileTag = string.Empty;
		isCutting = false;
		CutPositions.Clear();
		lines = new EntryCoilArchiver[0];
	}
}
