/*
 * Five interface controllers feed technostrings into a TechnostringReceiver, each from a different
 * source: a TCP/IP socket that either listens or connects out, a serial port, an OPC DA item, a
 * polled file and polled board memory. They share one lifecycle. SetActive opens the source and
 * arms a one-shot timer (the serial port has none). Start tears everything down, and Configure
 * calls Start, copies the new settings and then calls SetActive(false). Each timer callback rearms
 * itself only while its controller is still started or enabled, so stopping halts polling and
 * reconnect attempts. Data reaches the receiver through textToPda, as raw bytes or decoded text,
 * and ConnectionStatus and IconError expose the last StatusText and InError.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Net;
using System.Text;
using System.Threading;
using qualelia.Logging;
using qualelia.IoConfiguration;
using qualelia.Utility;
using OPCDA.NET;

#region IncomingTCPIP

/// <summary>
/// With Active false the connection is a server: it listens on Port on every local IPv4 address and
/// serves one client at a time. With Active true it is a client that connects to Address, falling
/// back to AlternativeAddress. RetryTimer runs CheckConnection, which keeps the listener or the
/// client link alive.
/// </summary>
internal class TcpIpConnection : IInterfaceController
{
    
    //nested class to keep client socket together with its buffer
    protected class ReceiveState
    {
        public Socket Socket;
        public byte[] Buffer;

        /// <summary>
        /// Pairs a socket with its own buffer so that OnReceive knows which socket a completed read
        /// belongs to and can tell a replaced socket from the current ClientSocket.
        /// </summary>
        public ReceiveState(Socket sock)
        {
            this.Socket = sock;
            // One receive delivers at most 20000 bytes, so longer input arrives in several
            // textToPda calls.
            Buffer = new byte[20000];
        }
    }

    #region Fields
            
    protected Socket ListenSocket;
    protected Socket ClientSocket;
    protected int Port;
    /// <summary>
    /// True selects client mode (connect out); false selects server mode (listen).
    /// </summary>
    protected bool Active;
    protected string Address;
    protected string AlternativeAddress;
    protected TechnostringReceiver Receiver;
    protected string StatusText;
    protected bool InError;
    protected bool Closing;
    /// <summary>
    /// Set by SetActive and cleared first thing by Start; it gates Connect, the error handling in
    /// the callbacks and the timer rearm.
    /// </summary>
    protected bool IsStarted;
    protected System.Threading.Timer RetryTimer;
    /// <summary>
    /// Held by Start and CheckConnection, so a running check finishes before a stop proceeds, and
    /// the reverse.
    /// </summary>
    protected object SyncLock;

    #endregion

    //ctor
    public TcpIpConnection(TechnostringReceiver server, CTechnostringInterfaceConfig config)
    {
        this.Receiver = server;
        Port = config.PortNr;
        Active = config.Active;
        Address = config.Address;
        AlternativeAddress = config.AlternativeAddress;

        ListenSocket = null;
        ClientSocket = null;

        StatusText = ResourceText.GetString("TcpIpNotConnected");
        SyncLock = new object();
        // An infinite due time keeps the timer idle until SetActive arms it.
        RetryTimer = new System.Threading.Timer(CheckConnection, null, Timeout.Infinite, Timeout.Infinite);
        IsStarted = false;
    }

    #region IInterfaceController implementation

    /// <summary>
    /// Does nothing when already started. In server mode it starts listening and schedules the
    /// first check after 10 s. In client mode an empty Address leaves the connection unstarted and
    /// in error; the timer is not armed, so only a later SetActive or Configure tries again.
    /// </summary>
    public virtual void SetActive(bool isContinue)
    {

        if (!IsStarted)
        {
            // if socket is configured as server socket
            // start listening
            if (!this.Active)
            {
                IsStarted = true;
                StartListening();
                // If StartListening failed, ListenSocket is null and this first check retries it.
                RetryTimer.Change(10000, Timeout.Infinite);
            }
            else if (String.IsNullOrEmpty(Address))
            {
                StatusText = ResourceText.GetString("InvalidAddress");
                // IsStarted stays false, so IsRunning reports the connection as not running.
                InError = true;
            }
            else
            {
                IsStarted = true;
                // socket is configured as client socket: when continuing connect to the first address,
                // then to the alternative address, otherwise let the timer connect soon
                int at;
                if (isContinue)
                {
                    Connect(false);
                    
                    // Connect leaves ClientSocket null on any failure, and that is the signal to
                    // try the alternative address.
                    if (ClientSocket == null && !String.IsNullOrEmpty(AlternativeAddress))
                    {
                        Connect(true);
                    }

                    // An attempt has already been made, so the next heartbeat or retry comes after
                    // the normal 10 s interval.
                    at = 10000;
                }
                else
                {
                    // Without an immediate attempt, the first connect happens in CheckConnection
                    // after 1 s, on a timer thread instead of the caller's.
                    at = 1000;
                }

                RetryTimer.Change(at, Timeout.Infinite);
            }
        }
    }

    /// <summary>
    /// Stops the connection: clears IsStarted and the timer, then closes the listener and the
    /// client under SyncLock. The finally resets both sockets and the status even if closing threw.
    /// </summary>
    public virtual void Start()
    {

        try
        {
            using (new LockScope(SyncLock))
            {
                // Cleared before any socket is closed, so the accept and receive callbacks that
                // fail because of the close neither mark an error nor treat the listener as
                // crashed.
                IsStarted = false;
                // Cancelled before closing so CheckConnection cannot reconnect or restart
                // listening in between.
                RetryTimer.Change(Timeout.Infinite, Timeout.Infinite);

                // close server, wait until it is really closed anti freeze and free port
                Socket objserver = this.ListenSocket;
                if (objserver != null)
                {
                    objserver.Close();
                    Thread.Sleep(10);
                    ListenSocket = null;

                }

                // close connection, wait until it is really closed anti freeze and free port
                Socket objClient = this.ClientSocket;
                if (objClient != null)
                {
                    // Shutdown throws when the socket is already disconnected; that is ignored so
                    // Close still runs.
                    try { objClient.Shutdown(SocketShutdown.Both); }
                    catch (Exception) { }
                    Thread.Sleep(10);
                    // Re-read after the pause because OnAccept or OnReceive may have replaced or
                    // cleared the field meanwhile.
                    objClient = this.ClientSocket;

                    if (objClient != null)
                        objClient.Close();
                }
            }
        }
        catch (Exception ex)
        {
            qualeliaLogger.DebugFormat("Error stopping TCP/IP technostring : {0}\r\n{1}", ex.Message, ex.StackTrace);
        }
        finally
        {
            ListenSocket = null;
            ClientSocket = null;
            StatusText = ResourceText.GetString("TcpIpNotConnected");
        }
    }

    public virtual bool IsRunning()
    {
        return IsStarted;
    }

    /// <summary>
    /// Order matters: Start stops with the old settings, the new ones are copied, and
    /// SetActive(false) restarts. In client mode the first connect is then left to the timer after
    /// 1 s.
    /// </summary>
    public virtual void Configure(CTechnostringInterfaceConfig config)
    {
        Start();
        Port = config.PortNr;
        Active = config.Active;
        Address = config.Address;
        AlternativeAddress = config.AlternativeAddress;
        SetActive(false);
    }

    public virtual string ConnectionStatus
    {
        get { return StatusText; }
    }

    public virtual bool IconError
    {
        get { return InError; }
    }

    public virtual bool IconStop
    {
        // The connection never reports a stopped icon; only IconError varies.
        get { return false; }
    }

    #endregion

    #region Server connect

    /// <summary>
    /// Binds to any IPv4 address on Port with a backlog of 1 and begins an asynchronous accept. On
    /// any failure the half-made socket is closed and ListenSocket set to null, so the next
    /// CheckConnection tries again.
    /// </summary>
    protected void StartListening()
    {
        SocketException sockEx = null;
        Exception anyEx = null;

        try
        {
            // Set before the attempt so every path that leaves early is reported as an error; the
            // success path clears it after BeginAccept.
            InError = true; // error until listening has started
            ListenSocket = new Socket(AddressFamily.InterNetwork,
                                      SocketType.Stream,
                                      ProtocolType.IP);
            ListenSocket.Bind(new IPEndPoint(IPAddress.Any, Port));
            ListenSocket.Listen(1);

            StatusText = ResourceText.GetString("TcpIpListeningNotConnected");

            ListenSocket.BeginAccept(OnAccept, ListenSocket);
            InError = false;
        }
        catch (SocketException sockEx2)
        {
            sockEx = sockEx2;
            int errorCode = sockEx.ErrorCode;
            // A socket failure, for example a port already in use, shows its numeric error code
            // and message; other exceptions use code "0" at the handler below.
            string Message = ResourceText.GetFormatted2("TcpIpError", errorCode.ToString(), sockEx.Message);
            StatusText = Message;
            InError = true;
            qualeliaLogger.DebugFormat("Error starting TCP/IP technostring : {0}", Message);

            Socket objserver1 = this.ListenSocket;
            if (objserver1 != null)
                objserver1.Close();

            ListenSocket = null;
        }
        catch (Exception exc)
        {
            anyEx = exc;
            string Message = ResourceText.GetFormatted2("TcpIpError", "0", anyEx.Message);
            StatusText = Message;
            InError = true;
            qualeliaLogger.DebugFormat("Error starting TCP/IP technostring : {0}", Message);

            Socket objserver1 = this.ListenSocket;
            if (objserver1 != null)
                objserver1.Close();

            ListenSocket = null;
        }
    }

    /// <summary>
    /// Does nothing when the connection is not started. The synchronous Connect blocks the caller,
    /// which is SetActive or CheckConnection under SyncLock, until it succeeds or fails. On success
    /// reading starts asynchronously. On failure ClientSocket ends up null, which the callers check
    /// before trying the alternative address.
    /// </summary>
    protected void Connect(bool useSecondaryIP)
    {
        // if stopped no (new) connection attempts
        if (IsStarted)
        {
            try
            {
                ClientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                string address = useSecondaryIP ? AlternativeAddress : Address;
                ClientSocket.Connect(address, Port);

                string connectMessage = useSecondaryIP? AlternativeAddress: Address;
                // The status names whichever address actually connected.
                StatusText = ResourceText.GetFormatted1("TcpIpConnected", connectMessage);
                InError = false;

                // get buffer for reading
                ReceiveState data = new ReceiveState(ClientSocket);
                byte[] buffer = data.Buffer;

                // start reading
                ClientSocket.BeginReceive(buffer, 0, buffer.Length, SocketFlags.None, OnReceive, data);
            }
            catch (Exception err)
            {
                ClientSocket?.Close();
                ClientSocket = null;
                InError = true;
                StatusText = ResourceText.GetFormatted2("TcpIpError", "0", err.Message);
            }
        }
    }

    /// <summary>
    /// Completes an accept. A new client replaces the current one; the old socket is only shut
    /// down, so its pending receive ends with zero bytes. OnReceive then sees that it is no longer
    /// ClientSocket and closes it without touching the status.
    /// </summary>
    protected void OnAccept(IAsyncResult ar)
    {
        Socket server = (Socket)ar.AsyncState;

        try
        {
            // accept one client
            Socket objClient = server.EndAccept(ar);

            //close any existing connections
            if (ClientSocket != null)
            {
                try { ClientSocket.Shutdown(SocketShutdown.Both); }
                catch (Exception) { }
            }

            IPEndPoint evPoint = (IPEndPoint)objClient.RemoteEndPoint;
            StatusText = ResourceText.GetFormatted1("TcpIpConnected", evPoint.Address);
            InError = false;
            // Assigned before BeginReceive so that a receive completing at once already sees this
            // socket as the current one and keeps reading.
            ClientSocket = objClient;

            // get buffer for reading
            ReceiveState data = new ReceiveState(objClient);
            byte[] buffer = data.Buffer;

            // start reading
            objClient.BeginReceive(buffer, 0, buffer.Length, SocketFlags.None, OnReceive, data);

            // again listen for new connection, if server is still the current one
            if (ListenSocket == server)
                server.BeginAccept(OnAccept, server); // accept new connection
            // Returning here skips the crash handling below, which is only for a failed accept.
            return;
        }
        catch (SocketException sockEx)
        {
            qualeliaLogger.DebugFormat("TCP/IP technostring error at OnAccept : {0}\r\n{1}", sockEx.Message, sockEx.StackTrace);
        }
        catch (Exception anyEx)
        {
            // After Start has closed the listener the pending accept fails here too; with
            // IsStarted false nothing is logged, and the crash handling below is skipped.
            if (IsStarted)
                qualeliaLogger.DebugFormat("TCP/IP technostring error at OnAccept : {0}\r\n{1}", anyEx.Message, anyEx.StackTrace);
        }

        // mark server as crashed if still started
        if (IsStarted)
        {
            try
            {
                // Close with a 1 s timeout. Setting ListenSocket to null afterwards makes the next
                // CheckConnection call StartListening.
                ListenSocket.Close(1000);
            }
            catch (Exception) { }
            ListenSocket = null;
            InError = true;
            StatusText = ResourceText.GetString("TcpIpNotConnected");
        }
    }

    #endregion

    /// <summary>
    /// Completes a read. Zero bytes means the peer closed. Otherwise the bytes go to the receiver
    /// and the read is rearmed, but only for the current ClientSocket; a replaced socket is closed
    /// after its last chunk is delivered.
    /// </summary>
    protected void OnReceive(IAsyncResult ar)
    {
        ReceiveState data = (ReceiveState)ar.AsyncState;
        Socket socket = data.Socket;

        try
        {
            int nBufferCount = socket.EndReceive(ar);

            if (nBufferCount <= 0)
            {
                // client closed connection
                socket.Close();
                
                // A socket that was already replaced only needs closing; status and ClientSocket
                // belong to its successor.
                if (socket == ClientSocket)
                {
                    ClientSocket = null;
                    // In server mode a departed client is not an error, because the listener keeps
                    // waiting. In client mode it is one, and with ClientSocket null the next
                    // CheckConnection reconnects.
                    if (!Active)
                        StatusText = ResourceText.GetString("TcpIpListeningNotConnected");
                    else //for client, if reading data returns no bytes, some error could have occured
                    {
                        StatusText = ResourceText.GetString("TcpIpNotConnected");
                        InError = true;
                    }
                }
                return;
            }

            // evaluate received data
            Receiver.textToPda(data.Buffer, 0, nBufferCount, false, false);


            // start receiving Again, if client is not out of date
            if (socket == ClientSocket)
            {
                byte[] buffer = data.Buffer;
                socket.BeginReceive(buffer, 0, buffer.Length, SocketFlags.None, OnReceive, data);
            }
            else
            {
                socket.Close();
            }
        }
        catch (SocketException sockEx)
        {
            qualeliaLogger.DebugFormat("TCP/IP technostring error at OnRead : {0}\r\n{1}", sockEx.Message, sockEx.StackTrace);
            socket.Close();
            // In client mode the error is recorded only while started, so a read that fails
            // because Start closed the socket leaves the stopped status alone. In server mode only
            // a failure of the current client clears it.
            if (Active)
            {
                if (IsStarted)
                {
                    InError = true;
                    StatusText = sockEx.Message;
                    ClientSocket = null;
                }
            }
            else if (socket == ClientSocket)
            {
                ClientSocket = null;
                StatusText = ResourceText.GetString("TcpIpListeningNotConnected");
            }
        }
        catch (Exception anyEx)
        {
            qualeliaLogger.DebugFormat("TCP/IP technostring error at OnRead : {0}\r\n{1}", anyEx.Message, anyEx.StackTrace);
            socket.Close();
            if (Active)
            {
                if (IsStarted)
                {
                    InError = true;
                    StatusText = anyEx.Message;
                    ClientSocket = null;
                }
            }
            else if (socket == ClientSocket)
            {
                ClientSocket = null;
                StatusText = ResourceText.GetString("TcpIpListeningNotConnected");
            }
        }
    }

    /// <summary>
    /// Runs every 10 s while started, under SyncLock. A connected client sends a heartbeat, and a
    /// failed send drops the link so that the next tick reconnects. An unconnected client tries the
    /// primary address, then the alternative. In server mode the listener is restarted if an accept
    /// failure dropped it. The timer is rearmed only if the connection is still started.
    /// </summary>
    protected void CheckConnection(object objects)
    {
        using (new LockScope(SyncLock))
        {
            if (!IsStarted)
                return;

            if (this.Active)
            {
                if (ClientSocket != null)
                {
                    try
                    {
                        // heartbeat in order to recognize lost connection
                        byte[] zero = new byte[1];
                        // The peer therefore receives a single byte of value 1 every 10 s while
                        // the link is up.
                        zero[0] = 1;
                        ClientSocket.Send(zero);
                    }
                    catch (Exception anyEx)
                    {
                        ClientSocket?.Close();
                        ClientSocket = null;
                        InError = true;
                        StatusText = ResourceText.GetFormatted2("TcpIpError", "0", anyEx.Message);
                    }
                }
                else
                {
                    // client tries to reconnect regularly
                    Connect(false);

                    if (ClientSocket == null && !string.IsNullOrEmpty(AlternativeAddress))
                    {
                        Connect(true);
                    }
                }
            }
            else if (ListenSocket == null)
            {
                StartListening();
            }

            // Start may have run between ticks; rechecking prevents the timer from restarting a
            // stopped connection.
            if (this.IsStarted)
            {
                RetryTimer.Change(10000, Timeout.Infinite);
            }
        }
    }
}

#endregion

#region ComPort

/// <summary>
/// Reads a serial port through CommBase. It overrides the CommBase hooks CommSettings, AfterOpen,
/// BeforeClose and OnRxChar, which supply the port parameters, update the status and receive each
/// byte. Every byte is passed on singly, optionally followed by a terminator once the line has been
/// quiet for CharacterSpacingMs.
/// </summary>
internal class ComPortConnection : CommBase, IInterfaceController
{
    #region Fields

    protected CTechnostringInterfaceConfig Config;

    protected TechnostringReceiver Receiver;
    
    protected string StatusText;

    protected bool InError;
    
    /// <summary>
    /// A one-byte buffer reused for every delivery. OnRxChar and OnSpacingTimeout both write it,
    /// which is why both hold SyncLock.
    /// </summary>
    protected byte[] CharBuffer;
    
    protected object SyncLock;
    
    //triggers the protocol layer when reception has timed out
    protected System.Threading.Timer SpacingTimer;
    
    #endregion

    //ctor
    public ComPortConnection(TechnostringReceiver data, CTechnostringInterfaceConfig config)
    {
        bool success = false;
        try
        {
            this.Receiver = data;
            this.Config = config;
            
            CharBuffer = new byte[1];
            SyncLock = new object();
            
            StatusText = ResourceText.GetString("COMDisconnected");
            success = true;
        }
        finally
        {
            // If construction threw, the partially built port object is disposed instead of being
            // left to the caller.
            if (!success)
                ((IDisposable)this).Dispose();
        }
    }

    /// <summary>
    /// Running means the port is online, so nothing happens while it is open. The name is built as
    /// "COM{n}:", for example PortNr 3 gives "COM3:". It is checked first so the status can tell a
    /// missing port from a busy one. isContinue is ignored, and with no retry timer a failure stays
    /// until the next SetActive or Configure.
    /// </summary>
    public virtual void SetActive(bool isContinue)
    {
        if (!IsRunning())
        {
            InError = false;

            //check if a port is available with the configured number
            string sPort = string.Format("COM{0}:", Config.PortNr.ToString());
            CommBase.PortStatus status = IsPortAvailable(sPort);

            if (status != CommBase.PortStatus.Available)
            {
                InError = true;
                if (status == CommBase.PortStatus.NotExisting)
                    StatusText = ResourceText.GetString("COMPortNotExist");
                else
                    StatusText = ResourceText.GetString("COMUnableToOpen");
            }
            else
            {
                try
                {
                    if (!Open())
                    {
                        StatusText = ResourceText.GetString("COMUnableToOpen");
                        InError = true;
                    }

                }
                catch (CommPortException)
                {
                    StatusText = ResourceText.GetString("COMUnableToOpen");
                    InError = true;
                }

            }
        }
    }

    /// <summary>
    /// Closes the port, then disposes the spacing timer and clears the field, so the next received
    /// byte creates a fresh timer.
    /// </summary>
    public virtual void Start()
    {
        Close();

        var timer = SpacingTimer;
        if (timer != null)
        {
            timer.Dispose();
            SpacingTimer = null;
        }
    }

    /// <summary>
    /// Online can throw CommPortException; that is reported as not running instead of being passed
    /// on.
    /// </summary>
    public virtual bool IsRunning()
    {
        bool running;
        try
        {
            running = this.Online;
        }
        catch (CommPortException)
        {
            return false;
        }
        return running;
    }

    /// <summary>
    /// Closes with the old settings, stores the new configuration and reopens; CommSettings reads
    /// Config, so the new values apply on this open.
    /// </summary>
    public virtual void Configure(CTechnostringInterfaceConfig config)
    {
        Start();
        this.Config = config;
        SetActive(false);
    }


    public virtual string ConnectionStatus
    {
        get { return StatusText; }
    }

    public virtual bool IconError
    {
        get { return InError; }
    }

    public virtual bool IconStop
    {
        get { return false; }
    }

    /// <summary>
    /// Builds the port parameters from Config; for example PortNr 3 at 9600 baud gives port "COM3:"
    /// and baudRate 9600.
    /// </summary>
    protected override CommBaseSettings CommSettings()
    {
        CommBaseSettings settings = new CommBaseSettings();

        int portnr = this.Config.PortNr;
        settings.port = $"COM{portnr.ToString()}:";
        settings.baudRate = this.Config.Baudrate;
        settings.dataBits = this.Config.DataBits;
        settings.stopBits = this.Config.StopBits;
        settings.parity = this.Config.Parity;
        return settings;
    }

    protected override bool AfterOpen()
    {
        this.StatusText = ResourceText.GetString("COMConnected");
        this.InError = false;
        return true;
    }

    /// <summary>
    /// The error flag separates an ordinary close from one caused by a read error, and only the
    /// latter marks the icon as failed.
    /// </summary>
    protected override void BeforeClose(bool error)
    {
        if (!error)
        {
            this.StatusText = ResourceText.GetString("COMDisconnected");
        }
        else
        {
            this.StatusText = ResourceText.GetString("COMDisconnectedReadError");
            this.InError = true;
        }
    }

    protected override void OnRxChar(byte ch)
    {
        // deliver each received character to the protocol layer;
        // with character spacing enabled (re)start the timer that sends the terminator
        Monitor.Enter(SyncLock);
        try
        {
            // Worked timing with spacing on: bytes at 0, 100 and 200 ms each restart the 500 ms
            // timer, so the terminator follows once, at 700 ms.
            CharBuffer[0] = ch;
            Receiver.textToPda(CharBuffer, 0, 1, false, false);

            if (this.Config.CharacterSpacing)
            {
                if (this.SpacingTimer != null)
                {
                    int spacingMs = ComPortConnection.CharacterSpacingMs;
                    // A period of -1 makes the timer one-shot, so each byte only moves the single
                    // pending timeout.
                    this.SpacingTimer.Change(spacingMs, -1);
                }
                else
                {
                    int spacingMs = ComPortConnection.CharacterSpacingMs;
                    this.SpacingTimer = new System.Threading.Timer(new System.Threading.TimerCallback(this.OnSpacingTimeout), null, spacingMs, -1);
                }
            }
            
        }
        finally
        {
            Monitor.Exit(SyncLock);
        }

    }

    // Send terminator to protocol layer after no data has been recieved for 500ms
    protected void OnSpacingTimeout(object state)
    {
        Monitor.Enter(SyncLock);
        try
        {
            // The timer disposes itself and the field is cleared, so the else branch in OnRxChar
            // creates a new one for the next byte.
            System.Threading.Timer timer = this.SpacingTimer;
            if (timer != null)
            {
                timer.Dispose();
            }
            this.SpacingTimer = null;
            // The configured terminator is cast to one byte and fed through the same path as a
            // received character.
            this.CharBuffer[0] = (byte)this.Config.Terminator;
            this.Receiver.textToPda(this.CharBuffer, 0, 1, false, false);
        }
        finally
        {
            Monitor.Exit(this.SyncLock);
        }
    }
    /// <summary>
    /// Static, so all serial connections share one quiet interval.
    /// </summary>
    protected static int CharacterSpacingMs = 500;
}

#endregion



#region OPCServer

internal partial class OpcDaConnection : IInterfaceController
{
    #region Fields

    protected TechnostringReceiver Receiver;
    protected string StatusText;
    protected bool InError;
    protected COPCTechnoSettings OpcSettings;        
    protected OpcServer Server;
    protected RefreshGroup Group;
    protected string ItemName;
    /// <summary>
    /// Element of an array value that OnRefresh delivers; -1 means none, and then an array value
    /// (other than char[]) is dropped.
    /// </summary>
    protected int ItemIndex;
    protected int ItemArrayIndex;
    protected bool IsConnected;
    protected bool IsStopping;
    /// <summary>
    /// IsEnabled means started by SetActive and is what IsRunning reports; IsConnected means the
    /// server and group are up. While enabled but not connected, the timer keeps reconnecting.
    /// </summary>
    protected bool IsEnabled;
    protected System.Threading.Timer RetryTimer;
    protected object SyncLock;
    #endregion        

    //ctor
    public OpcDaConnection(TechnostringReceiver server, CTechnostringInterfaceConfig config)
    {
        this.Receiver = server;
        this.IsConnected = false;
        this.Server = null;
        this.Group = null;
        this.ItemName = null;
        this.ItemIndex = -1;
        StatusText = ResourceText.GetString("COMDisconnected");
        this.OpcSettings = config.OPCSettings;
        ParseItemTag();
        SyncLock = new object();
        // The timer stays idle until SetActive arms it.
        RetryTimer = new System.Threading.Timer(CheckServerStatus, null, Timeout.Infinite, Timeout.Infinite);
        IsEnabled = false;
    }

    #region IInterfaceController implementation

    /// <summary>
    /// With isContinue the server is connected at once and the first check follows after 10 s.
    /// Otherwise the first check, after 1 s, does the connecting. A failed connect leaves IsEnabled
    /// true, so the 10 s checks keep retrying.
    /// </summary>
    public virtual void SetActive(bool isContinue)
    {
        if (!IsRunning())
        {
            InError = false;
            if (isContinue)
            {
                ConnectToServer();
            }
            IsEnabled = true;
            int dueTime;
            if (!isContinue)
            {
                dueTime = 1000;
            }
            else
            {
                dueTime = 10000;
            }
            RetryTimer.Change(dueTime, Timeout.Infinite);
        }
    }

    /// <summary>
    /// A full stop: Disconnect(false) clears IsEnabled, cancels the timer and disconnects from the
    /// server.
    /// </summary>
    public virtual void Start()
    {
        Disconnect(false);
    }
    
    public virtual bool IsRunning()
    {
        return IsEnabled;
    }

    /// <summary>
    /// Stops, then takes the new settings and re-splits the item tag before restarting, so
    /// OnRefresh and ConnectToServer use the new name and index.
    /// </summary>
    public virtual void Configure(CTechnostringInterfaceConfig config)
    {
        Start();
        OpcSettings = config.OPCSettings;
        ParseItemTag();
        SetActive(false);
    }


    public virtual string ConnectionStatus
    {
        get { return StatusText; }
    }

    public virtual bool IconError
    {
        get { return InError; }
    }

    public virtual bool IconStop
    {
        get { return false; }
    }
    #endregion

    #region OPC Methods


    // convert OPC item tag into OPC item name and array size (optional)
    protected void ParseItemTag()
    {
        string optitemtag = OpcSettings.OPCItemTag;

        if (optitemtag.EndsWith("_]"))
        {
            int pos = optitemtag.LastIndexOf('[');
            this.ItemName = optitemtag.Substring(0, pos);
            try
            {
                string tempstr = optitemtag.Substring(pos + 1, optitemtag.Length - 3 - pos);
                this.ItemIndex = Int32.Parse(tempstr);
            }
            catch (Exception)
            {
                this.ItemIndex = -1;
            }
        }
        else
        {
            this.ItemName = optitemtag;
            this.ItemIndex = -1;
        }
    }

    /// <summary>
    /// Connects to the OPC server, then creates a refresh group holding the item. Any failure
    /// records the status and drops the server. On success it subscribes to the shutdown notice and
    /// sets IsConnected, which is what CheckServerStatus looks at.
    /// </summary>
    protected void ConnectToServer()
    {
        OPC.Common.Host host = null;

        // are server id or item tag not set ?
        if (string.Compare(OpcSettings.OPCServerId, string.Empty) == 0
            || string.Compare(ItemName, string.Empty) == 0)
        {
            // Nothing to connect to: returns without a status change, and IsConnected stays false,
            // so the timer tries again every 10 s.
            return;
        }

        try
        {
            this.Server = new OpcServer();
            int err;
            // A plain local connect is used only without a user name and on a name that IsLocal
            // accepts (empty, "localhost", this machine's name or a loopback address); otherwise a
            // Host with domain and credentials is used.
            if (OpcSettings.UserName.Length == 0 && MachineHelper.IsLocal(OpcSettings.ComputerName))
            {
                err = this.Server.Connect(OpcSettings.OPCServerId);
            }

            else
            {
                host = new OPC.Common.Host();
                host.Domain = OpcSettings.DomainName;
                host.HostName = OpcSettings.ComputerName;
                host.UserName = OpcSettings.UserName;
                host.Password = OpcSettings.Password;

                err = this.Server.Connect(host, OpcSettings.OPCServerId);
            }

            if (HRESULTS.Failed(err))
            {
                StatusText = ResourceText.GetFormatted3("OPCConnectFailed", OpcSettings.OPCServerId, OpcSettings.ComputerName, OpcResultText.resultToString(err));
                InError = true;
                return;
            }

          
        }
        catch (Exception anyexc)
        {
            this.Server = null;
            StatusText = ResourceText.GetFormatted3("OPCConnectFailed", OpcSettings.OPCServerId, OpcSettings.ComputerName, OpcResultText.resultToString(anyexc.Message));
            InError = true;
            return;
        }

        try
        {

            // open read group
            Group = new RefreshGroup(Server, 500, new RefreshEventHandler(OnRefresh));
            // add read item
            int result = Group.Add(ItemName);

            if (HRESULTS.Failed(result))
            {
                StatusText = ResourceText.GetFormatted2("OPCItemError", this.ItemName, OpcResultText.resultToString(result));
                InError = true;
                this.Group = null;
                // The server link is closed again, so a later retry starts from a fresh OpcServer.
                this.Server.Disconnect();
                this.Server = null;
                return;
            }

            // close connection if server is shut down
            this.Server.ShutdownRequested += new ShutdownRequestEventHandler(this.OnShutdownRequested);

            // everything seems to be ok
            InError = false;
            this.IsConnected = true;
            StatusText = ResourceText.GetString("COMConnected");
            qualeliaLogger.DebugFormat("OPC technostring {0} is connected to the OPC server", Receiver.cti.Name);
        }
        catch (Exception anyEx)
        {
            StatusText = anyEx.Message;
            InError = true;

            try
            {
                this.Group = null;
                this.Server.Disconnect();
            }
            catch (Exception) { }
            this.Server = null;
        }
    }
    
    /// <summary>
    /// With connectionLost true, IsEnabled and the timer are kept so the next check reconnects,
    /// Server.Disconnect is skipped, and InError is set. With false it is a full stop without
    /// error. The group is released before the server in both cases.
    /// </summary>
    protected void Disconnect(bool connectionLost)
    {
        qualeliaLogger.DebugFormat("OPC technostring {0}: stopping", Receiver.cti.Name);
        try
        {
            using (new LockScope(SyncLock))
            {
                if (!connectionLost)
                {
                    IsEnabled = false;
                    RetryTimer.Change(Timeout.Infinite, Timeout.Infinite);
                }

                this.IsConnected = false;
                object objgroup = this.Group;
                if (objgroup != null)
                {
                    // The group is disposed only if it implements IDisposable; either way the
                    // reference is dropped.
                    System.IDisposable idisposable = objgroup as System.IDisposable;
                    if (idisposable != null)
                        idisposable.Dispose();
                    this.Group = null;
                }

                if (this.Server != null)
                {
                    // A new delegate with the same target and method removes the handler added in
                    // ConnectToServer, so a reconnect does not receive duplicate shutdown calls.
                    this.Server.ShutdownRequested -= new ShutdownRequestEventHandler(this.OnShutdownRequested);

                    if (!connectionLost)
                    {
                        this.Server.Disconnect();
                        this.Server = null;
                    }
                    else
                    {
                        this.Server = null;
                    };
                }

                this.StatusText = ResourceText.GetString("COMDisconnected");
                this.InError = connectionLost;
            }

        }
        catch (Exception)
        {
            this.Group = null;
            this.Server = null;
        }
        qualeliaLogger.DebugFormat("OPC technostring {0} is stopped", Receiver.cti.Name);
    }

    /// <summary>
    /// The server has announced its shutdown, so the link is treated as lost; the timer stays
    /// running and reconnects later.
    /// </summary>
    protected void OnShutdownRequested(object obj, ShutdownRequestEventArgs args)
    {
        Disconnect(true);
        qualeliaLogger.Log(Level.Exception, ResourceText.GetFormatted1("OPCConnectionLost", OpcSettings.OPCServerId));
    }

    // check every 10 secs. if OPC server is still running
    // if connection is lost try to reconnect. if connection is empty connect
    protected void CheckServerStatus(object objects)
    {
        using (new LockScope(SyncLock))
        {
            if (this.RetryTimer != null && this.IsEnabled)
            {
                if (IsConnected)
                {
                    //check if OPC server is still running
                    try
                    {
                        OPCDA.SrvStatus pOPCServerStatus;
                        if (HRESULTS.Failed(this.Server.GetStatus(out pOPCServerStatus)))
                            Disconnect(true);
                    }
                    catch (Exception)
                    {
                        Disconnect(true);
                    }

                    // if connection lost (to the last known OPC server status) -> write status to log file.
                    if (!IsConnected)
                    {
                        string text = ResourceText.GetFormatted1("OPCConnectionLost", OpcSettings.OPCServerId);
                        StatusText = text;
                        qualeliaLogger.Log(Level.Exception, text);
                    }
                }
                else
                {
                    // not connected: try to (re)connect
                    ConnectToServer();
                    if (IsConnected)
                        qualeliaLogger.Log(Level.Info, ResourceText.GetFormatted1("OPCReconnected", OpcSettings.OPCServerId));
                }

                // Start may have disabled the connection meanwhile; then the timer is not rearmed.
                if (this.IsEnabled)
                {
                    System.Threading.Timer timer = this.RetryTimer;
                    if (timer != null)
                        timer.Change(10000, Timeout.Infinite);
                }
            }
        }
    }
    #endregion
}
    #endregion

#region FileReader

/// <summary>
/// Treats a file as a mailbox: about once a second the file is read whole, handed to the receiver
/// and deleted. For a UNC path with a user name, the share is connected with those credentials
/// first.
/// </summary>
internal class TextFileConnection : IInterfaceController
{
    #region Fields
    protected TechnostringReceiver Receiver;
    protected string StatusText;
    protected bool InError;
    protected string FileName;
    protected string UserName;
    protected string Password;
    protected byte[] ReadBuffer;
    protected bool Started;
    protected bool DecodeAsText;
    protected System.Threading.Timer PollTimer;
    #endregion

    public TextFileConnection(TechnostringReceiver server, CTechnostringInterfaceConfig config)
    {
        this.Receiver = server;
        this.FileName = config.FileName;
        this.UserName = config.OPCSettings.UserName;
        this.Password = config.OPCSettings.Password;
        // The configuration's CharacterSpacing flag selects decoding as text; the share
        // credentials come from the OPC settings.
        this.DecodeAsText = config.CharacterSpacing;
        // Files up to 20000 bytes reuse this buffer; larger ones get a buffer of their own length.
        this.ReadBuffer = new byte[20000];
        this.PollTimer = new System.Threading.Timer(new System.Threading.TimerCallback(this.PollFile), null, -1, -1);
        this.Started = false;
        this.StatusText = ResourceText.GetString("TextFileStopped");
    }

    #region Implement IInterfaceController

    /// <summary>
    /// Starts polling even when the share connection fails. The failure is shown, and PollFile
    /// retries the share every second while the directory cannot be reached. The first poll comes
    /// after 10 ms.
    /// </summary>
    public virtual void SetActive(bool isContinue)
    {
        if (!this.Started)
        {
            this.InError = false;
            this.Started = true;
            this.StatusText = ResourceText.GetFormatted1("TextFileRunning", this.FileName);
            try
            {
                // The literal is two backslashes, the UNC prefix; Path.GetPathRoot gives its
                // "\\server\share" part.
                if (this.FileName.StartsWith("\\\\") && !String.IsNullOrEmpty(this.UserName))
                {
                    int nErrorCode = Shares.ConnectToComputer(Path.GetPathRoot(this.FileName), this.UserName, this.Password);
                    if (nErrorCode != 0)
                        throw new System.ComponentModel.Win32Exception(nErrorCode);
                }
            }
            catch (Exception anyEx)
            {
                this.StatusText = anyEx.Message;
                this.InError = true;
            }
            this.PollTimer.Change(10, Timeout.Infinite);
        }

    }

    /// <summary>
    /// Stops polling and disconnects the share. Errors while disconnecting are ignored so the stop
    /// always completes.
    /// </summary>
    public virtual void Start()
    {
        this.PollTimer.Change(Timeout.Infinite, Timeout.Infinite);
        this.Started = false;
        this.StatusText = ResourceText.GetString("TextFileStopped");
        try
        {
            if (this.FileName.StartsWith("\\\\") && !String.IsNullOrEmpty(this.UserName))
                Shares.DisconnectFromComputer(Path.GetPathRoot(this.FileName), false);
        }
        catch (Exception)
        {
        }
    }

    public virtual bool IsRunning()
    {
        return this.Started;
    }

    public virtual void Configure(CTechnostringInterfaceConfig config)
    {
        Start();
        FileName = config.FileName;
        UserName = config.OPCSettings.UserName;
        Password = config.OPCSettings.Password;
        DecodeAsText = config.CharacterSpacing;
        SetActive(false);
    }

    public virtual string ConnectionStatus
    {
        get { return StatusText; }
    }

    public virtual bool IconError
    {
        get { return InError; }
    }

    public virtual bool IconStop
    {
        get { return false; }
    }
    #endregion

    /// <summary>
    /// Callback function that reads the file about every second, passes its content
    /// to the protocol layer and deletes it
    /// </summary>
    /// <param name="param"></param>
    protected void PollFile(Object param)
    {
        // Opening with FileShare.None fails while another process still holds the file. That
        // exception is swallowed and the file is tried again a second later. A file read as empty
        // is not deleted and is reopened on every poll.
        string path = FileName;

        try
        {
            if (path.StartsWith("\\\\") && !string.IsNullOrEmpty(this.UserName) && !Directory.Exists(Path.GetDirectoryName(path)))
            {
                //Connect to computer containing the file
                int error = Shares.ConnectToComputer(Path.GetPathRoot(path), UserName, Password);

                //Sometimes the file does not exist because the comuter is not visible in the network yet (restart)
                //Then wait one second and try again
                if (error != 0)
                    throw new System.ComponentModel.Win32Exception(error);
            }

            // Reaching here clears an earlier share error, because the share or directory is
            // available again.
            InError = false;
            StatusText = ResourceText.GetFormatted1("TextFileRunning", this.FileName);


            if (System.IO.File.Exists(path))
            {
                System.IO.FileStream stream1 = null;
                try
                {
                    stream1 = System.IO.File.Open(path, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.None);

                    // For example a 30000-byte file gets a new 30000-byte array, while a 5000-byte
                    // file uses ReadBuffer and only its first 5000 bytes are passed on.
                    byte[] fileBuffer = stream1.Length > ReadBuffer.Length ? new byte[(int)stream1.Length] : ReadBuffer;
                    int rBytes = 0;
                    int nRead;
                    while (rBytes < fileBuffer.Length && (nRead = stream1.Read(fileBuffer, rBytes, fileBuffer.Length - rBytes)) > 0)
                        rBytes += nRead;

                    if (rBytes > 0)
                    {
                        if (DecodeAsText)
                        {
                            // Text mode decodes with the receiver's Codec; byte mode passes the
                            // raw bytes with the third flag set.
                            string sMessage = Receiver.Codec.GetString(fileBuffer, 0, rBytes);
                            Receiver.textToPda(sMessage, false);
                        }
                        else
                        {
                            Receiver.textToPda(fileBuffer, 0, rBytes, true, false);
                        }
                    }
                    // Closed before deleting because the exclusive handle would block the delete.
                    stream1.Close();
                    if (rBytes > 0)
                    {
                        System.IO.File.Delete(path);
                    }
                }
                catch (Exception)
                {
                    ;
                }
                
            }
        }
        catch (Exception anyEx)
        {
            StatusText = anyEx.Message;
            InError = true;
        }

        // Rearmed only while started, so after Start a poll already running does not schedule
        // another.
        if (Started)
            PollTimer.Change(1000, Timeout.Infinite);

    }
}

#endregion

#region LocalPADT


internal partial class BoardMemoryConnection : IInterfaceController
{

    #region Fields
    protected TechnostringReceiver Receiver;
    protected string StatusText;
    protected bool InError;
    protected byte[] ReadBuffer;
    protected int BoardIndex;
    protected int CounterOffset;
    /// <summary>
    /// Starts at 0 and is reset to 0 by SetActive, so a board whose counter already reads 0
    /// delivers nothing until it changes, while any other value delivers the current data on the
    /// first poll.
    /// </summary>
    protected short LastCounter;
    protected int DataOffset;
    protected int DataLength;
    /// <summary>
    /// A value of 1 swaps each byte pair of the data before decoding; an odd last byte stays in
    /// place.
    /// </summary>
    protected int SwapMode;
    protected bool Started;
    protected Encoding TextEncoding;
    protected System.Threading.Timer PollTimer;
    protected object SyncLock;

    #endregion

    public BoardMemoryConnection(TechnostringReceiver server, CTechnostringInterfaceConfig config)
    {
        this.Receiver = server;
        BoardIndex = config.BoardIndex;
        CounterOffset = config.CounterOffset;
        DataOffset = config.DataOffset;
        DataLength = config.DataLength;
        SwapMode = config.SwapMode;
        // Caps a read at 10000 bytes: DataLength 12000 reads only the first 10000.
        ReadBuffer = new byte[10000];
        SyncLock = new object();
        // Data bytes are decoded with the Windows-1252 code page, up to the first zero byte.
        TextEncoding = System.Text.Encoding.GetEncoding(1252);
        // Idle until SetActive arms it for 100 ms; PADTtimer then rearms itself every 100 ms while
        // started.
        PollTimer = new System.Threading.Timer(PADTtimer, null, Timeout.Infinite, Timeout.Infinite);
        Started = false;
        StatusText = ResourceText.GetString("TextFileStopped");
    }
    #region IInterfaceController implementation


    /// <summary>
    /// Taking SyncLock waits for a running PADTtimer to finish; with Started false, a tick already
    /// queued returns without rearming.
    /// </summary>
    public virtual void Start()
    {
        using (new LockScope(SyncLock))
        {
            PollTimer.Change(Timeout.Infinite, Timeout.Infinite);
            Started = false;

            StatusText = ResourceText.GetString("TextFileStopped");
        }
    }

    public virtual bool IsRunning()
    {
        return Started;
    }

    /// <summary>
    /// The new offsets take effect on the restart, and SetActive resets LastCounter, so a non-zero
    /// counter delivers the data once again.
    /// </summary>
    public virtual void Configure(CTechnostringInterfaceConfig config)
    {
        Start();
        BoardIndex = config.BoardIndex;
        CounterOffset = config.CounterOffset;
        DataLength = config.DataLength;
        DataOffset = config.DataOffset;
        SwapMode = config.SwapMode;
        SetActive(false);
    }

    public virtual string ConnectionStatus
    {
        get { return StatusText; }
    }

    public virtual bool IconError
    {
        get { return InError; }
    }

    public virtual bool IconStop
    {
        get { return false; }
    }

    #endregion
}
#endregion
