/*
 * Keeps the archiver level's entry coils in a list whose last element is the current one, and
 * sends samples, time counts and index ranges to that entry. List access goes through LockScope on
 * SyncRoot. CleanupOldFiles deletes .dat files older than a limit and returns the kept ones that
 * no entry Id names, adding their sizes to a caller-supplied total. StopWriters stops the base
 * writers first, then reports any error to ErrorSink and rethrows it wrapped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using qualelia.Logging;
using qualelia.Server.Archiver;

internal partial class EntryCoilArchiver : ArchiverLevel, IRecordIndex
{
    public ChannelWriter[] Coils;
    public ArchiveImporter[] Channels;
    protected QdrLevel ErrorSink;
    protected IChannelIterator CoilSignal;
    protected IChannelIterator OutSignal;
    protected IChannelIterator InSignal;
    protected float Gain;
    protected bool isActive;
    protected bool isRecording;
    protected ChannelWriter sensor;
    protected UnresampledChannelWriter source;
    protected SignalPairBuilder calibrator;
    protected bool Aborted;
    protected int Depth;
    protected List<EntryCoilData> EntryCoils;
    protected object SyncRoot;

    /// <summary>
    /// Writers are stopped before the error is reported, so ErrorSink sees the level already
    /// halted; the rethrown exception keeps the original as its inner exception.
    /// </summary>
    public override void StopWriters(bool force, Exception error)
    {
        using (new LockScope(SyncRoot))
        {
            base.StopWriters(force, error);
            if (error != null)
            {
                ErrorSink.OnLevelError(this, error);
                ArchiverLevelConfiguration config = levelConfig;
                throw new Exception(ResourceText.GetFormatted2("QdrLevelStoppedOnError", config.Name, error.Message), error);
            }
        }
    }

    public void Close()
    {
        using (new LockScope(SyncRoot))
        {
            base.StopWriters(true, null);
        }
    }

    /// <summary>
    /// Needs at least one entry coil, because with an empty list CurrentEntryCoil returns null and
    /// this call throws; index -1 and -2 select the primary and secondary lists.
    /// </summary>
    public void AddSample(int index, float[] values)
    {
        CurrentEntryCoil().GetBuckets(index).Add(values);
    }

    public EntryCoilData CurrentEntryCoil()
    {
        using (new LockScope(SyncRoot))
        {
            if (EntryCoils.Count <= 0)
                return null;
            return EntryCoils[EntryCoils.Count - 1];
        }
    }

    public unsafe ArrayList CleanupOldFiles(DateTime limit, long* totalKBytes, Logger logger)
    {
        string limitText = limit.ToString();
        ArrayList unreferenced = new ArrayList();
        if (!Directory.Exists(levelConfig.FileConfig.BaseDirectory))
            return unreferenced;

        StringDictionary referenced = BuildFileMap();
        logger.Log(Level.Debug, string.Format("{0} references {1} entrycoil files", levelConfig.Name, referenced.Count));

        foreach (FileScanner.FileEntry file in FileScanner.FindFiles(levelConfig.FileConfig.BaseDirectory, "*.dat"))
        {
            // Strictly older files are deleted whether referenced or not; a failed delete is
            // logged and the file is skipped without being counted.
            if (limit > file.Time)
            {
                try
                {
                    File.Delete(file.Path);
                    logger.Log(Level.Info, string.Format("Entrycoil file {0} removed because it was older than {1}", file.Path, limitText));
                }
                catch (Exception ex)
                {
                    logger.Log(Level.Exception, string.Format("Error removing entrycoil file {0}: {1}", file.Path, ex.Message));
                }
                continue;
            }

            *totalKBytes += file.Length / 1024L;
            // Only kept files add to the total, in whole kilobytes by integer division (1500 bytes
            // adds 1), and the caller's total is added to, not reset; a file counts as referenced
            // only when its full path equals an entry Id.
            if (!referenced.ContainsKey(file.Path))
                unreferenced.Add(file);
        }
        return unreferenced;
    }

    public HistoryCursor History
    {
        get { return historyCursor; }
    }

    public IChannelIterator InChannel
    {
        get { return InSignal; }
    }

    public IChannelIterator CoilChannel
    {
        get { return CoilSignal; }
    }

    public IChannelIterator OutChannel
    {
        get { return OutSignal; }
    }

    public ChannelWriter Sensor
    {
        get { return sensor; }
    }

    public UnresampledChannelWriter Source
    {
        get { return source; }
    }

    public float SignalGain
    {
        get { return Gain; }
    }

    public bool IsActive
    {
        get { return isActive; }
    }

    public bool IsRecording
    {
        get { return isRecording; }
    }

    public virtual int CoilCount
    {
        get { return Coils.Length; }
    }

    public virtual int ChannelCount
    {
        get { return Channels.Length; }
    }

    /// <summary>
    /// Dictionary.Add underneath means a second call with the same name on one entry throws
    /// ArgumentException; SetRange needs this call first for its name.
    /// </summary>
    public virtual void SetCount(string name, int capacity)
    {
        using (new LockScope(SyncRoot))
        {
            CurrentEntryCoil().AddTime(name, capacity);
        }
    }

    public virtual void SetRange(string name, int start, int end, int length)
    {
        using (new LockScope(SyncRoot))
        {
            // An unknown name makes FindTime log and return null, so reading Groups then throws.
            List<IndexRange> groups = CurrentEntryCoil().FindTime(name).Groups;
            groups.Add(new IndexRange(start, end, length));
        }
    }

    public void RefreshSignals(ChannelList channels, float time, ref IChannelIterator primary, ref IChannelIterator secondary)
    {
        // Built once, on the first call, from the coil and L_Out channels and the gain at that
        // moment; later calls reuse it and ignore the channels argument.
        if (calibrator == null)
        {
            MLConfiguration config = (MLConfiguration)levelConfig;
            IChannelIterator coil = channels.Find(config.CoilId);
            IChannelIterator output = channels.Find(config.L_Out);
            calibrator = new SignalPairBuilder(output, coil, Gain);
        }
        calibrator.CreateSeries(time, ref primary, ref secondary);
    }

    public bool SyncEntryCoil(EntryCoilData entry)
    {
        using (new LockScope(SyncRoot))
        {
            // Searches newest first and matches on exact float equality of Offset. Example: a
            // stored entry with Floor 3 and Cutoff 5 sets entry.Floor to 5, and if entry.Cutoff is
            // 7, Remaining becomes 7.
            for (int i = EntryCoils.Count - 1; i >= 0; i--)
            {
                EntryCoilData coil = EntryCoils[i];
                if (coil.Offset == entry.Offset)
                {
                    entry.EffectiveFloor = coil.EffectiveFloor;
                    entry.Remaining = entry.EffectiveFloor;
                    return true;
                }
            }
            return false;
        }
    }

    protected StringDictionary BuildFileMap()
    {
        using (new LockScope(SyncRoot))
        {
            StringDictionary map = new StringDictionary();
            for (int i = 0; i < EntryCoils.Count; i++)
            {
                string id = EntryCoils[i].Id;
                // StringDictionary.Add throws on a duplicate key, and its keys are
                // case-insensitive, so two Ids that differ only in case also throw.
                map.Add(id, id);
            }
            return map;
        }
    }
}
