/*
 * Drives one archive level. Each RunCycle clears the sample buffers, applies reconnect requests
 * queued by RequestReconnect, hands the first writer's start position to the event sinks, and
 * pauses or resumes all writers from a boolean channel before letting the writers process. In
 * overlapped mode several writers run at once, and the ones that report free are rotated to the
 * end of the array and reopened. An IOException moves the level to the backup directory once and
 * retries; any other failure, or a failure on backup, aborts the files and stops the level. The
 * static BuildDirectory and BuildFileName derive time-organised directories and wrapping file
 * indexes, storing the next index back into the shared file configuration.
 */
using System;
using System.IO;

using qualelia.Utility;
using qualelia.Server.Archiver;
using qualelia.Logging;

internal partial class ArchiverLevel
{
    public IEventSink PrimaryTarget;
    public IEventSink SecondaryTarget;
    public SampleBuffer PrimaryStream;
    public SampleBuffer SecondaryStream;
    /// <summary>
    /// Slot 0 is the writer whose FirstX is passed to the sinks and checked for pausing; only
    /// overlapped levels have more than one slot.
    /// </summary>
    protected ArchiveBase[] writers;
    protected ArchiverLevelConfiguration levelConfig;

    protected bool isOverlapped;
    protected bool isRunning;
    protected string dirNumberFormat; // string to get the fileNumbers in the right length

    protected bool isOnBackup;
    protected bool pendingRestart;
    protected bool pendingNewFile;
    protected string currentDirectory;

    protected FileRegistry postProcessor;
    protected WeekCalculator weekCalculator;
    /// <summary>
    /// Holds the directory of the last name built, not a file name: GetFileName passes it by
    /// reference as BuildFileName's lastDirName, and an empty value means no name has been built
    /// yet.
    /// </summary>
    protected string lastFileName;

    /// <summary>
    /// Records the state RunCycle last applied, so the pause and resume messages are logged only
    /// when the state changes.
    /// </summary>
    protected bool isPaused;

    /// <summary>
    /// Boolean channel read by CheckPosition; while it is null the level is never paused.
    /// </summary>
    protected IChannelIterator cursor;

    public ArchiverLevel(ArchiverLevelConfiguration alc)
    {
        levelConfig = alc;

        // Overlapping applies only to triggered starts; an unconditional start always uses a
        // single writer.
        isOverlapped = !alc.UnconditionalStart && alc.StartTriggerHandlingMode == TriggerHandlingMode.Overlapped;

        if (isOverlapped)
            writers = new ArchiveBase[alc.MaxOverlappedFiles];
        else
            writers = new ArchiveBase[1];

        // Digits needed for the largest index, MaxFileNumber-1: with MaxFileNumber 1000,
        // log10(999) is about 2.9996, which truncates to 2, plus 1 gives 3 and the format "d3", so
        // index 7 prints as 007.
        int nrExtDigits = (int) Math.Log10(Convert.ToDouble(alc.FileConfig.MaxFileNumber-1))+1;
        dirNumberFormat = String.Format("d{0}", nrExtDigits.ToString());

        // A level runs only when it is active, not temporarily disabled, and has at least one
        // signal or text channel; most other methods do nothing while this is false.
        isRunning = (
                alc.Active
                && (alc.Signals.Count > 0 || alc.TextChannels.Count > 0)
                && !alc.TempDisabled);

        isOnBackup = false;
        pendingRestart = false;
        pendingNewFile = false;
        postProcessor = new FileRegistry(alc.FileConfig.PostProcCmd);

        TimeSpan startOfDay = alc.FileConfig.StartOfDay;	// start of day for week calculation
        weekCalculator = new WeekCalculator(alc.FileConfig.WeekRule, alc.FileConfig.FirstDayOfWeek, startOfDay);
        lastFileName = "";
    }

