/*
 * Tracks the links held in m_modules, exchanging data with each link through its raw shared
 * memory. It turns the reports found there into channel errors, log entries and a status for a
 * remote client. The recvReport methods compare two 64-bit words in a report area; when they
 * differ, they walk the module's channels by bitmask, add error text and throw CancelledException.
 * HandleError marks the state fatal and, in the waiting mode, blocks until Continue signals a
 * client choice or the deadline passes. It then aborts, rethrows, or updates the failed channels.
 * BuildRequestInfo reads the same state to describe it to the client.
 */
using System;
using System.Text;
using System.Runtime;
using System.Runtime.InteropServices;
using System.Threading;
using System.Timers;
using qualelia;
using qualelia.IoConfiguration;

using Timer = System.Timers.Timer;

internal partial class SdcReportManager
{
    /// <summary>
    /// Passed to copyLinkInits by doCentralReport, where it selects the S_ or P_ marker.
    /// </summary>
    private bool _InitThreadRunning;
    /// <summary>
    /// When the wait in HandleError runs out, true continues by disabling failed channels and false
    /// aborts.
    /// </summary>
    private bool m_autoDisable;
    /// <summary>
    /// Chooses the logger type and the name used in messages.
    /// </summary>
    private bool m_isTdc;
    private ISignalLog m_eventLog;
    /// <summary>
    /// Starts as an empty array, so it is not null after construction. Each entry supplies a link
    /// with shared memory and its channel nodes.
    /// </summary>
    private SdcLink[] m_modules;
    /// <summary>
    /// Set from the client in Continue. HandleError replaces the default value, and also replaces
    /// the value when the wait times out.
    /// </summary>
    private TriggerEdge m_continueMode;
    /// <summary>
    /// Set by Continue and consumed by the wait in HandleError. As an auto-reset event, each Set
    /// releases a single wait.
    /// </summary>
    private AutoResetEvent m_forceDisableReceived;
    /// <summary>
    /// End of the waiting period, compared against m_fobEvent time in BuildRequestInfo and
    /// HandleError.
    /// </summary>
    private DateTime m_deadline;
    private TimestampedSample m_fobEvent;
    /// <summary>
    /// NoError after construction and Fatal once HandleError runs; its integer value picks the
    /// status text.
    /// </summary>
    private ErrorCategory m_state;
    private int m_errorBreakTimeout;
    private object m_continueModeLock;
    private bool m_killBgtRestart;
    private bool m_foundBgtRestart;
    private bool m_periodicRestartPending;
    /// <summary>
    /// One-shot timer of 1000 ms, started only by CheckRestartFlags when a periodic restart is
    /// pending.
    /// </summary>
    private Timer m_periodicRestartTimer;
    /// <summary>
    /// Index 0 holds "?" as the fallback for out-of-range modes.
    /// </summary>
    private static string[] s_channelModes;
    private static string[] s_channelStatus;

    #region construction
    public SdcReportManager(bool isTdc)
    {
        m_isTdc = isTdc;

        // TDC mode installs a diagnostic logger on the factory host, and the other mode installs a
        // protocol logger on the shared host instance. In both cases m_eventLog is the installed
        // logger.
        if(isTdc)
        {
            m_eventLog = new DiagnosticLogger();
            ((LoggerHost)LoggerHostFactory.GetHost()).Logger = m_eventLog;
        }
        else
        {
            m_eventLog = new ProtocolLogger();
            LoggerHost.GetInstance().Logger = m_eventLog;
        }

        _InitThreadRunning = false;
        m_autoDisable = false;

        m_errorBreakTimeout = 10;
        m_state = ErrorCategory.NoError;

        m_modules = new SdcLink[]{};

        m_continueModeLock = new object();

        m_forceDisableReceived = new AutoResetEvent(false);

        m_fobEvent = new TimestampedSample();

        m_killBgtRestart = false;
        m_foundBgtRestart = false;

        // AutoReset false fires Elapsed once per Start, and Enabled false keeps the timer idle
        // until CheckRestartFlags starts it.
        m_periodicRestartTimer = new Timer(1000);
        m_periodicRestartTimer.Enabled = false;
        m_periodicRestartTimer.AutoReset = false;

        m_periodicRestartTimer.Elapsed += new ElapsedEventHandler(PeriodicRestartTimerElapsed);
    }

