/*
 * Owns the CPU connections (one per project configuration, names upper-cased) together with a lock
 * that guards the list and calls into the connections. When a data source connects, previously
 * mapped board items are removed and every connection's request lists are reset. Each active
 * request and response signal of an in-use source is then handed to the connection named by the
 * signal. Received buffers are queued with their connection in a synchronized queue, and an
 * AutoResetEvent signals that the queue has data. MapSignal creates one board item per channel key
 * and caches it until RemoveMappedSignals clears the board and the cache.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;

using qualelia;
using qualelia.IoConfiguration;

partial class AdvRequestHandler
{
    private System.Net.IPAddress m_multicastGroup ;
    private int m_multicastPort;
    private CXPAdvRequestSettings m_requestSettings;
    private Thread m_multicastThread ;
    private object m_lockObject; // Used to synchronize access to m_cpuConnections and to the CPU connections 
    private bool m_multicastStop;
    private bool m_stopServer;
    private bool m_aborted;

    /// <summary>
    /// Synced once at construction; CurrentTime reads it for connection timeouts.
    /// </summary>
    TimestampedSample m_serverClock;

    private ScanMode m_requestCondition;

    private List<CpuConnection2> m_cpuConnections;
    /// <summary>
    /// Cache of created board items keyed by the decimal string of ChannelInfo.GetKey; it is not
    /// guarded by m_lockObject.
    /// </summary>
    private Dictionary<string, ISignalObject> m_createdPCSInterfaces;

    private System.Collections.Queue m_multicastPackets;
    private AutoResetEvent m_multicastPacketEvent;

    /// <summary>
    /// m_multicastThread starts as null, so ServerRunning reports false until a thread is assigned.
    /// </summary>
    public AdvRequestHandler()
    {
        m_multicastThread = null;
        m_lockObject = new object();
        m_cpuConnections = new List<CpuConnection2>();
        m_createdPCSInterfaces = new Dictionary<string, ISignalObject>();
        m_multicastPacketEvent = new AutoResetEvent(false);
        m_multicastPackets = System.Collections.Queue.Synchronized(new System.Collections.Queue());

        TimestampedSample clock = new TimestampedSample();
        m_serverClock = clock;
        m_serverClock.SyncWithServerClock();
        m_multicastStop = false;
        m_aborted = false;
    }

    public IPAddress MulticastGroup
    {
        get { return m_multicastGroup; }
    }

    public int MulticastPort
    {
        get { return m_multicastPort; }
    }

    public CXPAdvRequestSettings RequestSettings
    {
        get { return m_requestSettings; }
    }

    public bool ServerRunning
    {
        get
        {
            return m_multicastThread != null;
        }
    }

    public DateTime CurrentTime()
    {
        return m_serverClock.Time;
    }

    public void ClearAborted()
    {
        m_aborted = false;
    }

    /// <summary>
    /// The cast maps the value by its number, so the two enums must keep matching values.
    /// </summary>
    public void SetContinueMode(ContinueModeEnum c)
    {
        m_requestCondition = (ScanMode)c;
    }

    /// <summary>
    /// Safe to call from several threads because the queue is synchronized. An AutoResetEvent set
    /// twice before a wait wakes the waiter only once, so the consumer has to drain every queued
    /// message per wake.
    /// </summary>
    public void EnqueueMessage(CpuConnection2 cpu, byte[] buffer)
    {
        QueuedMessage md = new QueuedMessage(cpu, buffer);
        m_multicastPackets.Enqueue(md);
        m_multicastPacketEvent.Set();
    }


    public XPAdvCpuInfo GetCpuInfo(int cpuIndex)
    {
        lock (m_lockObject)
        {
            // An index past the end returns null instead of throwing.
            if (cpuIndex >= m_cpuConnections.Count)
                return null;

            return m_cpuConnections[cpuIndex].GetCpuInfo();
        }
    }

    /// <summary>
    /// Signals whose channels share a key get the same item from the cache. Analog, extended and
    /// scaled channels get an analog item; digital channels get a digital item, inverted when
    /// IsRequired is set; any other type throws. The item is added to the board and cached only
    /// after the device accepts its first link, so a failure leaves neither changed.
    /// </summary>
    public ISignalObject MapSignal(IoConfig board, SignalDescriptor2 signal)
    {
        ISignalObject sobj = null;
        ModuleBase item;
        ChannelInfo channel = signal.SignalType;

        int defVal = ChannelInfo.GetKey(channel);

        string key = defVal.ToString();
        sobj = null;
        if (!m_createdPCSInterfaces.TryGetValue(key, out sobj))
        {
            switch (channel.GetInterfaceType())
            {
                case ResultCode.Analog:
                case ResultCode.AnalogExtended:
                case ResultCode.AnalogScaled:
                    {
                        AnalogSignalItem analog = (AnalogSignalItem)board.CreateItem(ModuleType.Analog);
                        sobj = analog;
                        item = analog;
                    }
                    break;
                case ResultCode.Digital:
                    {
                        DigitalSignalItem digital = (DigitalSignalItem)board.CreateItem(ModuleType.Digital);
                        if (signal.IsRequired)
                            digital.SetEncoding(SampleEncoding.Inverted);
                        sobj = digital;
                        item = digital;
                    }
                    break;
                default:
                    {
                        int itfType = (int)channel.GetInterfaceType();
                        throw new CpuException2("XPAdvErrorUnsupportedItf", itfType.ToString());
                    }
            }

            SdcDevice device = board.GetDevice(channel);
            if (!device.CanMap(item.Links[0]))
            {
                string cpuName = device.Interface.Name;
                // For multi-CPU devices the error names the interface followed by the CPU label.
                if (device.IsMultiCpu())
                    cpuName = string.Concat(cpuName, " ", device.GetCpuLabel());

                throw new CpuException2("XPAdvErrorCannotMapDataModule", cpuName);
            }

            board.AddItem(item);
            m_createdPCSInterfaces.Add(key, sobj);
        }

        return sobj;
    }

    private void ClearAll()
    {
        lock (m_lockObject)
        {
            CXPAdvProject pcsLoadedProject = XPAdvService.GetInstance().Project;

            // Rebuilds the list from the loaded project; existing connections and their state are
            // dropped from the list.
            m_cpuConnections.Clear();
            foreach (CXPAdvConfig opcu in pcsLoadedProject.Configurations)
            {
                String strName = opcu.Name.ToUpper();
                m_cpuConnections.Add(new CpuConnection2(strName, true, this));
            }
        }
    }

    /// <summary>
    /// Returns true if at least one active request or response signal was assigned to a connection.
    /// Items that are not in-use SignalSourceItems are skipped. The loop variable cpuIndex actually
    /// indexes board items.
    /// </summary>
    private bool DataSourceConnected(IoConfig board)
    {
        bool bOK;

        lock (m_lockObject)
        {
            RemoveMappedSignals(board);

            foreach (CpuConnection2 opcu in m_cpuConnections)
                opcu.ResetRequests();

            bOK = false;
            int cpuIndex = 0;
            while (cpuIndex < board.GetItems().Count)
            {
                SignalSourceItem badsrc = board.GetItems()[cpuIndex] as SignalSourceItem;
                if (badsrc != null && badsrc.IsInUse())
                {
                    RequestSignal[] requests = badsrc.GetRequestSignals(ItemFilter.Used, false);
                    for (int i = 0; i < requests.Length; i++)
                    {
                        if (((AnalogChannel2)requests[i]).Active)
                        {
                            FindConnection(XPAdvService.GetCpuName(requests[i].GetName())).AddSignal(requests[i], false);
                            bOK = true;
                        }
                    }

                    ResponseSignal[] responses = badsrc.GetResponseSignals(ItemFilter.Used, false);
                    for (int j = 0; j < responses.Length; j++)
                    {
                        if (((AnalogChannel2)responses[j]).Active)
                        {
                            FindConnection(XPAdvService.GetCpuName(responses[j].GetName())).AddSignal(responses[j], true);
                            bOK = true;
                        }
                    }
                }
                ++cpuIndex;
            }
        }
        return bOK;
    }

    /// <summary>
    /// Only requests the stop; CheckAllStopped is polled afterwards to learn when each CPU has
    /// confirmed it.
    /// </summary>
    private void DataSourceDisconnected()
    {
        lock (m_lockObject)
        {
            foreach (CpuConnection2 opcu in m_cpuConnections)
                opcu.StopOnCPU();
        }
    }

    // Returns true if all CPUs have stopped
    private bool CheckAllStopped()
    {
        bool bStopped = true;
        lock (m_lockObject)
        {
            foreach (CpuConnection2 opcu in m_cpuConnections)
            {
                // The non-short-circuit & makes sure HasStopped runs on every connection, so each
                // timeout or sync problem gets logged.
                bStopped = opcu.HasStopped() & bStopped;
            }
        }

        return bStopped;
    }

    private void RemoveMappedSignals(IoConfig board)
    {
        // Walks backwards so removing an item does not shift the items still to be visited.
        for (int i = board.GetItems().Count - 1; i >= 0; i--)
        {
            if (board.GetItems()[i] is ISignalObject)
                board.RemoveItem(board.GetItems()[i]);
        }
        m_createdPCSInterfaces.Clear();
    }
    
    private void DisableInvalidSignals()
    {
        AppLog2.Info("Disabling invalid signals");
        lock (m_lockObject)
        {
            foreach (CpuConnection2 opcu in m_cpuConnections)
            {
                opcu.DisableInvalidSignals();
            }
        }
    }

    // Used in the m_multicastPackets queue
    private class QueuedMessage
    {
        public CpuConnection2 Cpu;
        public byte[] Payload;
        public QueuedMessage(CpuConnection2 cpu, byte[] data)
        {
            this.Cpu = cpu; 
            this.Payload = data;
        }
    }
}

/// <summary>
/// Sorts descriptors by SortKey using subtraction, then by Name with the culture-sensitive string
/// comparison. A null argument returns -1, so non-null descriptors sort before null. Example:
/// SortKeys 3 and 5 give -2, so the first precedes the second.
/// </summary>
class SignalDescriptor2 : IComparable<SignalDescriptor2>
{
    public string Name;
    public int Id;
    public int SortKey;
    public DiscoveryType DiscoveryKind;
    public int BitOffset;
    public int BitLength;
    public ChannelInfo SignalType;
    public int Position;
    public int Count;
    public bool IsRequired;

    #region IComparable<SignalDescriptor2> Members

    public virtual int CompareTo(SignalDescriptor2 itf)
    {
        if (itf == null)
            return -1;
        int res = this.SortKey - itf.SortKey;

        if (res != 0)
            return res;
        return this.Name.CompareTo(itf.Name);
    }

    #endregion
}