    public virtual void RunCycle()
    {
        try
        {
            // Clearing at the start of every cycle means the sinks see only data appended during
            // this cycle, such as the restart time mark below.
            if (PrimaryStream != null)
                PrimaryStream.Clear();
            if (SecondaryStream != null)
                SecondaryStream.Clear();

            // A queued restart is marked with the current time in the primary stream; with an
            // unconditional start no mark is written and the flag stays set.
            if (pendingRestart && !levelConfig.UnconditionalStart)
            {
                PrimaryStream.AppendTime(TimeBounds.Now);
                pendingRestart = false;
            }
            if (pendingNewFile)
            {
                writers[0].IsEnabled = true;
                pendingNewFile = false;
            }

            if (PrimaryTarget != null)
                PrimaryTarget.Notify(writers[0].FirstX, PrimaryStream);
            if (SecondaryTarget != null)
                SecondaryTarget.Notify(writers[0].FirstX, SecondaryStream);

            // CheckPosition is true when every sample of the pause channel, from the first
            // writer's position to the end of its block, is true, and that pauses the level; any
            // false sample lets it resume.
            if (CheckPosition(writers[0].FirstX))
            {
                if (!isPaused)
                {
                    qualeliaLogger.Log(Level.Info, ResourceText.GetFormatted1("DatastorePaused", levelConfig.Name));
                    PauseWriters();
                }
            }
            else if (isPaused)
            {
                qualeliaLogger.Log(Level.Info, ResourceText.GetFormatted1("DatastoreResumed", levelConfig.Name));
                ResumeWriters();
            }

            if (!isOverlapped)
            {
                writers[0].Process();
            }
            else
            {
                // After the loop, firstFree is the highest index whose Process returned 0, and -1
                // when none did.
                int firstFree = -1;
                for(int i=0; i<writers.Length; i++) {
                    if (writers[i].Process() == 0)
                        firstFree = System.Math.Max(firstFree, i);
                }
                // remove redundant blocks
                while(firstFree!=-1)
                {
                    // copy from firstfree+1 to end to first block
                    int offsetToEnd = 0;
                    // Rotates the array left, so the slots after firstFree come first and slots
                    // 0..firstFree go to the end: with 4 writers and firstFree 1 the new order is
                    // 2,3,0,1 and offsetToEnd is 2. If the last slot is the free one, nothing
                    // moves and offsetToEnd stays 0, so every writer is reopened.
                    if (firstFree != writers.Length-1)
                    {
                        ArchiveBase[] newData = new ArchiveBase[writers.Length];
                        System.Array.Copy(writers,firstFree+1,newData,0, writers.Length+(-1-firstFree));
                        System.Array.Copy(writers,0,newData, writers.Length+(-1-firstFree),firstFree+1);
                        writers = newData;
                        offsetToEnd = newData.Length + (-1-firstFree);
                    }
                    // remove redundant blocks and look for new free blocks
                    firstFree = -1;
                    // Only the moved writers are reopened at their FirstX, set to brief reporting
                    // and processed again; the outer loop repeats while any of them returns 0.
                    for(int i=offsetToEnd; i<writers.Length; i++)
                    {
                        ArchiveBase elem = writers[i];
                        elem.Target.Open(elem.FirstX);

                        writers[i].Reporting = ReportLevel.Brief;

                        if (writers[i].Process() == 0)
                            firstFree = System.Math.Max(firstFree, i);
                    }
                }
            }
        }
        catch (IOException ex)
        {
            // Falls back only when not already on backup and when the backup directory differs
            // from the base directory, ignoring case; the recursive call repeats the whole cycle,
            // buffer clearing included.
            if (!isOnBackup && string.Compare(levelConfig.FileConfig.BaseDirectory, levelConfig.FileConfig.BackupDirectory, true) != 0)
            {
                SwitchToBackup();
                RunCycle();
            }
            else
            {
                // StopWriters must run before isRunning is cleared, because it does nothing on a
                // stopped level; onError makes it abort the files instead of closing them.
                StopWriters(true, ex);
                isRunning = false;
                qualeliaLogger.Log(Level.Exception, ResourceText.GetFormatted2("ArchiverLevelStoppedOnError", levelConfig.Name, ex.Message));
                qualeliaLogger.Log(Level.Debug, ex.StackTrace);
            }
        }
        catch (Exception ex)
        {
            StopWriters(true, ex);
            isRunning = false;
            qualeliaLogger.Log(Level.Exception, ResourceText.GetFormatted2("ArchiverLevelStoppedOnError", levelConfig.Name, ex.Message));
            qualeliaLogger.Log(Level.Debug, ex.StackTrace);
        }
    }

    public virtual void ProcessRecord(RecordingFile file, ChannelList channels)
    {
    }

    /// <summary>
    /// Moves every writer and its file to the same start position; a stopped level ignores the
    /// call.
    /// </summary>
    public void SetTimestamp(long timetag)
    {
        if (isRunning)
        {
            for(int i=0; i<writers.Length; i++)
            {
                writers[i].FirstX = timetag;
                writers[i].Target.SetBasePosition(timetag);
            }
        }
    }

    public virtual void StopWriters(bool onError, Exception ex)
    {
        if (isRunning)
        {
            for(int i=0; i<writers.Length; i++)
            {
                // Slots without a file are skipped; the rest are aborted on error and closed
                // otherwise.
                RecordingFile file = writers[i].Target;
                if (file != null)
                {
                    if (onError)
                        file.Abort();
                    else
                        file.Close();
                }
            }

            string username = levelConfig.FileConfig.DriveUserName;
            string password = levelConfig.FileConfig.DrivePassword;

            // If either credential is non-empty, the share at the root of the base directory is
            // disconnected after the files are finished.
            if (username.CompareTo(String.Empty) != 0 || password.CompareTo(String.Empty) != 0)
                Shares.DisconnectFromComputer(Path.GetPathRoot(levelConfig.FileConfig.BaseDirectory), false);
        }
    }