    static SdcReportManager()
    {
        // There are five mode texts: index 0 is "?" and indexes 1 to 4 come from resources. There
        // are nine status texts, indexes 0 to 8, all from resources.
        s_channelModes = new string[5];
        s_channelModes[0] = "?";
        for (int ii = 1; ii < s_channelModes.Length; ii++)
        {
            s_channelModes[ii] = ResourceText.GetString("StrSDChannelMode" + ii.ToString());
        }

        s_channelStatus = new string[9];
        for (int ii = 0; ii < s_channelStatus.Length; ii++)
        {
            s_channelStatus[ii] = ResourceText.GetString("StrSDChannelStatus" + ii.ToString());
        }
    }
    #endregion //construction


    #region Connection / ContinueMode / Errors
    /// <summary>
    /// write all neccessary information to shared memory
    /// </summary>
    public unsafe void ResetLinkBuffers()
    {
        // Only links with mapped memory and a nonzero word at offset 660 are reset; other links
        // are left untouched.
        foreach(SdcLink module in m_modules)                                                  // iterate over connected modules
        {
            ISDCInterfaceLink sdcLink = module.Link;    // the link the shared memory belongs to
            byte* shMem = (byte*)sdcLink.GetMemory();

            if( shMem != null && *(ushort*)(shMem + 660) != 0 )                                // are there modules connected to this link?
            {
                // The software version is compared as a string, so "V610" uses the first layout
                // and "V510" the second. Both layouts clear 50 entries spaced 1024 bytes apart,
                // starting 65541 or 65553 bytes in. After either layout, the same four header
                // words are set.
                if(sdcLink.SoftwareVersion.CompareTo("V600") >= 0)
                {
                    byte* TimeEntry = shMem + 65541;
                    // Counts 50 down to 1, one entry per pass; negative indexes write bytes before
                    // the entry pointer.
                    for (uint ii = 50; ii > 0; ii--)
                    {
                        TimeEntry[-1] = 0;
                        TimeEntry[0] = 0;
                        *(short*)(TimeEntry - 5) = 8;
                        TimeEntry[1] = 0;
                        TimeEntry[2] = 0;
                        *(short*)(TimeEntry + 5) = 10;
                        TimeEntry[4] = 0;
                        TimeEntry[3] = 1;

                        TimeEntry += 1024;
                    }
                }
                else
                {
                    byte* TimeEntry = shMem + 65553;
                    // The do-while with a predecrement runs exactly 50 passes, the same count as
                    // the other layout.
                    uint ii = 50;
                    do
                    {
                        TimeEntry[-1] = 0;
                        TimeEntry[0] = 0;
                        TimeEntry[1] = 0;
                        TimeEntry[2] = 0;
                        *(short*)(TimeEntry - 17) = 4;

                        TimeEntry += 1024;
                    }
                    while (--ii != 0);
                }

                *(long*)(shMem + 1288) = 1125899906842623L;
                *(short*)(shMem + 1280) = 50;
                *(short*)(shMem + 642) = 10;
                *(short*)(shMem + 514) = 8;
            }
        }
    }

