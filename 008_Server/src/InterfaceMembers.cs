// Interface members that were missing from classes of this part, written from the interfaces and their callers.
using System;
using System.Collections.Generic;
using qualelia;
using qualelia.IoConfiguration;

internal partial class EntryCoilArchiver
{
    /// <summary>Start time of the entry coil record being written.</summary>
    public virtual void SetStartTime(string name, long nrChannels, DateTime dt)
    {
        using (new LockScope(SyncRoot))
        {
            CurrentEntryCoil().Timestamp = dt;
        }
    }

    /// <summary>End time of the record: its duration from the start time.</summary>
    public virtual void SetEndTime(string name, long nrChannels, DateTime dt)
    {
        using (new LockScope(SyncRoot))
        {
            EntryCoilData coil = CurrentEntryCoil();
            coil.Duration = (float)(dt - coil.Timestamp).TotalSeconds;
        }
    }

    public virtual void RemoveEntry(string name, long nrChannels)
    {
        using (new LockScope(SyncRoot))
        {
            CurrentEntryCoil().RemoveTime(name);
        }
    }
}

internal partial class EntryCoilData
{
    public void RemoveTime(string name)
    {
        Times.Remove(name);
    }
}

internal partial class ExpressionChannel
{
    /// <summary>A copy of the channel shifted by a number of samples.</summary>
    private ExpressionChannel(ExpressionChannel source, int timeshift)
        : this(source.m_id, source.m_expression, source.m_isDigital, source.m_xBase)
    {
        m_buffer = source.m_buffer;
        m_iterator = m_buffer.CreateIterator(m_buffer.AvailableTime);
        m_iterator.GotoX(source.CurrentX + (long)timeshift * m_xBase);
    }

    public virtual void GotoX(long x)
    {
        m_iterator.GotoX(x);
    }

    public virtual qualelia.DataType NativeDataType
    {
        get { return m_isDigital ? qualelia.DataType.dtBool : qualelia.DataType.dtFloat; }
    }

    /// <summary>Orders by signal id; compares with a SignalId too (ChannelList look-up).</summary>
    public int CompareTo(object obj)
    {
        return m_id.CompareTo(obj is SignalId ? (SignalId)obj : ((ExpressionChannel)obj).m_id);
    }
}

internal partial class TechnostringDiagnoseProvider
{
    private readonly List<int> diagIds = new List<int>();

    public TechnostringDiagnoseProvider(PdaServer2 server)
    {
        this.server = server;
        this.sponsor = new ServerSponsor(server);
    }

    public virtual int CreateDiagTechnostring(CTechnostringInterfaceConfig itfConfig)
    {
        int id = PdaServer.Instance.TechnoManager.CreateDiagnosis(itfConfig, server);
        diagIds.Add(id);
        return id;
    }

    public virtual void DeleteDiagTechnostring(int id)
    {
        diagIds.Remove(id);
        PdaServer.Instance.TechnoManager.DeleteDiagnosis(id);
    }

    public virtual void KickWatchdog()
    {
        PdaServer.Instance.TechnoManager.KickWatchdog();
    }

    /// <summary>Deletes the diagnosis technostrings of this provider.</summary>
    internal void DeleteDiagnoses()
    {
        foreach (int id in diagIds.ToArray())
        {
            DeleteDiagTechnostring(id);
        }
    }
}

partial class CpuComparer
{
    public int Compare(CpuConnection2 x, CpuConnection2 y)
    {
        return string.Compare(x.Name, y.Name, StringComparison.OrdinalIgnoreCase);
    }
}

internal partial class FileChannel
{
    public virtual void SetPosition(long continue_time)
    {
        position = continue_time;
    }

    public virtual void SetMode(SeekMode mode)
    {
        if (mode == SeekMode.FromStart)
        {
            Reset();
        }
    }
}

internal partial class VideoTriggerChannel
{
    public virtual long GetPosition()
    {
        return CurrentTime;
    }
}

internal partial class OpcDiagnoseProvider
{
	/// <summary>The sponsor of the proxies' leases (the provider's own).</summary>
	internal System.Runtime.Remoting.Lifetime.ISponsor _Deleted => sponsor;
}