    public void FlushWriters()
    {
        if (isRunning)
        {
            for(int i=0; i<writers.Length; i++)
            {
                ArchiveBase item = writers[i];
                if (item.Target != null)
                    item.Target.Flush();
            }
        }
    }

    public bool IsRunning { get { return isRunning; } }
    public bool IsOverlapped { get { return isOverlapped; } }
    public int ExtensionLimit { get { return levelConfig.ExtensionLimit; } }
    public ArchiverLevelConfiguration Configuration { get { return levelConfig; } }
    public bool IsOnBackup { get { return isOnBackup; } }

    // does the calculation of the filename
    internal static string BuildFileName(
          DateTime timeTag, ArchiverFileConfiguration archiverConfig, bool inBackup,
          string fileExtModifier, ref string lastDirName)
    {
        // The index is read from the shared file configuration, and the incremented value is
        // written back, so every call with that configuration continues one sequence.
        int curInd = archiverConfig.CurrentFileIndex;
        string basePath = BuildDirectory(timeTag, archiverConfig, inBackup);
        if (archiverConfig.ResetFileIndexOnNewDir)
        {
            // On the first call the index is kept when the directory already holds .dat files, so
            // numbering continues there; otherwise it restarts at 0.
            if (lastDirName.Length == 0)
            {
                // check if any files exist in this new dir
                if (!Directory.Exists(basePath) || !FileScanner.HasFiles(basePath, "*.dat"))
                    curInd = 0;
            }
            else if (lastDirName != basePath)
            {
                bool pathsIdentical = false;
                // A change that only swaps base and backup keeps the index. For example, with base
                // D:\data\ and backup E:\bak\, a last directory D:\data\sub\ and a new one
                // E:\bak\sub\ both strip to sub\, so the sequence continues.
                if (archiverConfig.BaseDirectory != archiverConfig.BackupDirectory)
                {
                    string lastBaseDir;
                    string newBaseDir;
                    // The last directory is expected under the other root, the one the level is
                    // switching away from.
                    if (inBackup)
                    {
                        lastBaseDir = archiverConfig.BaseDirectory;
                        newBaseDir = archiverConfig.BackupDirectory;
                    }
                    else
                    {
                        lastBaseDir = archiverConfig.BackupDirectory;
                        newBaseDir = archiverConfig.BaseDirectory;
                    }
                    if (lastDirName.StartsWith(lastBaseDir))
                    {
                        string newSubDir = basePath.Remove(0, Math.Min(basePath.Length, newBaseDir.Length));
                        string lastSubDir = lastDirName.Remove(0, Math.Min(lastDirName.Length, lastBaseDir.Length));
                        pathsIdentical = lastSubDir == newSubDir;
                    }
                }
                if (!pathsIdentical)
                    curInd = 0;
            }
        }
        lastDirName = basePath;
        string fileName = string.Format("{0}{1}{2}.dat",
            basePath,
            archiverConfig.AddBase ? archiverConfig.BaseFileName : "",
            curInd.ToString(fileExtModifier)
            );
        // Wraps at MaxFileNumber: with 1000, the name ending 999 is built and the next index
        // becomes 0.
        ++curInd;
        if (curInd == archiverConfig.MaxFileNumber)
            curInd = 0;
        archiverConfig.CurrentFileIndex = curInd;
        return fileName;
    }

    public string GetFileName(DateTime timeTag)
    {
        string fileName = BuildFileName(timeTag, levelConfig.FileConfig, isOnBackup, dirNumberFormat,
            ref lastFileName);
        // the file's date after base and index, as the QDR level names its product files
        if (levelConfig.FileConfig.AddDate)
            fileName = fileName.Insert(fileName.Length - 4, "_" + timeTag.ToString("yyyy-MM-dd_HH.mm.ss"));
        return fileName;
    }