    /// <summary>
    /// Fill the status into a CSDCRequestInfo instance
    /// </summary>
    public qualelia.CSDCRequestInfo BuildRequestInfo()
    {
        // Create the instace to fill out the information in
        qualelia.CSDCRequestInfo requestInfo = new qualelia.CSDCRequestInfo();

        // The remaining time is clamped at zero. A deadline 20 seconds after the current time
        // gives 20, and a past deadline gives 0.
        DateTime current = m_fobEvent.CurrentDateTime;
        TimeSpan remainingTime = m_deadline - current;
        requestInfo.SecondsRemaining = Math.Max(0, (int)remainingTime.TotalSeconds);
        
        requestInfo.AllOk = (m_state == ErrorCategory.NoError);
        requestInfo.GlobalError = (m_state == ErrorCategory.Fatal);
        requestInfo.AutoDisable = m_autoDisable;
        // The integer value of m_state selects the status resource, so each ErrorCategory value
        // needs a matching text.
        requestInfo.Status = ResourceText.GetString("StrSDCStatus" + ((int)m_state).ToString());

        // Node trees are built only in the fatal state; otherwise the client gets status fields
        // without nodes.
        if (m_modules != null && requestInfo.GlobalError)
        {
            string linkText = ResourceText.GetString("StrLink");

            for (int ii = 0; ii < m_modules.Length; ii++)
            {
                qualelia.CSDCRequestInfo.SDCNode sdcNode = null;
                SdcLink module = m_modules[ii];
                                    
                // Is the module valid?
                if(!module.IsEnabled)
                {
                    // A disabled module always gets a node that includes its description, even
                    // when none of its channels has a message.
                    ChannelInfo channelInfo = (module.Link as SdcDevice).GetChannelInfo();
                    uint timerIndentifier = channelInfo.GetIdentification();
                    sdcNode = new qualelia.CSDCRequestInfo.SDCNode(string.Format("{0} {1} : {2}", linkText, timerIndentifier.ToString(), module.Description), 0);
                }

                for (int jj = 0; jj < module.Nodes.Count; jj++)
                {
                    qualelia.CSDCRequestInfo.SDCNode channelNode = ((SdcChannelBase)module.Nodes[jj]).Node;
                    if(channelNode != null)
                    {
                        qualelia.CSDCRequestInfo.SDCNode childNode = channelNode;

                        // if this is the first node for this module create "module" node
                        if(sdcNode == null)
                        {
                            // An enabled module gets a node only when its first channel message
                            // appears, so modules without messages are left out.
                            ChannelInfo channelInfo = (module.Link as SdcDevice).GetChannelInfo();
                            uint timerIndentifier = channelInfo.GetIdentification();
                            sdcNode = new qualelia.CSDCRequestInfo.SDCNode(string.Format("{0} {1}", linkText, timerIndentifier.ToString()), 0);
                        }

                        // add the message node to the module node
                        sdcNode.Children.Add(childNode);
                    }
                }

                // The module node is added once, after all its channel messages are attached.
                if( sdcNode != null)
                {
                    requestInfo.Nodes.Add(sdcNode);
                }
            }
        }

        return requestInfo;
    }

    /// <summary>
    /// the  continue mode from the server changed
    /// </summary>
    public void Continue(ContinueModeEnum continueMode)
    {
        // The enum value is cast across directly, so both enums must keep matching values. Setting
        // the event wakes a HandleError that is waiting.
        m_continueMode = (TriggerEdge)continueMode;
        m_forceDisableReceived.Set();
    }


    public void ReportError(IMessageSink currentThread, Exception exc)
    {
        // Disables the reporting thread only in the waiting mode and only when the thread allows
        // it; otherwise nothing happens here.
        if( m_continueMode == TriggerEdge.Falling && currentThread != null && currentThread.CanDisable() )
        {
            currentThread.DisableWithMessage(exc.Message);
        }
    }

    public bool QueueAddressbook(qualelia.CFCCreateAddressbookArgs args)
    {
        // A null argument is refused without queuing. Otherwise the result tells whether the
        // thread pool accepted the work item.
        if (args == null)
            return false;
        
        return ThreadPool.QueueUserWorkItem(new WaitCallback(this.createAddressbookThreadFunc), args);
    }

    public void CheckRestartFlags()
    {
        // Nothing happens unless m_killBgtRestart is set. A detected restart takes precedence and
        // throws with a 100-second delay attached. Otherwise, a pending periodic restart starts
        // the one-shot timer and clears the flag, so the timer starts once per request.
        if (m_killBgtRestart)
        {
            if (m_foundBgtRestart)
            {
                string reasonText;
                if (m_isTdc)
                    reasonText = "TDC";
                else
                    reasonText = "Simadyn-D";

                CancelledException restartEx = new CancelledException(false, m_eventLog, "ErrBgtRestartDetected", reasonText);
                TimeSpan delay = TimeSpan.FromSeconds(100);
                TimeBounds.Attach(restartEx, delay);
                throw restartEx;
            }

            if (m_periodicRestartPending)
            {
                m_periodicRestartTimer.Start();
                m_periodicRestartPending = false;
            }
        }
    }

