/*
 * Keeps one TCP connection to a CPU that announced itself by multicast. ConnectFromMulticast takes
 * the address, port and starting receive sequence from the multicast message and then starts
 * discovery. Discovery responses fill in the signal descriptors until none has interface type
 * None. Two fixed-size unmanaged buffers (NativeBlock2, NativeRegion) are read by byte offset.
 * Callers reset and fill the request and response lists, then poll PollRequestState, which sends
 * requests and processes the frame that HandleResponseFrame copied. Stopping is confirmed when a
 * response with id 223344 arrives or after a 100-second timeout.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;

using qualelia;
// Handles connection with one CPU via TCP/IP

unsafe class NativeBlock2 : IDisposable
{
    /// <summary>
    /// Allocates a fixed 1080-byte unmanaged block that this object owns until Dispose;
    /// AllocHGlobal does not zero the memory.
    /// </summary>
    public NativeBlock2()
    {
        m_ptr = (MulticastMessage*)Marshal.AllocHGlobal(1080);
    }

    #region IDisposable Members

    void Destroy()
    {
        // Freeing and then nulling the pointer makes a second Dispose a no-op instead of a double
        // free.
        if (m_ptr != null)
        {
            Marshal.FreeHGlobal((IntPtr)m_ptr);
            m_ptr = null;
        }
    }

    void Release()
    {
        if (m_ptr != null)
        {
            Marshal.FreeHGlobal((IntPtr)m_ptr);
            m_ptr = null;
        }
    }

    protected virtual void Dispose13(bool bDisposing)
    {
        if (bDisposing)
        {
            Release();
        }
        else
        {
            Destroy();
        }
    }

    public void Dispose()
    {
        this.Dispose13(true);
        System.GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Returns the raw pointer without copying; it is null after Dispose, so callers must not keep
    /// it beyond the owner's lifetime.
    /// </summary>
    public static MulticastMessage* ReadHandle(NativeBlock2 W)
    {
        return W.m_ptr;
    }
    public static MulticastMessage* ReadBlock(NativeBlock2 W)
    {
        return W.m_ptr;
    }

    #endregion

    MulticastMessage* m_ptr;
}
unsafe class NativeRegion : IDisposable
{
    public NativeRegion()
    {
        // Allocates a fixed 60-byte unmanaged block; discovery code reads the int at byte offset
        // 16 of it to match responses.
        m_ptr = (DiscoveryRequest*)Marshal.AllocHGlobal(60);
    }

    #region IDisposable Members

    void Destroy()
    {
        // Nulling after the free keeps repeated disposal harmless.
        if (m_ptr != null)
        {
            Marshal.FreeHGlobal((IntPtr)m_ptr);
            m_ptr = null;
        }
    }

    void Release()
    {
        if (m_ptr != null)
        {
            Marshal.FreeHGlobal((IntPtr)m_ptr);
            m_ptr = null;
        }
    }

    protected virtual void Dispose14(bool bDisposing)
    {
        if (bDisposing)
        {
            Release();
        }
        else
        {
            Destroy();
        }
    }

    public void Dispose()
    {
        this.Dispose14(true);
        System.GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Hands out the raw pointer; it becomes null once the region is disposed.
    /// </summary>
    public static DiscoveryRequest* ReadHandle(NativeRegion W)
    {
        return W.m_ptr;
    }
    public static DiscoveryRequest* ReadRegion(NativeRegion W)
    {
        return W.m_ptr;
    }

    #endregion

    DiscoveryRequest* m_ptr;
}
partial class CpuConnection2 : IDisposable
{
    protected static int defaultSeed = 1;

    /// <summary>
    /// Source of the server clock used to time out stop and request responses.
    /// </summary>
    protected AdvRequestHandler manager;
    protected string cpuName;
    protected bool isConnected;
    protected bool isDiscoveryDone;
    protected bool isEnabled;
    protected int cpuId;
    protected DateTime lastActivity;
    protected Socket socket;
    protected CMmcMessageDiag diagnostics;
    /// <summary>
    /// Last sequence number handed out by NextSendSequence; reset to 0 on each connect, so the
    /// first value sent is 1.
    /// </summary>
    protected uint sendSequence;
    /// <summary>
    /// Seeded from the multicast message on connect and advanced by ValidateRecvSequence for each
    /// received message.
    /// </summary>
    protected uint recvSequence;
    /// <summary>
    /// HasStopped reads the int at byte offset 108 of this block to decide whether a stop is still
    /// outstanding.
    /// </summary>
    protected readonly NativeBlock2 nativeBlock;
    protected List<SignalDescriptor2> signals;
    protected readonly NativeRegion nativeRegion;
    protected bool isDiscovering;
    protected DateTime discoveryStartedAt;
    /// <summary>
    /// Position in signals of the descriptor the next discovery response applies to; it advances
    /// even when the CPU reports an error.
    /// </summary>
    protected int discoveryIndex;
    protected DateTime idleSince;
    protected List<SignalEntry2> requestSignals;
    protected List<SignalEntry2> responseSignals;
    /// <summary>
    /// Counts request and response signals together, so it equals the combined length of both lists
    /// after AddSignal calls.
    /// </summary>
    protected int requestedSignalCount;
    protected bool stopAcked;
    protected bool stopPending;
    protected DateTime requestSentAt;
    /// <summary>
    /// Holds 223344 while a stop is outstanding; otherwise it is compared with the id of each
    /// incoming response frame.
    /// </summary>
    protected int lastRequestId;
    protected int retryCount;
    /// <summary>
    /// Managed copy of the pending response; HandleResponseFrame refuses a new frame while this is
    /// still non-null.
    /// </summary>
    protected byte[] responseFrame;
    protected PriorityLevel requestState;
    protected int globalErrorCode;

    public String Name { get { return cpuName; } }

    public bool IsConnected { get { return isConnected; } }

    public bool IsInitialized { get { return isDiscoveryDone; } }

    public bool IsEnabled { get { return isEnabled; } }
    
    public bool HasRequestedSignals { get { return requestedSignalCount > 0; } } 

    public DateTime LastMulticastReceived { get { return lastActivity; } }

    /// <summary>
    /// Enabled and disabled CPUs use the same precedence: discovered, then IsIdle, then connected.
    /// For example, a disabled CPU that is connected and not yet discovered, with IsIdle false,
    /// reports ConnectedInactive.
    /// </summary>
    public qualelia.HPCiCPUStatusEnum CpuStatus
    {
        get
        {
            if (isEnabled)
            {
                if (isDiscoveryDone)
                    return HPCiCPUStatusEnum.Ready;
                if (IsIdle())
                    return HPCiCPUStatusEnum.Discovering;

                return isConnected ? HPCiCPUStatusEnum.Connected : HPCiCPUStatusEnum.Disconnected;
            }
            if (isDiscoveryDone)
                return HPCiCPUStatusEnum.ReadyInactive;
            if (IsIdle())
                return HPCiCPUStatusEnum.DiscoveringInactive;

            return isConnected ? HPCiCPUStatusEnum.ConnectedInactive : HPCiCPUStatusEnum.DisconnectedInactive;
        }
    }

    public int CpuId { get { return cpuId; } }

    /// <summary>
    /// An existing connection is torn down first, and the stop is sent to the CPU. The IP is read
    /// as a null-terminated string at byte offset 56 and the port as an unsigned 16-bit value at
    /// offset 88. On any failure the socket is closed and Disconnect(true, null) only resets the
    /// state fields.
    /// </summary>
    public unsafe void ConnectFromMulticast(MulticastMessage* MChdr)
    {
        if (isConnected)
        {
            AppLog2.Error("Received multicast message for CPU {0} although it was already connected via TCP/IP --> Reconnect", cpuName);
            // The exception is only constructed and passed on; its constructor logs it.
            Disconnect(false, new CpuException2("XPAdvMulticastReceivedForConnectedCpu", cpuName));
        }

        string ip_adr = new string((sbyte*)MChdr + 56);
        int port = *(ushort*)((byte*)MChdr + 88);

        try
        {
            socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            socket.Connect(new IPEndPoint(System.Net.IPAddress.Parse(ip_adr), port));
            socket.SetSocketOption(
                SocketOptionLevel.Tcp,
                SocketOptionName.Debug,
                1);
            
            isConnected = true;
            
            diagnostics = new CMmcMessageDiag();
            sendSequence = 0;
            // Seeds the receive counter from the int at offset 8, so the next message is expected
            // to carry that value plus one.
            recvSequence = (uint)(*(int*)((byte*)MChdr + 8));
            stopPending = false;

            AppLog2.Info("Connected to CPU {0} at {1} {2}", cpuName, ip_adr, port.ToString());

            // Discovery starts right away from the same multicast message that triggered the
            // connect.
            HandleDiscoveryMessage(MChdr);                        
        }
        catch (Exception e)
        {
            AppLog2.Error("Connecting to CPU {0} at {1} {2} failed : {3}", cpuName, ip_adr, port.ToString(), e.Message);
            if (socket != null)
                socket.Close();
            Disconnect(true, null);
        }
    }

    /// <summary>
    /// With checkInternalState false and an open socket, a stop is sent, then a 50 ms pause runs
    /// before shutdown, and the socket is closed in finally even if stopping fails. With true, the
    /// socket is left untouched: callers close it themselves before calling. In both cases the
    /// connection and discovery fields are reset.
    /// </summary>
    public void Disconnect(bool checkInternalState, CpuException2 serverException)
    {
        if (!checkInternalState
            && socket != null)
        {
            try
            {
                StopOnCPU();
                Thread.Sleep(50);
                socket.Shutdown(SocketShutdown.Both);
                AppLog2.Info("Disconnected from CPU {0}", cpuName);
            }
            catch (Exception e)
            {
                AppLog2.Error("Disconnected from CPU {0} failed : {1}", cpuName, e.Message);
            }
            finally
            {
                socket.Close();
            }
        }

        isConnected = false;
        isDiscoveryDone = false;
        // Clearing the descriptors forces a full rediscovery after reconnecting; the request and
        // response lists are kept.
        signals.Clear();
        socket = null;
        stopPending = false;
    }

    public unsafe void Send(byte[] sendData)
    {
        // Once a failed send has called Disconnect, socket is null and later sends are silently
        // skipped.
        if (socket != null)
        {
            try
            {
                socket.Send(sendData);
                ++diagnostics.SendCount;
            }
            catch (Exception e)
            {
                AppLog2.Error("Sending message failed on CPU {0} : {1}", cpuName, e.Message);
                socket.Close();
                Disconnect(true, new CpuException2("XPAdvSendMessageFailed", cpuName, e.Message));
            }
        }
    }

    /// <summary>
    /// Returns true once discovery is complete. While fewer discovery messages have been counted
    /// than there are signals, it returns false. After that it returns true as soon as any signal
    /// has a type other than None. Example: three signals with DiscCount 2 gives false, whatever
    /// their types.
    /// </summary>
    public bool IsIdle()
    {
        if (isDiscoveryDone)
            return true;
        if (diagnostics.DiscCount < signals.Count)
            return false;
        for (int i = 0; i < signals.Count; i++)
        {
            if (signals[i].SignalType.GetInterfaceType() != ResultCode.None)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Returns false only while the CPU is connected, the stop is not acked, and either stopPending
    /// is set or the int at block offset 108 is non-zero. Even then it returns true if
    /// lastRequestId is not 223344 or if more than 100 seconds have passed since requestSentAt.
    /// </summary>
    public unsafe bool HasStopped()
    {
        if (!stopAcked && isConnected)
        {
            if (stopPending || *(int*)((byte*)NativeBlock2.ReadBlock(nativeBlock) + 108) != 0)
            {
                if (lastRequestId != 223344)
                {
                    AppLog2.Error("Sync problem: Incorrect last request ID ({0}) when checking if CPU {1} has stopped --> we assume that CPU is stopped", lastRequestId.ToString(), cpuName);
                    return true;
                }
                TimeSpan elapsed = manager.CurrentTime() - requestSentAt;
                if (elapsed.TotalSeconds > 100d)
                {
                    AppLog2.Error("No stop response message received from {0} after {1}s", cpuName, elapsed.TotalSeconds.ToString());
                    return true;
                }
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// A disconnected CPU reports Highest (failed). The default state starts a cycle: it resets the
    /// retry count and id, sends the first request and moves to Normal. In Normal, a stored frame
    /// is processed; on success the next request is sent until lastRequestId reaches
    /// requestedSignalCount, then the state becomes High. A failed frame gives Highest. With no
    /// frame after 100 seconds, the state becomes Highest with error 200. Other states are returned
    /// unchanged.
    /// </summary>
    public PriorityLevel PollRequestState()
    {
        if (!isConnected)
            return PriorityLevel.Highest;

        PriorityLevel state = requestState;
        if (state != default(PriorityLevel))
        {
            if (state == PriorityLevel.Normal)
            {
                byte[] frame = responseFrame;
                if (frame != null)
                {
                    if (ProcessResponse(frame))
                    {
                        if (lastRequestId < requestedSignalCount)
                            SendNextRequest();
                        else
                            requestState = PriorityLevel.High;
                    }
                    else
                        requestState = PriorityLevel.Highest;
                }
                else
                {
                    TimeSpan elapsed = manager.CurrentTime() - requestSentAt;
                    if (elapsed.TotalSeconds > 100d)
                    {
                        AppLog2.Error("No request response message received from {0} after {1}s", cpuName, elapsed.TotalSeconds.ToString());
                        requestState = PriorityLevel.Highest;
                        globalErrorCode = 200;
                    }
                }
            }
        }
        else
        {
            retryCount = 0;
            lastRequestId = 0;
            SendNextRequest();
            requestState = PriorityLevel.Normal;
        }
        return requestState;
    }

    /// <summary>
    /// Must run before AddSignal calls for a new data source, since the counter and both lists
    /// would otherwise keep old entries.
    /// </summary>
    public void ResetRequests()
    {
        requestedSignalCount = 0;
        requestState = PriorityLevel.Low;
        globalErrorCode = 0;
        requestSignals.Clear();
        responseSignals.Clear();
    }

    public void AddSignal(SignalEntry2 signal, bool isResponse)
    {
        if (isResponse)
            responseSignals.Add(signal);
        else
            requestSignals.Add(signal);
        ++requestedSignalCount;
    }

    public int CountSignals()
    {
        return signals.Count;
    }

    /// <summary>
    /// If the CPU is not both connected and discovered, every request and response signal is marked
    /// TempDisabled. Otherwise only entries whose error code is non-zero are marked.
    /// </summary>
    public void DisableInvalidSignals()
    {
        bool disableAll = !(isConnected && isDiscoveryDone);
        for (int pass = 0; pass < 2; pass++)
        {
            List<SignalEntry2> list = pass == 0 ? requestSignals : responseSignals;
            for (int i = 0; i < list.Count; i++)
            {
                if (disableAll || list[i].GetErrorCode() != 0)
                    (list[i] as AnalogChannel2).TempDisabled = true;
            }
        }
    }

    public CHPCiCPURequestInfo BuildRequestInfo()
    {
        CHPCiCPURequestInfo info = new CHPCiCPURequestInfo();
        info.FullName = cpuName;
        // An error code of 0 means no global error, which is reported as an empty string.
        info.GlobalError = globalErrorCode == 0 ? string.Empty : SignalSourceItem.GetErrorText(globalErrorCode);

        switch (requestState)
        {
            // Reports the first unmet precondition in order: no signals, then not connected, then
            // not discovered.
            case PriorityLevel.Low:
                if (requestedSignalCount <= 0)
                    info.RequestStatus = HPCiRequestStatusEnum.NoSignals;
                else if (!isConnected)
                    info.RequestStatus = HPCiRequestStatusEnum.NotConnected;
                else if (!isDiscoveryDone)
                    info.RequestStatus = HPCiRequestStatusEnum.NotDiscovered;
                else
                    info.RequestStatus = HPCiRequestStatusEnum.Ready;
                break;
            case PriorityLevel.Normal:
                info.RequestStatus = HPCiRequestStatusEnum.Running;
                break;
            case PriorityLevel.High:
                info.RequestStatus = HPCiRequestStatusEnum.Finished;
                break;
            case PriorityLevel.Highest:
                info.RequestStatus = HPCiRequestStatusEnum.Failed;
                // Builds one "name : error text" line for each request or response signal with a
                // non-zero error code.
                List<string> errors = new List<string>();
                for (int pass = 0; pass < 2; pass++)
                {
                    List<SignalEntry2> list = pass == 0 ? requestSignals : responseSignals;
                    for (int i = 0; i < list.Count; i++)
                    {
                        SignalEntry2 entry = list[i];
                        if (entry.GetErrorCode() != 0)
                            errors.Add(string.Format("{0} : {1}", ((HistoryVariable)entry).GetName(), SignalSourceItem.GetErrorText(entry.GetErrorCode())));
                    }
                }
                info.SignalErrors = errors.ToArray();
                break;
        }
        return info;
    }

    /// <summary>
    /// Keeps sequence numbers within 1..0x7FFF. After 0x7FFF the next call returns 1, and 0 is
    /// never returned.
    /// </summary>
    protected uint NextSendSequence()
    {
        uint ret = sendSequence + 1u;
        sendSequence = ret;
        if (ret > 0x7FFF /* end of range in XPAdv */)
            sendSequence = 1;
        return sendSequence;
    }

    /// <summary>
    /// Each received message counts once and advances the expected number, wrapping to 1 after
    /// 0x7FFF. On a mismatch it resyncs to the received number and returns true. Example:
    /// recvSequence 5 and a message numbered 9 gives an expected value of 6, so SeqErrors is
    /// incremented, recvSequence becomes 9 and the method returns true.
    /// </summary>
    protected bool ValidateRecvSequence(uint responseMsgSeqNo)
    {
        ++diagnostics.RecvCount;
        ++recvSequence;
        if (recvSequence > 0x7FFF /* end of range in XPAdv */)
            recvSequence = 1;
        if (recvSequence != responseMsgSeqNo)
        {
            ++diagnostics.SeqErrors;
            recvSequence = responseMsgSeqNo;
            return true;
        }
        return false;
    }

    /// <summary>
    /// The index is in/out: the search starts at *index, and on a hit the index is set past the
    /// found descriptor so the next call continues from there. When no descriptor with a type other
    /// than None is left, the method throws.
    /// </summary>
    protected unsafe SignalDescriptor2 FindNextSignal(int* index)
    {
        for (int i = *index; i < signals.Count; i++)
        {
            SignalDescriptor2 signal = signals[i];
            if (signal.SignalType.GetInterfaceType() != ResultCode.None)
            {
                *index = i + 1;
                return signal;
            }
        }
        throw new CpuException2("XPAdvErrorNotEnoughSpaceToMapSignals", cpuName);
    }

    protected unsafe void HandleDiscoveryResponse(DiscoveryResponse* pinfo)
    {
        // A response is accepted only while a discovery is outstanding and its int at offset 16
        // equals the one at the same offset in the request region.
        if (isDiscovering && *(int*)((byte*)pinfo + 16) == *(int*)((byte*)NativeRegion.ReadRegion(nativeRegion) + 16))
        {
            // A response that arrives after all descriptors have been handled is dropped.
            if (discoveryIndex >= signals.Count)
                return;
            SignalDescriptor2 pcsi = signals[discoveryIndex];
            // The int at offset 20 is the status, where 0 means success; only then is the int at
            // offset 24 applied according to the descriptor's discovery kind.
            uint errorCode = (uint)(*(int*)((byte*)pinfo + 20));
            if (errorCode == 0)
            {
                switch (pcsi.DiscoveryKind)
                {
                    case DiscoveryType.DataForm:
                        SetDataFormParameter(pcsi, *(int*)((byte*)pinfo + 24));
                        break;
                    case DiscoveryType.MeasurementInfo:
                        SetMeasurementOffsetParameter(pcsi, *(int*)((byte*)pinfo + 24));
                        break;
                }
            }
            else
                AppLog2.Error("Discovery of interface {0} on CPU {1} returned error {2}", discoveryIndex.ToString(), cpuName, errorCode.ToString());

            // Discovery counts as done only when no descriptor still has interface type None.
            bool done = true;
            for (int i = 0; i < signals.Count; ++i)
                if (signals[i].SignalType.GetInterfaceType() == ResultCode.None)
                {
                    done = false;
                    break;
                }
            isDiscoveryDone = done;
            ++discoveryIndex;
            // Clearing the flag allows the next discovery request and makes further responses to
            // this one ignored.
            isDiscovering = false;
        }
    }

    // returns the number of bytes whose 32 bit words continue the running counter starting at reserved
    protected unsafe int CountMatchingWords(byte* dataBuffer, int reserved, int count, bool isEncoder)
    {
        int* dataBytes;
        int Index;
        int bytes2parse = 0;
        dataBytes = (int*)dataBuffer;
        // count arrives in bytes and is turned into whole 32-bit words, so 1 to 3 trailing bytes
        // are never examined.
        count /= 4;
        if (isEncoder == true)
        {
            for (Index = 0; Index < count; Index++)
            {
                // Encoder data is compared after swapping byte order; other data is compared as
                // stored. Example: with reserved 10 and words 10, 11, 13, the scan stops at the
                // third word and returns 8.
                if (CrcHelper.SwapBytes(*dataBytes) == reserved)
                {
                    bytes2parse = bytes2parse + 4;
                    dataBytes = (int*)((byte*)dataBytes + 4);
                    reserved++;
                }
                else
                {
                    break;
                }
            }
        }
        else
        {
            for (Index = 0; Index < count; Index++)
            {
                if (*dataBytes == reserved)
                {
                    bytes2parse = bytes2parse + 4;
                    dataBytes = (int*)((byte*)dataBytes + 4);
                    reserved++;
                }
                else
                {
                    break;
                }
            }
        }

        return bytes2parse;
    }

    protected unsafe void HandleResponseFrame(ResponseFrame* mcmsg_ptr)
    {
        // The request id is the int at offset 16; 223344 marks the response to the stop request.
        uint id = (uint)(*(int*)((byte*)mcmsg_ptr + 16));
        if (id == 223344u)
        {
            AppLog2.Info("Received stop message response from {0}", cpuName);
            stopAcked = true;
            stopPending = false;
        }
        else if ((int)id != lastRequestId)
            AppLog2.Error("Received unexpected request response frame (received id={0} <-> expected id={1}) from {2}", ((int)id).ToString(), lastRequestId.ToString(), cpuName);
        else if (responseFrame != null)
            AppLog2.Error("Received request response frame from {0} when previous response hasn't been handled yet", cpuName);
        else
        {
            // The first int of the frame is taken as its total length in bytes, and the whole
            // frame including the header is copied into managed memory before the native buffer
            // can be reused.
            int bufSize = *(int*)mcmsg_ptr;
            byte[] buffer = new byte[bufSize];
            IntPtr ptr = new IntPtr(mcmsg_ptr);
            Marshal.Copy(ptr, buffer, 0, bufSize);
            responseFrame = buffer;
        }            
    }

    protected int CompareSignals(SignalEntry2 sii1, SignalEntry2 sii2)
    {
        // Orders by order key, then by channel Id when the keys are equal.
        int comp = sii1.GetOrderKey().CompareTo(sii2.GetOrderKey());
        if (comp == 0)
        {
            SignalId id2 = ((AnalogChannel2)sii2).Id;
            SignalId id1 = ((AnalogChannel2)sii1).Id;
            return id1.CompareTo(id2);
        }
        return comp;
    }

    public void Tick()
    {
    }

    #region IDisposable Members

    /// <summary>
    /// try/finally makes sure the block is freed even if freeing the region throws.
    /// </summary>
    protected virtual void Dispose12(bool bDisposing)
    {
        if (bDisposing)
        {
            try
            {
                nativeRegion.Dispose();
            }
            finally
            {
                nativeBlock.Dispose();
            }
        }
    }

    public void Dispose()
    {
        this.Dispose12(true);
        System.GC.SuppressFinalize(this);
    }

    #endregion
}

partial class CpuException2 : ServerException
{
    /// <summary>
    /// Every constructor logs at construction time, so an error is logged even when the exception
    /// is only passed along rather than thrown.
    /// </summary>
    public CpuException2(string message, object arg1, object arg2) : base(message, arg1, arg2)
    {
        this.LogError();
    }

    public CpuException2(string message, object arg) : base(message, arg)
    {
        this.LogError();
    }

    public CpuException2(string message) : base(message)
    {
        this.LogError();
    }
}

partial class CpuComparer : IComparer<CpuConnection2>
{
    public CpuComparer()
    {
    }
}