    // calculates the main or backup directory when a new file is to be created
    internal static string BuildDirectory(DateTime timeTag, ArchiverFileConfiguration archiverConfig, bool inBackup)
    {
        string baseDir;
        if (inBackup)
            baseDir = archiverConfig.BackupDirectory;
        else
            baseDir = archiverConfig.BaseDirectory;

        String baseDirectory = baseDir;

        string timeSpec = "";
        
        string yearFormatSpec;
        if (archiverConfig.Use4NumberYears)
            yearFormatSpec = "yyyy";
        else
            yearFormatSpec = "yy";

        // Each pattern quotes '~' as a literal placeholder between fields, which is later turned
        // into a separator or removed. Any other organisation leaves timeSpec empty, so the base
        // directory is returned unchanged and file names are appended to it directly.
        switch(archiverConfig.SubDirOrg)
        {
            case SubdirectoryOrganization.Hour  :
                timeSpec = timeTag.ToString(yearFormatSpec + "'~'MM'~'dd'~'HH");
                break;
            case SubdirectoryOrganization.Day:
                timeSpec = timeTag.ToString(yearFormatSpec + "'~'MM'~'dd");
                break;
            case SubdirectoryOrganization.Month:
                timeSpec = timeTag.ToString(yearFormatSpec + "'~'MM");
                break;
            case SubdirectoryOrganization.Week:
                TimeSpan startOfDay = archiverConfig.StartOfDay;

                WeekCalculator weekCalc = new WeekCalculator(archiverConfig.WeekRule, archiverConfig.FirstDayOfWeek, startOfDay);
                // GetWeek yields year*100 + week: 123405 splits into year 1234 and week 5, giving
                // "1234~05", or "34~05" with two-digit years.
                int week = weekCalc.GetWeek(timeTag);
                if (archiverConfig.Use4NumberYears)
                {
                    int thisWeek = week;
                    int year = thisWeek/100;
                    int thisWknr = thisWeek-year*100;
                    timeSpec = year.ToString("d4") + "~" + thisWknr.ToString("d2");
                }
                else
                {
                    int thisWeek = week;
                    int year = thisWeek/100;
                    int thisWknr = thisWeek-year*100;
                    int shortyear = year % 100;
                    timeSpec = shortyear.ToString("d2") + "~" + thisWknr.ToString("d2");
                }
                break;
        }

        if (timeSpec.Length > 0)
        {
            // When splitting, each field becomes its own nested directory, so a year~month spec
            // gives base\yy\MM\; otherwise the fields join into one directory name, base\yyMM\.
            if (archiverConfig.SplitSubdirs)
            {
                string dummy = Path.DirectorySeparatorChar.ToString();
                baseDirectory = baseDir + timeSpec.Replace("~", dummy) + dummy;
            }
            else
                baseDirectory = baseDir + timeSpec.Replace("~","") + Path.DirectorySeparatorChar;
        }
        return baseDirectory;
    }

    // calculates the main or backup directory when a new file is to be created
    public string GetDirectory(DateTime timeTagInSec)
    {
        return BuildDirectory(timeTagInSec, levelConfig.FileConfig, isOnBackup);
    }

    public void RequestReconnect(bool restart)
    {
        // The flag is consumed by the next RunCycle: a restart adds a time mark, and a new file
        // re-enables writer 0.
        if (restart)
            pendingRestart = true;
        else
            pendingNewFile = true;
    }

    public void SwitchToMain()
    {
        // Only clears the flag and logs; later names from GetFileName and GetDirectory use the
        // base directory again.
        isOnBackup = false;
        string tmpString;
        tmpString = ResourceText.GetFormatted2("ArchiverLevelSwitchToMain", levelConfig.Name,
                        levelConfig.FileConfig.BaseDirectory);
        qualeliaLogger.Log(Level.Warning, tmpString);
    }

    public void SetPostProcCommand(string newCmd)
    {
        postProcessor.Run(newCmd);
    }

    public bool IsPaused { get { return isPaused; } }

    public void PauseWriters()
    {
        // Does nothing on a stopped level; empty slots and writers without a file are skipped.
        if(!isRunning)
            return;
        isPaused = true;
        for(int i=0; i<writers.Length; i++) 
        {
            if(writers[i]!=null)
            {
                ArchiveBase item = writers[i];
                if(item.Target!=null)
                    item.Target.SuspendAll();
            }
        }
    }

    public void ResumeWriters()
    {
        if(!isRunning)
            return;
        isPaused = false;
        for(int i=0; i<writers.Length; i++) 
        {
            if(writers[i]!=null)
            {
                ArchiveBase item = writers[i];
                if(item.Target!=null)
                    item.Target.ResumeAll();
            }
        }
    }

    /// <summary>
    /// A stopped level, a missing cursor or any false sample gives false; a block with no samples
    /// from timeTag onward gives true.
    /// </summary>
    protected bool CheckPosition(long timeTag)
    {
        if (!isRunning)
            return false;
        if (cursor == null)
            return false;

        cursor.GotoX(timeTag);
        while(!cursor.IsEob())
        {
            if (!cursor.CurrentBool)
                return false;
            cursor.Next();
        }
        return true;
    }
}