    public void StopTimer()
    {
        m_periodicRestartTimer.Stop();
    }

    private SdcLink FindModule(int identification)
    {
        // Linear search by link identification; returns null when no module matches.
        for (int ii = 0; ii < m_modules.Length; ii++)
        {
            ChannelInfo channelInfo = (m_modules[ii].Link as SdcDevice).GetChannelInfo();
            if ((int)channelInfo.GetIdentification() == identification)
            {
                return m_modules[ii];
            }
        }
        return null;
    }
    #endregion //Connection / ContinueMode

    // -------------------------------------------------------------------------
    // Channel

    /// <summary>
    /// doCentralReport
    /// </summary>
    private unsafe void doCentralReport(IMessageSink currentThread)
    {
        // Without a thread, only the message is skipped; the memory writes and the wait still
        // happen.
        if(currentThread != null)
        {
            string reasonText;
            if (m_isTdc)
                reasonText = "TDC";
            else
                reasonText = "Simadyn-D";

            currentThread.AddMessage(qualelia.qualeliaMessageType.Information, ResourceText.GetFormatted1("FobSDCentralReport", reasonText));                
        }


        for(int iii = 0; iii < m_modules.Length; iii++)                                    // iterate over the modules
        {
            SdcLink module = m_modules[iii];

            // Disabled modules are only marked as changed. Enabled modules get the link names
            // copied into the area 768 bytes into their memory. Then the 64-bit word at offset 8
            // and the 16-bit word at the start of that area are zeroed.
            if(!module.IsEnabled)
            {
                module.HasChanged = true;
            }
            else
            {
                ISDCInterfaceLink sdcLink = module.Link;       // the link the shared memory belongs to
                byte* central = (byte*)sdcLink.GetMemory() + 768;

                copyLinkInits(central, sdcLink, _InitThreadRunning);
                *(long*)(central + 8) = 0;
                *(short*)central = 0;
            }
        }

        // wait some time
        m_eventLog.LogInfo("---- Doing central report");
        waitAsyncTimeout(4, 10);
    }

    /// <summary>
    /// Marks the state fatal, then settles the continue mode. In the waiting mode it blocks for the
    /// time left until the deadline or until Continue is called. A timeout or a passed deadline
    /// picks disable when m_autoDisable is set, and abort otherwise. For example, with the deadline
    /// 5 s away, no client answer and m_autoDisable false, the result is abort and an
    /// AbortException. An abort choice outside the waiting mode rethrows the original exception.
    /// Otherwise, every channel of a disabled module and every channel with errors is updated, and
    /// false is returned.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    private bool HandleError(Exception exc)
    {
        m_state = ErrorCategory.Fatal;

        // determine what to do next
        switch (m_continueMode)
        {
            case TriggerEdge.Falling:
            {
                TimeSpan remainingTime = m_deadline - m_fobEvent.CurrentDateTime; // wait for state change
                int millis = (int)remainingTime.TotalMilliseconds;
                // A deadline that has already passed gives zero or negative millis and skips the
                // wait entirely.
                if (millis <= 0 || !m_forceDisableReceived.WaitOne(millis, true))
                {
                    m_continueMode = m_autoDisable ? TriggerEdge.Rising : TriggerEdge.Both; // waitonerror is over, go on       
                }

                // Also reached when Continue chose abort during the wait.
                if(m_continueMode == TriggerEdge.Both)
                {
                    throw new AbortException();
                }
                break;
            }
            default:
            {
                // Only the unset mode is replaced; any other value set by Continue is kept.
                if(m_continueMode == default(TriggerEdge))
                    m_continueMode = m_autoDisable ? TriggerEdge.Rising : TriggerEdge.Both;
                break;
            }
        }

        if (m_continueMode == TriggerEdge.Both)
        {
            throw exc;
        }

        if (m_continueMode != TriggerEdge.Rising)
        {
            m_eventLog.LogInfo("in HandleError : Client state was not Abort or DisableInvalidAndContinue but {0}", ((int)m_continueMode).ToString());
        }

        // Channels are updated with a kill flag of true unless the exception is a
        // CancelledException, which supplies its own value.
        bool killBgt = true;
        CancelledException detEx = exc as CancelledException;
        if (detEx != null)
        {
            killBgt = detEx.forceKillBgt;
        }

        for(int ii = 0; ii < m_modules.Length; ii++)                                  // iterate over the modules
        {
            SdcLink module = m_modules[ii];
            bool moduleDisabled = !module.IsEnabled;

            for (int jj = 0; jj < m_modules[ii].Nodes.Count; jj++)
            {
                SdcChannelBase mask = ((SdcChannelBase)m_modules[ii].Nodes[jj]);
                
                if(moduleDisabled ||  mask.HasErrors ) 
                {
                    mask.Update(killBgt);
                }
            }
        }

        return false;
    }



