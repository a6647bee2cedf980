/*
 * Sends Modbus queries over a serial port and reassembles incoming bytes into response frames, in
 * either ASCII or RTU framing as chosen by settings.IsAscii. SendFrame wraps a payload with an LRC
 * and hex text, or with a two-byte CRC, and sends it. OnRxChar collects received bytes in
 * receiveBuffer under lockObject. In ASCII mode a frame ends at CR LF. In RTU mode it ends when a
 * one-shot timer fires after responseTimeout of silence. A frame that passes its check is handed,
 * without checksum, to ProcessFrame, which forwards it to frameReceiver and counts it; failures
 * only bump the counters and status fields.
 */
using System;
using System.Threading;

internal class ModbusSerialComm : qualelia.Utility.CommBase
{
    protected ModbusSettings settings;
    /// <summary>
    /// Receives the checksum-stripped payload of every accepted frame through ProcessFrame.
    /// </summary>
    protected ChannelSequence frameReceiver;
    protected string statusMessage;
    protected bool hasError;

    // receive buffer
    protected byte[] receiveBuffer;
    /// <summary>
    /// Number of bytes stored in receiveBuffer: raw bytes including the CRC in RTU mode, or hex
    /// characters including the two LRC characters but not ':' or CR LF in ASCII mode; reset to 0
    /// after each accepted, rejected or overflowed frame.
    /// </summary>
    protected int frameLength;

    /// <summary>
    /// Guards receiveBuffer, frameLength and interFrameTimer, which OnRxChar and the timer callback
    /// touch from different threads.
    /// </summary>
    private object lockObject;

    /// <summary>
    /// Milliseconds of line silence after the last RTU byte that close a frame.
    /// </summary>
    protected int responseTimeout;
    protected System.Threading.Timer interFrameTimer;

    protected bool isFrameStarted;
    /// <summary>
    /// Set by CR and cleared by any stored character, so a frame only ends on an LF that directly
    /// follows a CR.
    /// </summary>
    protected bool isCrPending;

    /// <summary>
    /// The single LRC byte travels as two hex characters.
    /// </summary>
    const int lrcLength = 2;

    //counters
    protected uint frameCount;
    protected uint sentCount;
    protected uint errorCount;
    protected uint crcErrorCount;


    /// <summary>
    /// If any setup step throws, the partly built object is disposed and the exception rethrown.
    /// </summary>
    public ModbusSerialComm(ModbusSettings ma, ChannelSequence m)
    {
        try
        {
            settings = ma;
            frameReceiver = m;
            receiveBuffer = new byte[1024];
            lockObject = new object();
            statusMessage = ResourceText.GetString("COMDisconnected");
        }
        catch
        {
            Dispose();
            throw;
        }
    }

    #region open/close

    public bool OpenPort()
    {
        // Error state, counters and framing flags start fresh on every open, so counters describe
        // only the current connection.
        hasError = false;
        frameLength = 0;

        frameCount = 0;
        sentCount = 0;
        errorCount = 0;
        crcErrorCount = 0;
        isFrameStarted = false;
        isCrPending = false;

        // set framing time
        int rtuFraming = settings.RTUFraming;
        // Without a configured value the timeout is 40000 / baud ms, floored at 20; e.g. 9600 baud
        // gives 4, raised to 20, while 1200 baud gives 33.
        if (rtuFraming > 0)
            responseTimeout = rtuFraming;
        else
        {
            responseTimeout = Math.Max(20, 40000 / settings.ComSettings.baudRate);
        }

        // check the port availability
        PortStatus pStatus = IsPortAvailable(settings.ComSettings.port + ":");

        if (pStatus == PortStatus.Available)
        {
            try
            {
                // A false result from base.Open and a CommPortException are reported the same way,
                // as COMUnableToOpen.
                if (!base.Open())
                {
                    statusMessage = ResourceText.GetString("COMUnableToOpen");
                    hasError = true;
                }
            }
            catch (qualelia.Utility.CommPortException)
            {
                statusMessage = ResourceText.GetString("COMUnableToOpen");
                hasError = true;
            }
        }
        else
        {
            hasError = true;
            if (pStatus == PortStatus.DoesNotExist)
                statusMessage =  ResourceText.GetString("COMPortNotExist");
            else
                statusMessage =   ResourceText.GetString("COMUnableToOpen");
        }	


        // True only if no step above set hasError.
        return !hasError;
    }
    // reset PLC connection
    public void ClosePort()
    {
        base.Close();

        // The timer is read into a local before disposal, then the field is cleared so the next
        // RTU byte creates a fresh timer.
        System.Threading.Timer timer = interFrameTimer;
        if (timer != null)
        {
            timer.Dispose();
            interFrameTimer = null;
        }
    }


