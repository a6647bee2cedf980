/*
 * Keeps one OPC DA server connection and one acquisition group for a machine. Connect creates the
 * server and calls CreateGroup, which registers the prepared item definitions in batches and
 * records their server handles; Subscribe then starts delivery. If the server rejects GetLocaleID,
 * FallbackReader is created and values are fetched from the cache by ReadData; otherwise they
 * arrive through the DataChanged callback. Both paths pass item states to ProcessStates.
 * CheckConnection, a shutdown request or a failed read call Disconnect, which clears server and
 * group so that a later Connect rebuilds everything.
 */
using System;
using OPC;
using OPCDA;
using OPCDA.NET;
using System.Diagnostics;
using System.Runtime.InteropServices;

using qualelia.Logging;

unsafe partial class OpcDaConnection2
{
    OpcGroup group;

    OpcServer server;

    ApplyContext applyContext;

    MachineHelper machine;

    sbyte* buffer;

    /// <summary>
    /// Set when Connect creates the server itself; only then does Disconnect call
    /// server.Disconnect.
    /// </summary>
    bool ownsConnection;

    OpcItemSubscription[] subscriptions;

    OpcItemBinding[] bindings;

    OPCItemDef[] itemDefs;

    FallbackReader fallbackReader;

    /// <summary>
    /// Same length and order as itemDefs; an item the server rejected keeps -1 here when
    /// unavailable tags are ignored.
    /// </summary>
    int[] serverHandles;

    public OpcDaConnection2()
    {
        this.subscriptions = new OpcItemSubscription[0];
        this.bindings = new OpcItemBinding[0];
        this.itemDefs = new OPCItemDef[0];
        this.fallbackReader = null;
        this.serverHandles = null;
        this.ownsConnection = false;
    }

    public void SetUnmanagedBuffer(sbyte* buffer)
    {
        this.buffer = buffer;
    }

    /// <summary>
    /// The fallback reader is disposed first so that no poll runs while the group is removed.
    /// serverIsMissing skips every remote call to a server already known to be gone. Any exception
    /// is swallowed so that group and server are always cleared. releaseBuffer only drops the
    /// pointer.
    /// </summary>
    private void Disconnect([MarshalAs(UnmanagedType.U1)] bool releaseBuffer, [MarshalAs(UnmanagedType.U1)] bool serverIsMissing)
    {
        OpcGroup group;
        FallbackReader reader = this.fallbackReader;
        if (reader != null)
        {
            ((IDisposable)reader).Dispose();
            this.fallbackReader = null;
        }
        try
        {
            group = this.group;
            if (group != null)
            {
                group.DataChanged -= new DataChangeEventHandler(this.OnDataChanged);
                if (!serverIsMissing)
                {
                    group.Active = false;
                    int hr = group.Remove( false );
                    qualeliaLogger.DebugFormat("Removed data acquisition group (result = {0})", hr.ToString("X8" ));
                }
            }
            if (this.server != null)
            {
                this.server.ShutdownRequested -= new ShutdownRequestEventHandler(this.OnShutdownRequested);
                if (this.ownsConnection && !serverIsMissing)
                {
                    this.server.Disconnect();
                }
            }
        }
        catch (Exception)
        {
        }
        this.group = null;
        this.server = null;
        if (releaseBuffer)
        {
            this.buffer = null;
        }
    }

    public void ReleaseResources()
    {
        this.Disconnect(true, false);
    }

    /// <summary>
    /// In the fallback path the group is activated and the reader started at the machine timebase.
    /// In the callback path the handler is attached and the callback advised before the group goes
    /// active. Any failure is rethrown as ServerException with the server's name, so server must be
    /// set.
    /// </summary>
    public void Subscribe()
    {
        try
        {
            if (this.fallbackReader != null)
            {
                this.group.Active = true;
                this.fallbackReader.Start((uint)this.machine.GetTimebase());
            }
            else
            {
                this.group.DataChanged += new DataChangeEventHandler(this.OnDataChanged);
                this.group.AdviseIOPCDataCallback();
                this.group.Active = true;
            }
        }
        catch (Exception exception)
        {
            throw new ServerException("ErrOPCCallback", this.server.ServerName, exception.Message);
        }
    }