    /// <summary>
    ///  privat method to copy the information from the this side into the shared memory
    /// </summary>
    private unsafe void copyLinkInits(void *deviceSdcInfo, ISDCInterfaceLink link, bool localSideBgt)
    {
        // Strings are written at fixed offsets with fixed lengths of 6, 6, 4 and 6 characters. The
        // 2-character marker at offset 238 is S_ when the local init flag is true and P_ when it
        // is false.
        NativeHelpers.CopyString((sbyte*)deviceSdcInfo + 208, link.BgtName, 6);
        NativeHelpers.CopyString((sbyte*)deviceSdcInfo + 214, link.OwnName, 6);
        NativeHelpers.CopyString((sbyte*)deviceSdcInfo + 220, link.SoftwareVersion, 4);
        NativeHelpers.CopyString((sbyte*)deviceSdcInfo + 224, link.PartnerName, 6);

        if( localSideBgt == true )
            NativeHelpers.CopyString((sbyte*)deviceSdcInfo + 238, "S_", 2);
        else
            NativeHelpers.CopyString((sbyte*)deviceSdcInfo + 238, "P_", 2);
    }


    /// <summary>
    /// ask the tdc for the addressbook
    /// </summary>
    /// <returns>count of available qualeliaLink cards for this link</returns>
    private unsafe int doCenReq_Adbr(void* shMem, int connectTimeout)
    {
        // Writes the request header, then polls every 100 ms until the high byte of the word at
        // offset 516 is all ones. It then returns the word at offset 2180 as the count if the
        // words at 2150 and 2128 are 0 and 1, and throws otherwise. The loop runs while the
        // counter is at most connectTimeout*10, so a timeout of 3 gives 31 polls, about 3.1
        // seconds, before the timeout exception.
        byte* mem = (byte*)shMem;

        // configure the addressbook request
        NativeHelpers.CopyString((sbyte*)shMem + 0x810, "ADRB_PDA", 8);
        *(short*)(mem + 2048) = 1;
        *(short*)(mem + 2050) = 0;
        *(short*)(mem + 644) = 40;
        *(short*)(mem + 516) = 80;

        int ii = 0;
        do
        {
            if ((*(ushort*)(mem + 516) & 0xff00) == 0xff00)
            {
                if (*(ushort*)(mem + 2150) == 0 && *(ushort*)(mem + 2128) == 1)
                {
                    return *(ushort*)(mem + 2180);
                }
                throw new CancelledException(false, m_eventLog, "ErrFobTDCAddressbookNotFound");
            }
            Thread.Sleep(100);
            ii++;
        }
        while (ii <= connectTimeout * 10);

        int timerError = 80;
        throw new CancelledException(false, m_eventLog, "ErrFOBSDPCICommandTimeout", timerError.ToString("X4"), connectTimeout.ToString());
    }


