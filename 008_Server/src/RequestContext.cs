/*
 * Builds one CpuConnection for every CPU of every configured controller and assigns each active
 * item's enabled, defined transmit and receive signals to the connection of the CPU that owns the
 * signal's cell. Slots are then laid out in four passes and the resulting mapping is written to
 * the log. Each step that touches the connection list holds syncRoot, so the list is never read
 * while CreateConnections is rebuilding it. CreateConnections must run before AssignSignals,
 * MapSignals, ApplyConnections or GetSignal can find anything. Incoming packets go into a
 * synchronized queue, and the auto-reset event is signalled once for each packet.
 */
using System;
using System.Collections;
using System.Net;
using System.Text;
using System.Threading;
using qualelia;
using qualelia.IoConfiguration;

partial class RequestContext
{
    private IPAddress standbyAddress;
    private int port;
    private HpciConfiguration configuration;
    private Object syncRoot = new Object();
    private Thread worker;
    private bool stop;
    private bool hsbyState;

    private TimestampedSample lastUpdate;

    private bool applied = false;

    private System.Collections.ArrayList connections;

    private System.Collections.Hashtable cellHardwareMapping;

    /// <summary>
    /// Auto-reset, so one released waiter consumes one signal; several Enqueue calls before a wait
    /// can end in a single wake-up, because the event does not count Set calls.
    /// </summary>
    private System.Threading.AutoResetEvent eventNewPackage;

    private System.Collections.Queue packages;

    private ContinueModeEnum communicationMode;

    public RequestContext()
    {
        this.worker = null;
        this.syncRoot = new Object();
        this.connections = new ArrayList();
        this.cellHardwareMapping = new Hashtable();
        this.eventNewPackage = new AutoResetEvent(false);
        // Wrapped with Queue.Synchronized so that Enqueue may be called from any connection's
        // thread without taking syncRoot.
        this.packages = Queue.Synchronized(new Queue());

        this.lastUpdate = new TimestampedSample();
        this.lastUpdate.Reset();

        this.stop = false;
        this.applied = false;
    }

    public IPAddress Address
    {
        get
        {
            return this.standbyAddress;
        }
    }

    public int Port
    {
        get
        {
            return this.port;
        }
    }

    /// <summary>
    /// True only while worker holds a thread; the constructor leaves it null.
    /// </summary>
    public bool IsRunning
    {
        get
        {
            return (worker != null);
        }
    }

    public HpciConfiguration Configuration
    {
        get
        {
            return this.configuration;
        }
    }

    public DateTime GetLastUpdate()
    {
        return this.lastUpdate.Timestamp;
    }

    /// <summary>
    /// Only clears the applied flag; the worker, the stop flag and the connections are left as they
    /// are.
    /// </summary>
    public void Stop()
    {
        this.applied = false;
    }

    public void SetContinueMode(ContinueModeEnum mode)
    {
        this.communicationMode = mode;
    }

    /// <summary>
    /// The packet is queued before the event is set, so a thread woken by the event already finds
    /// it in the queue.
    /// </summary>
    public void Enqueue(CpuConnection device, byte[] data)
    {
        PendingMessage p = new PendingMessage(device, data);
        packages.Enqueue(p);
        eventNewPackage.Set();
    }

    /// <summary>
    /// Indexes follow the order CreateConnections built, so an index at or past the count returns
    /// null; a negative index makes ArrayList throw.
    /// </summary>
    public CHPCiFullCPUInfo GetSignal(int index)
    {
        using (new LockScope(this.syncRoot))
        {
            if (index >= connections.Count)
                return null;

            return (connections[index] as CpuConnection).GetCpuInfo();
        }
    }

    /// <summary>
    /// Rebuilds the list from scratch in controller-then-CPU order: two controllers with 3 and 1
    /// CPUs give connections 0 to 3, and the fourth is the single CPU of the second controller.
    /// </summary>
    private void CreateConnections()
    {
        using (new LockScope(this.syncRoot))
        {
            ConfigurationProvider provider = ConfigurationProvider.GetInstance();
            connections.Clear();

            CHPCiController[] controllers = provider.Controllers;
            for (int i = 0; i < controllers.Length; i++)
            {
                CHPCiCPU[] cpus = controllers[i].CPUs;
                for (int j = 0; j < cpus.Length; j++)
                {
                    // The symbol name is upper-cased, so names that differ only in case produce
                    // the same path.
                    String path = cpus[j].GetFullSymbolName().ToUpper();

                    connections.Add( new CpuConnection(path, true, this) );
                }
            }
        }
    }