    /// <summary>
    /// Port name gets the same ':' suffix that OpenPort uses for the availability check.
    /// </summary>
    protected override qualelia.Utility.CommBase.CommBaseSettings CommSettings()
    {
        qualelia.Utility.CommBase.CommBaseSettings ret = new qualelia.Utility.CommBase.CommBaseSettings();

        ret.port = settings.ComSettings.port + ":";
        ret.baudRate = settings.ComSettings.baudRate;
        ret.dataBits = settings.ComSettings.dataBits;
        ret.stopBits = settings.ComSettings.stopBits;
        ret.parity = settings.ComSettings.parity;

        return ret;
    }



    protected override bool AfterOpen()
    {
        statusMessage = ResourceText.GetString("COMConnected");
        hasError = false;

        return true;
    }

    /// <summary>
    /// error selects the read-error message and marks the connection faulty; a normal close only
    /// updates the message.
    /// </summary>
    protected override void BeforeClose(bool error)
    {
        if (error)
        {
            statusMessage = ResourceText.GetString("COMDisconnectedReadError");
            hasError = true;
        }
        else
            statusMessage = ResourceText.GetString("COMDisconnected");
    }

    #endregion

    /// <summary>
    /// Reading Online can throw CommPortException, which is reported as offline instead of
    /// propagating.
    /// </summary>
    public bool CheckOnline()
    {
        bool ret;

        try
        {
            ret = Online;
        }
        catch(qualelia.Utility.CommPortException)
        {
            ret = false;
        }

        return ret;
    }


    public virtual string ErrorString
    {
        get { return statusMessage; }
    }


    /// <summary>
    /// True after a failed open or an error close, and cleared again by a successful AfterOpen.
    /// </summary>
    public virtual bool NoCommunication
    {
        get { return hasError; }
    }

    public uint ReceiveCounter
    {
        get { return frameCount; }
    }

    public uint SendCounter
    {
        get { return sentCount; }
    }

    public uint ErrorCounter
    {
        get { return errorCount; }
    }
    public uint CrcErrorCounter
    {
        get { return crcErrorCount; }
    }


    #region send/receive


    // send a query
    public void SendFrame(byte[] comBuffer)
    {

        byte[] sendbuffer;
        // ASCII layout is ':' then two hex characters per byte, then the LRC as two hex
        // characters, then CR LF.
        if (settings.IsAscii)
        {
            byte lrc = ModbusEncoder.ComputeLrc(comBuffer, comBuffer.Length);
            // Length is 1 + 2n + 2 + 2; e.g. a 6-byte query becomes 17 bytes, with the LRC written
            // at offset 13.
            sendbuffer = new byte[comBuffer.Length * 2 + 5];
            sendbuffer[0] = (byte)':';

            for (int i = 0, j = 1; i < comBuffer.Length; ++i, j += 2)
                ModbusEncoder.WriteHexByte(comBuffer[i], sendbuffer, j);

            ModbusEncoder.WriteHexByte(lrc, sendbuffer, comBuffer.Length * 2 + 1);
            sendbuffer[sendbuffer.Length - 2] = (byte)'\r';
            sendbuffer[sendbuffer.Length - 1] = (byte)'\n';
        }
        else
        {
            // RTU layout is the raw payload followed by the two CRC bytes in the order ComputeCrc
            // returns them.
            byte[] crc = ModbusEncoder.ComputeCrc(comBuffer, comBuffer.Length);
            int len = comBuffer.Length;
            sendbuffer = new byte[len + 2];
            Array.Copy(comBuffer, sendbuffer, len);

            sendbuffer[sendbuffer.Length - 2] = crc[0];
            sendbuffer[sendbuffer.Length - 1] = crc[1];
        }
        Send(sendbuffer);
        // Counts frames handed to Send, not confirmed transmissions.
        ++sentCount;
    }