    /// <summary>
    /// Receive reports to central report inits
    /// </summary>
    private unsafe void recvReport_Central(void* this_shared_memory, SdcLink module)
    {
        // The area starts 768 bytes in. Equal 64-bit words at offsets 8 and 16 mean there is no
        // new report, and nothing is done.
        byte* fromRemoteType = (byte*)this_shared_memory + 768;
        if (*(long*)(fromRemoteType + 16) != *(long*)(fromRemoteType + 8))
        {
            bool foundErrorMask = false;
            ulong bitMask = (ulong)(*(long*)(fromRemoteType + 24));
            ushort* errorCodes = (ushort*)(fromRemoteType + 32);

            // look up for masks, which are relevant for this channel
            for (int mask_id = 0; mask_id < module.Nodes.Count; mask_id++)
            {
                SdcChannelBase mask = (SdcChannelBase)module.Nodes[mask_id];
                int channelNumber = mask.Index;
                // The bit is chosen by the channel's Index, but the error code is read by its
                // position in Nodes. For example, a channel with Index 3 at position 0 tests bit
                // value 8 and reads the first code.
                bool thereExistsAMaskBit = ((1L << channelNumber) & (long)bitMask) != 0;

                if (thereExistsAMaskBit)
                {
                    ushort errorValue = errorCodes[mask_id];

                    string errorText = ResourceText.GetFormatted1("ErrFobSDReportError", errorValue.ToString("X4"));
                    m_eventLog.LogError("{0} : {1}", mask.Name, errorText);
                    // Every flagged channel is logged, but only active channels get an error node
                    // and can cause the exception.
                    if (mask.IsActive())
                    {
                        mask.AddNode(errorText, false);
                        foundErrorMask = true;
                    }
                }
            }

            // throw exception now - the error channel masks are added by the exception
            if (foundErrorMask)
            {
                // Thrown once, after all flagged channels have been recorded.
                throw new CancelledException(true, m_eventLog, "ErrFobSDReportChannels");
            }
        }
    }
    /// <summary>
    /// Receive data reports for requests, which were send before
    /// </summary>
    private unsafe void recvReport_Request(void* this_shared_memory, SdcLink module)
    {
        // Same pattern as the central report, with the area at 1280. The word at offset 8 is also
        // kept as the acknowledge bitmask for the second pass below.
        byte* fromRemoteType = (byte*)this_shared_memory + 1280;
        ulong ackBitmask = (ulong)(*(long*)(fromRemoteType + 8));
        if (*(long*)(fromRemoteType + 16) != (long)ackBitmask)
        {
            bool foundErrorMask = false;
            ulong bitMask = (ulong)(*(long*)(fromRemoteType + 24));
            ushort* commandErrors = (ushort*)(fromRemoteType + 32);
            ushort* ackErrors = (ushort*)(fromRemoteType + 160);

            // look up for masks, which are relevant for this channel
            for (int mask_id = 0; mask_id < module.Nodes.Count; mask_id++)
            {
                SdcChannelBase mask = (SdcChannelBase)module.Nodes[mask_id];
                int channelNumber = mask.Index;
                bool thereExistsAMaskBit = ((1L << channelNumber) & (long)bitMask) != 0;

                if (thereExistsAMaskBit)
                {
                    ushort diagCommandError = commandErrors[mask_id]; // info to error in parameter transmission
                    ushort diagError = ackErrors[mask_id];            // acknowledge everything ok?  

                    string errorText;
                    // error in diagCommand
                    if (diagCommandError != 0x0000)
                    {
                        // A command error takes precedence over an acknowledge error. When both
                        // are zero, the unknown text is used with the value 0000.
                        errorText = ResourceText.GetFormatted1("ErrFobSDErrorDiagInfoCommand", diagCommandError.ToString("X4"));
                    }
                    // error in diag acknowledge?
                    else if (diagError != 0x0000)
                    {
                        errorText = ResourceText.GetFormatted1("ErrFobSDErrorDiagInfoAck", diagError.ToString("X4"));
                    }
                    else
                    {
                        errorText = ResourceText.GetFormatted1("ErrFobSDErrorUnknown", diagError.ToString("X4"));
                    }

                    m_eventLog.LogError("{0} : {1}", mask.Name, errorText);
                    if (mask.IsActive())
                    {
                        mask.AddNode(errorText, false);
                        foundErrorMask = true;
                    }
                }

            }

            // throw exception now - the error channel masks are added by the exception
            if (foundErrorMask)
            {
                throw new CancelledException(true, m_eventLog, "ErrFobSDRequest");
            }
        }

        // read out the user answer
        ulong finishedBitmask = (ulong)(*(long*)((byte*)this_shared_memory + 1800));
        // The finished bitmask and counter at offsets 1800 and 1792 are read and written back even
        // when no channel changes. These same words are offsets 8 and 0 of the area read by
        // recvReport_StartCommunication.
        short finishedCounter = *(short*)((byte*)this_shared_memory + 1792);
        bool newDataPresent = false;

        for (int mask_id = 0; mask_id < module.Nodes.Count; mask_id++)
        {
            // Every node of the module must be an SdcAcknowledgeChannel here, because the cast
            // throws for any other type.
            SdcAcknowledgeChannel mask = (SdcAcknowledgeChannel)module.Nodes[mask_id];
            int channelNumber = mask.Index;
            bool thereExistsAMaskBit = ((1L << channelNumber) & (long)ackBitmask) != 0;


            if (thereExistsAMaskBit)
            {
                // Each channel has a 160-byte answer slot starting at offset 6144; for example,
                // Index 2 reads from offset 6464. The results are ORed, so one new answer is
                // enough to set the flag.
                newDataPresent = mask.ProcessAck((byte*)this_shared_memory + channelNumber * 160 + 6144, m_eventLog) | newDataPresent;

                if (!mask.IsActive())     // if the mask is no longer needed
                {
                    // A channel that has become inactive clears its bit and lowers the counter by
                    // one; for example, Index 4 clears bit value 16.
                    finishedBitmask = finishedBitmask & ~(1UL << mask.Index);
                    finishedCounter = (short)(finishedCounter - 1);
                }
            }

        }

        *(long*)((byte*)this_shared_memory + 1800) = (long)finishedBitmask;
        *(short*)((byte*)this_shared_memory + 1792) = finishedCounter;

        if (newDataPresent)
        {
            // Thrown after the write-back, so the updated bitmask and counter stay in memory.
            throw new CancelledException(false, m_eventLog, "ErrFobSDRequest");
        }
    }