    /// <summary>
    /// Depends only on the group; the server can exist while this is false, for example after
    /// CreateGroup failed.
    /// </summary>
    public bool IsConnected
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
            return (this.group != null);
        }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool Connect()
    {
        Exception ex, exception = null;
        ex = null;
        if ((this.server != null) && (this.group != null))
        {
            return true;
        }
        try
        {
            this.ownsConnection = true;
            this.server = this.machine.CreateServer();
            this.server.ShutdownRequested += new ShutdownRequestEventHandler(this.OnShutdownRequested);
        }
        catch (Exception exception2)
        {
            exception = exception2;
            this.server = null;
            Debug.WriteLine(exception.Message);
            return false;
        }
        try
        {
            this.CreateGroup();
            this.Subscribe();
            qualeliaLogger.Log(qualelia.Logging.Level.Info, ResourceText.GetFormatted1("OPCReconnected", this.machine.GetServerName()));
            return true;
        }
        catch (Exception exception3)
        {
            ex = exception3;
            qualeliaLogger.Log(qualelia.Logging.Level.Debug, ex.Message);
            this.Disconnect(false, false);
        }
        return false;
    }

    /// <summary>
    /// A failed status HRESULT or an exception counts as a lost connection; Disconnect is then told
    /// the server is missing, so no further calls are sent to it.
    /// </summary>
    public void CheckConnection()
    {
        SrvStatus status = null;
        if (this.server != null)
        {
            bool lost;
            try
            {
                lost = HRESULTS.Failed( this.server.GetStatus( out status ));
            }
            catch (Exception)
            {
                lost = true;
            }
            if (lost)
            {
                this.Disconnect( false, true );
                qualeliaLogger.Log( qualelia.Logging.Level.Exception, ResourceText.GetFormatted1("OPCConnectionLost", this.machine.GetServerName()));
            }
        }
    }

    public override string ToString()
    {
        return this.machine.GetDisplayName();
    }

    private void OnDataChanged(object sender, DataChangeEventArgs e)
    {
        this.ProcessStates(e.sts);
    }

    /// <summary>
    /// The server is still reachable while it asks for shutdown, so the group is removed normally
    /// before the fields are cleared.
    /// </summary>
    private void OnShutdownRequested(object sender, ShutdownRequestEventArgs e)
    {
        this.Disconnect(false, false);
        qualeliaLogger.Log(qualelia.Logging.Level.Exception, ResourceText.GetFormatted1("OPCConnectionLost", this.machine.GetServerName()));
    }

    /// <summary>
    /// Adds items at most 0x7d0 (2000) per AddItems call and places each result at its offset in
    /// serverHandles. With 4500 definitions the batches are 2000, 2000 and 500, starting at offsets
    /// 0, 2000 and 4000, so result 3 of the last batch goes to serverHandles[4003].
    /// </summary>
    private void CreateGroup()
    {
        int index, batchStart;
        OPCItemResult[] resultArray = null;
        OPCItemDef[] def;
        string name;
        int hr;
        OPCItemDef[] allDefs;
        bool itemsMissing;
        OpcGroup group;

        // The update rate never falls below minTimebase: a timebase of 50 with a minimum of 100
        // gives 100.
        int timebase = Math.Max(this.machine.GetTimebase(), this.machine.minTimebase);

        name = this.machine.GetGroupName();
        if (name.Length == 0)
        {
            // The counter value read here is also the one taken as the group handle below, before
            // the increment, so the default name carries the group's own handle.
            name = string.Concat("PDA Acquisition group ", GroupCounter.NextGroupId.ToString() );
        }

        int groupID = GroupCounter.NextGroupId++;

        // The group is created inactive and stays so until Subscribe, so no updates arrive while
        // items are still being added.
        group = this.server.AddGroup(name, false, timebase, groupID);
        this.group = group;
        group.Active = false;

        // Read from the first channel only, so the machine must have at least one channel; the
        // setting applies to every item in the group.
        bool ignoreUnavailableTags = (this.machine.GetChannels()[0].ModuleLink.link.Interface as OpcDaLink).IgnoreUnavailableTags;

        itemsMissing = false;
        allDefs = this.itemDefs;
        this.serverHandles = new int[allDefs.Length];
        batchStart = 0;
        if (0 < allDefs.Length)
        {
            do
            {
                def = new OPCItemDef[Math.Min(0x7d0, this.itemDefs.Length - batchStart)];
                Array.Copy(this.itemDefs, batchStart, def, 0, def.Length);
                hr = this.group.AddItems(def, out resultArray);
                // A failed HRESULT for the whole batch always throws, whatever
                // ignoreUnavailableTags says.
                if (HRESULTS.Failed(hr))
                {
                    throw new ServerException("OPCAddingItemsFailed", this.machine.GetServerName(), this.machine.GetMachineName(), OpcResultText.resultToString(hr));
                }
                index = 0;
                if (0 < resultArray.Length)
                {
                    do
                    {
                        if (!HRESULTS.Succeeded(resultArray[index].Error))
                        {
                            // A rejected item aborts the whole group unless unavailable tags are
                            // ignored; in that case it is logged, gets handle -1 and triggers a
                            // single warning after all batches are done.
                            if (!ignoreUnavailableTags)
                            {
                                throw new ServerException("OPCAddingItemsFailed", this.machine.GetServerName(), this.machine.GetMachineName(), OpcResultText.resultToString(resultArray[index].Error));
                            }
                            qualeliaLogger.DebugFormat("Error adding OPC item {0} to OPC server {1}: {2}", def[index].ItemID, this.machine.GetServerName(), OpcResultText.resultToString(resultArray[index].Error));
                            this.serverHandles[index + batchStart] = -1;
                            itemsMissing = true;
                        }
                        else
                        {
                            this.serverHandles[index + batchStart] = resultArray[index].HandleServer;
                        }
                        index++;
                    }
                    while (index < resultArray.Length);
                }
                batchStart += def.Length;
            }
            while (batchStart < this.itemDefs.Length);

            if (itemsMissing)
            {
                qualeliaLogger.Log(qualelia.Logging.Level.Warning, ResourceText.GetFormatted2("OPCMissingItems", this.machine.GetServerName(), this.machine.GetMachineName()));
            }
        }
        int localeId;
        // Servers that fail GetLocaleID are polled through FallbackReader instead of using the
        // data callback; Subscribe chooses its path by this field.
        if (HRESULTS.Failed(this.server.GetLocaleID(out localeId)))
        {
            this.fallbackReader = new FallbackReader(this);
        }
    }

    /// <summary>
    /// Reads from the server cache only while the group exists and is active. A failed HRESULT is
    /// logged and the connection kept, but an exception counts as a lost server, so Disconnect
    /// skips remote calls.
    /// </summary>
    internal void ReadData()
    {
        int hr;
        OpcGroup group;
        OPCItemState[] stateArray = null;
        Exception exception;
        exception = null;
        try
        {
            group = this.group;
            if ((group != null) && group.Active)
            {
                hr = this.group.Read( OPCDATASOURCE.OPC_DS_CACHE, this.serverHandles, out stateArray );
                if (HRESULTS.Succeeded(hr))
                {
                    this.ProcessStates(stateArray);
                }
                else
                {
                    qualeliaLogger.Log(qualelia.Logging.Level.Debug, "Error reading OPC data : " + OpcResultText.resultToString(hr));
                }
            }
        }
        catch (Exception exception2)
        {
            exception = exception2;
            this.Disconnect(false, true);
            qualeliaLogger.DebugFormat("Error reading OPC DA v1.0 data : {0}", exception.Message);
        }
    }
}