    /// <summary>
    /// Timer callback marking the end of an RTU frame: after responseTimeout with no new byte, the
    /// buffered bytes are validated and dispatched.
    /// </summary>
    protected void OnInterFrameTimeout(object param)
    {
        // acquire lock on receive connection thread
        using (LockScope lockScope = new LockScope(lockObject))
        {
            // reset and dispose the timer
            System.Threading.Timer timer = interFrameTimer;
            if (timer != null)
                timer.Dispose();
            // Cleared under the lock so that the next received byte starts a new timer instead of
            // rescheduling the disposed one.
            interFrameTimer = null;

            // check message length
            int frameSize = frameLength;
            // Fewer than 4 bytes cannot hold at least two payload bytes plus the 2-byte CRC; the
            // bytes are dropped and counted as an error.
            if (frameSize < 4)
            {
                qualelia.Logging.qualeliaLogger.Log(qualelia.Logging.Level.Debug, "Modbus serial error: message too short");
                ++errorCount;
                frameLength = 0;
                return;
            }

            // check crc
            byte[] crc = ModbusEncoder.ComputeCrc(receiveBuffer, frameSize - 2);
            frameSize = frameLength;
            int index = frameSize - 2;
            byte[] buffer = receiveBuffer;
            // CRC is computed over everything but the last two bytes and compared with them; a
            // mismatch drops the frame and counts a CRC error.
            if (buffer[index] != crc[0] || buffer[frameSize - 1] != crc[1])
            {
                qualelia.Logging.qualeliaLogger.Log(qualelia.Logging.Level.Debug, "Modbus serial error: Incorrect CRC: message size=" + frameSize.ToString());
                ++crcErrorCount;
                frameLength = 0;
                return;
            }

            // Payload copy excludes the CRC, so frameLength can be reset and the shared buffer
            // reused by the receive thread.
            byte[] content = new byte[index];
            Array.Copy(buffer, content, content.Length);
            frameLength = 0;
            // release lock
            lockScope.Exit();
            // pass to application
            ProcessFrame(content);
        }
    }