    /// <summary>
    /// Receive data reports for starting the data acquisition
    /// </summary>
    private unsafe void recvReport_StartCommunication(void* this_shared_memory, SdcLink module)
    {
        // Same check as the central report, for the area at 1792, with its own error texts and
        // exception key.
        byte* fromRemoteType = (byte*)this_shared_memory + 1792;
        if (*(long*)(fromRemoteType + 16) != *(long*)(fromRemoteType + 8))
        {
            bool foundErrorMask = false;
            ulong bitMask = (ulong)(*(long*)(fromRemoteType + 24));
            ushort* errorCodes = (ushort*)(fromRemoteType + 32);

            // look up for masks, which are relevant for this channel
            for (int mask_id = 0; mask_id < module.Nodes.Count; mask_id++)
            {
                SdcChannelBase mask = (SdcChannelBase)module.Nodes[mask_id];
                int channelNumber = mask.Index;
                bool thereExistsAMaskBit = ((1L << channelNumber) & (long)bitMask) != 0;

                if (thereExistsAMaskBit)
                {
                    ushort errorValue = errorCodes[mask_id];

                    string errorText = ResourceText.GetFormatted1("ErrFobSDDataError", errorValue.ToString("X4"));
                    m_eventLog.LogError("{0} : {1}", mask.Name, errorText);
                    if (mask.IsActive())
                    {
                        mask.AddNode(errorText, false);
                        foundErrorMask = true;
                    }
                }

            }

            if (foundErrorMask)
            {
                throw new CancelledException(true, m_eventLog, "ErrFobSDStartData");
            }
        }
    }

    private string getChannelModeString(int mode)
    {
        // Out-of-range values, including negatives, fall back to the "?" text at index 0.
        if (mode >= 0 && mode < s_channelModes.Length)
        {
            return s_channelModes[mode];
        }
        else
        {
            return s_channelModes[0];
        }
    }
    /// <summary>
    /// Returns Text for channel status
    /// </summary>
    private string getChannelStatusString(int status)
    {
        // Out-of-range values fall back to the text of status 0.
        if (status >= 0 && status < s_channelStatus.Length)
        {
            return s_channelStatus[status];
        }
        else
        {
            return s_channelStatus[0];
        }
    }

}