    /// <summary>
    /// Clears earlier MappedSignal items and every connection's requests, then adds each defined
    /// signal of each active ErrorText item to the connection GetConnection returns for the CPU
    /// that owns the signal's cell. Transmit signals are passed false and receive signals true.
    /// Returns true if at least one signal was assigned.
    /// </summary>
    private bool AssignSignals(IoConfig container)
    {
        using (new LockScope(this.syncRoot))
        {
            this.RemoveMappedSignals(container);

            for (int i = 0; i < connections.Count; i++)
            {
                (connections[i] as CpuConnection).ResetRequests();
            }

            bool result = false;
            for (int i = 0; i < container.GetItems().Count; i++)
            {
                ErrorText var = container.GetItems()[i] as ErrorText;

                if ((var != null) && (var.IsActive()))
                {
                    SignalEntry2[] tx = var.GetTransmitSignals(ItemFilter.Enabled, false);
                    for (int j = 0; j < tx.Length; j++)
                    {
                        if (tx[j].IsDefined())
                        {
                            // The final false argument marks this as a transmit signal; the
                            // receive loop below passes true.
                            GetConnection( ConfigurationProvider.FindCpu(tx[j].GetCell()) ).AddSignal(tx[j], false, tx[j].GetTag());
                            result = true;
                        }
                    }

                    FeedbackEntry[] rx = var.GetReceiveSignals(ItemFilter.Enabled, false);
                    for (int j = 0; j < rx.Length; j++)
                    {
                        if (rx[j].IsDefined())
                        {
                            GetConnection( ConfigurationProvider.FindCpu(rx[j].GetCell()) ).AddSignal(rx[j], true, rx[j].GetTag());
                            result = true;
                        }
                    }
                }
            }

            return result;
        }
    }

    private void ApplyConnections()
    {
        using (new LockScope(this.syncRoot))
        {
            for (int i = 0; i < connections.Count; i++)
            {
                (connections[i] as CpuConnection).Apply();
            }
        }
    }

    /// <summary>
    /// CheckStopResponse is called before the &amp;&amp; so every connection is asked even after
    /// one has answered false; the result is true only if all of them answered true.
    /// </summary>
    private bool AllStopped()
    {
        using (new LockScope(this.syncRoot))
        {
            bool result = true;
            for (int i = 0; i < connections.Count; i++)
            {
                result = (connections[i] as CpuConnection).CheckStopResponse() && result;
            }

            return result;
        }
    }

    /// <summary>
    /// Walks backwards so that removing an item does not shift the items still to be visited. It
    /// takes no lock itself and relies on the caller, AssignSignals, to hold syncRoot.
    /// </summary>
    private void RemoveMappedSignals(IoConfig container)
    {
        for (int i = container.GetItems().Count - 1; i >= 0; i--)
        {
            if ((container.GetItems()[i] is MappedSignal))
            {
                container.RemoveItem(container.GetItems()[i]);
            }
        }

        cellHardwareMapping.Clear();
    }

    /// <summary>
    /// Runs passes 1 to 4. Each pass sorts a fresh copy of the connections with SlotComparer for
    /// that pass and calls AssignSlots in that order, so the shared list keeps the
    /// CreateConnections order that GetSignal depends on.
    /// </summary>
    private void MapSignals(IoConfig container)
    {
        using (new LockScope(this.syncRoot))
        {
            ArrayList list;
            for (int i = 1; i <= 4; i++)
            {
                list = new ArrayList();
                list.AddRange(connections);
                list.Sort(new SlotComparer(i));
                for (int j = 0; j < list.Count; j++)
                {
                    (list[j] as CpuConnection).AssignSlots(container, i);
                }
            }

            StringBuilder sb = new StringBuilder();
            sb.Append("Printout of HPCi signal mapping\r\n");
            sb.Append("*****************************************\r\n");

            // Hashtable enumeration order is not defined, so the order of entries in the logged
            // printout may differ from run to run.
            IDictionaryEnumerator myEnumerator = this.cellHardwareMapping.GetEnumerator();
            while (myEnumerator.MoveNext())
            {
                MappedSignal cellObj = myEnumerator.Value as MappedSignal;
                if (cellObj != null)
                {
                    cellObj.Prepare();
                    cellObj.AppendTo(sb);
                }
            }
            HpciRequestLog.Write(sb.ToString());
        }
    }

    /// <summary>
    /// Calls ProcessQueues on each connection while holding syncRoot, after the log line is
    /// written.
    /// </summary>
    private void DisableInvalidSignals()
    {
        HpciRequestLog.Write("Disabling invalid signals");

        using (new LockScope(this.syncRoot))
        {
            for (int i = 0; i < connections.Count; i++)
            {
                (connections[i] as CpuConnection).ProcessQueues();
            }
        }
    }

    /// <summary>
    /// Pairs a received payload with the connection it came from, for the packages queue.
    /// </summary>
    private class PendingMessage
    {
        public CpuConnection signal;

        public byte[] data;

        public PendingMessage(CpuConnection dev, byte[] val)
        {
            this.signal = dev;
            this.data = val;
        }
    }
}