    /// <summary>
    /// Called per received byte. ASCII mode runs a small state machine on ':', CR and LF; RTU mode
    /// stores every byte and restarts the silence timer.
    /// </summary>
    protected override void OnRxChar(byte c)
    {
        // acquire lock on receive connection thread
        using (LockScope lockScope = new LockScope(lockObject))
        {
            ModbusSettings connectionSettings = settings;
            if (connectionSettings.IsAscii)
            {
                // A ':' always starts a new frame; if one was already open, its partial content is
                // discarded and counted as an error.
                if (c == (byte)':')
                {
                    if (isFrameStarted)
                        ++errorCount;
                    frameLength = 0;
                    isFrameStarted = true;
                }
                else if (c == (byte)'\r')
                {
                    // CR is not stored; the frame ends only if LF comes next.
                    isCrPending = true;
                }
                else if (isCrPending && c == (byte)'\n')
                {
                    // message is over
                    isCrPending = false;
                    isFrameStarted = false;

                    // check message length
                    int length = frameLength;
                    // At least 6 characters are required, e.g. two payload bytes plus the LRC;
                    // shorter frames are dropped as errors.
                    if (length < 4 + lrcLength)
                    {
                        ++errorCount;
                        frameLength = 0;
                    }
                    else
                    {
                        // Each pair of hex characters yields one byte, and the last pair is the
                        // LRC; e.g. 10 characters give 5 bytes, of which 4 are payload.
                        byte[] content = new byte[length / 2 - 1];
                        for (int i = 0; i < content.Length; ++i)
                            content[i] = ModbusEncoder.ParseHexByte(receiveBuffer, i * 2);

                        // The transmitted LRC is read from the final two stored characters and
                        // compared with one recomputed over the decoded payload.
                        byte lrcCheck = ModbusEncoder.ParseHexByte(receiveBuffer, frameLength - lrcLength);
                        byte lrc = ModbusEncoder.ComputeLrc(content, content.Length);
                        if (lrc != lrcCheck)
                        {
                            qualelia.Logging.qualeliaLogger.Log(qualelia.Logging.Level.Debug, "Modbus serial error: LRC doesn't match");
                            ++crcErrorCount;
                            frameLength = 0;
                        }
                        else
                        {
                            // Valid ASCII frames are processed on a thread-pool thread, so the
                            // receive callback returns at once while still holding the lock.
                            this.frameLength = 0;
                            // pass to application
                            ThreadPool.UnsafeQueueUserWorkItem(new WaitCallback(this.ProcessFrame), content);
                        }
                    }
                }
                else if (isFrameStarted)
                {
                    isCrPending = false;
                    byte[] buffer = receiveBuffer;

                    // When all 1024 positions are full, the frame is dropped and isFrameStarted
                    // cleared, so later characters count as errors until the next ':'.
                    if (frameLength == buffer.Length)
                    {
                        qualelia.Logging.qualeliaLogger.DebugFormat("ERROR: Buffer overflow in Modbus COM port {0}", connectionSettings.ComSettings.port);
                        isFrameStarted = false;
                        ++errorCount;
                        frameLength = 0;
                    }
                    else
                    {
                        buffer[frameLength] = c;
                        ++frameLength;
                    }
                }
                else
                {
                    // Any character outside a frame, other than ':' or CR, is counted as an error
                    // and ignored.
                    ++errorCount;
                }
            }
            else
            {
                // usually the finishing condition is the timeout of modbus client,
                // but a CRC check also should be done
                byte[] buffer = receiveBuffer;
                // RTU overflow discards the collected bytes but keeps the timer running; following
                // bytes are stored from position 0 again.
                if (frameLength == buffer.Length)
                {
                    qualelia.Logging.qualeliaLogger.DebugFormat("ERROR: Buffer overflow in Modbus COM port {0}", connectionSettings.ComSettings.port);
                    ++errorCount;
                    frameLength = 0;
                }
                else
                {
                    buffer[frameLength] = c;
                    ++frameLength;

                    // One-shot timer: each byte pushes the deadline back by responseTimeout, and
                    // Timeout.Infinite prevents periodic firing.
                    System.Threading.Timer timer = interFrameTimer;
                    if (timer != null)
                        timer.Change(responseTimeout, Timeout.Infinite);
                    else
                        interFrameTimer = new System.Threading.Timer(OnInterFrameTimeout, null, responseTimeout, Timeout.Infinite);
                }
            }
        }
    }

    // receive a response from PLC
    protected void ProcessFrame(object frame)
    {
        // Runs on a timer or thread-pool thread. frameCount counts frames delivered here, and the
        // frame goes first to HandleFrame, then to UpdateSignals.
        try
        {
            ++frameCount;
            frameReceiver.HandleFrame((byte[])frame);
            frameReceiver.UpdateSignals((byte[])frame);
        }
        catch (System.Exception ex)
        { /*do not crash process*/
            qualelia.Logging.qualeliaLogger.Log(qualelia.Logging.Level.Debug, "Modbus serial error: frame handling failed: " + ex.ToString());
        }
    }

    #endregion
}
