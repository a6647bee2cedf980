/*
 * Runs the serial side of a Modbus link: it opens the port, tracks each slave address seen in
 * incoming frames, and answers or forwards each frame. HandleFrame receives each frame, finds or
 * creates the ChannelBuffer for the address in byte 0, and dispatches on the function code. Read
 * requests go to the ModbusMaster when one is set; otherwise they are served from the buffer if
 * the slave is enabled. Write requests are always stored but echoed only for enabled slaves.
 * _lockObj guards the slave list, and each Poll call either reopens a closed port or counts a miss
 * for every slave.
 */
using System;
using System.Collections.Generic;
using qualelia.Logging;

internal partial class ChannelSequence
{
    public ChannelSequence(ModbusSettings settings)
    {
        _settings = settings;
        _serialSession = new ModbusSerialComm(settings, this);
        _slaves = new List<ChannelBuffer>();
        _lockObj = new object();
        _master = null;
    }

    public ModbusSettings Settings
    {
        get { return _settings; }
    }

    public void Start()
    {
        // Stops any running master thread before the port closes, then forgets all known slaves;
        // failures are only logged.
        try
        {
            ModbusMaster master = _master;
            if (master != null)
                master.Stop();
            _master = null;
            _serialSession.ClosePort();
            using (new LockScope(_lockObj))
            {
                _slaves.Clear();
            }
        }
        catch (Exception ex)
        {
            qualeliaLogger.Log(Level.Debug, "Error starting modbus serial:\r\n" + ex.ToString());
        }
    }

    public void Poll()
    {
        using (new LockScope(_lockObj))
        {
            // While offline, the port is reopened only if the settings are active, and slaves are
            // not aged in that call.
            if (!_serialSession.CheckOnline())
            {
                if (_settings.Active && _serialSession.OpenPort())
                    qualeliaLogger.DebugFormat("Serial port {0} is opened", _settings.ComSettings.port);
                return;
            }
            // Each online poll counts a miss for every slave. Because a frame from the slave sets
            // Alive and clears the count, six polls in a row without a frame mark it not alive.
            foreach (ChannelBuffer slave in _slaves)
                slave.RegisterMiss();
        }
    }

    public ChannelBuffer FindSlave(int address)
    {
        using (new LockScope(_lockObj))
        {
            foreach (ChannelBuffer slave in _slaves)
            {
                if (slave.Address == address)
                    return slave;
            }
            return null;
        }
    }

    /// <summary>
    /// Calls NotifyChanged with true and with false for every slave, the same flags WriteRegisters
    /// and WriteCoils pass.
    /// </summary>
    public void ToggleAll()
    {
        using (new LockScope(_lockObj))
        {
            foreach (ChannelBuffer slave in _slaves)
            {
                slave.NotifyChanged(true);
                slave.NotifyChanged(false);
            }
        }
    }

    public void ResetWindows()
    {
        using (new LockScope(_lockObj))
        {
            // -1, -1 is the window a new ChannelBuffer starts with.
            foreach (ChannelBuffer slave in _slaves)
                slave.SetWindow(-1, -1);
        }
    }

    /// <summary>
    /// If serial com port is open, send a byte array over the port
    /// </summary>
    public bool TrySend(byte[] data)
    {
        ModbusSerialComm session = _serialSession;
        if (session != null && session.CheckOnline())
        {
            _serialSession.SendFrame(data);
            return true;
        }
        return false;
    }

    internal void HandleFrame(byte[] frame)
    {
        // require a minimum of 2 bytes (slave id + function code)
        if (frame.Length < 2)
            return;

        int address = frame[0];
        // An unknown address gets a new buffer that is disabled, so reads get no answer from the
        // buffer until Enabled is set, but writes are still stored.
        ChannelBuffer slave = FindSlave(address);
        if (slave == null)
        {
            using (new LockScope(_lockObj))
            {
                slave = new ChannelBuffer(address, false, true);
                _slaves.Add(slave);
                qualeliaLogger.DebugFormat("New modbus slave detected on {0}: address = {1}", _settings.ComSettings.port, address);
            }
        }
        // Any frame from the address counts as a sign of life and resets its miss count.
        slave.Alive = true;

        byte function = frame[1];
        ModbusMaster master;
        switch (function)
        {
            // While a master is polling, a read frame is passed to it as the slave's reply;
            // otherwise it is a request served from the buffer.
            case 0x01:
            case 0x02:
                master = _master;
                if (master != null)
                    master.HandleResponse(slave, frame);
                else if (slave.Enabled)
                    handleReadDigital(slave, frame);
                return;
            case 0x03:
            case 0x04:
                master = _master;
                if (master != null)
                    master.HandleResponse(slave, frame);
                else if (slave.Enabled)
                    handleReadAnalog(slave, frame);
                return;
            // Writes are stored whether or not a master is running.
            case 0x05:
            case 0x0F:
                handleWriteDigital(slave, frame);
                return;
            case 0x06:
            case 0x10:
                handleWriteAnalog(slave, frame);
                return;
        }

        // Function codes with the high bit set are exception replies, with the exception code in
        // byte 2; they are passed to the master so it can end its wait.
        if (function >= 128)
        {
            if (frame.Length < 3)
                return;
            qualeliaLogger.DebugFormat("Received error response {0} for FC {1} for slave {2}", frame[2], function - 128, address);
            master = _master;
            if (master != null)
                master.HandleResponse(slave, frame);
        }
        else
        {
            qualeliaLogger.DebugFormat("Received unsupported functioncode {0} for slave {1}", function, address);
        }
    }

    /// <summary>
    /// Serves FC 1 and 2 from the coil bits. Bytes 2-3 give the start and bytes 4-5 the count, both
    /// big-endian, and the reply is address, function, byte count and the packed bits.
    /// </summary>
    private void handleReadDigital(ChannelBuffer slave, byte[] bytes)
    {
        if (bytes.Length < 6)
            return;

        int address = Module1.SwapBytes16(BitConverter.ToUInt16(bytes, 2));

        // Discrete inputs sit 0x10000 bits after the coils, so FC 2 for input 5 reads bit 0x10005.
        if (bytes[1] == 0x02)
            address += 0x10000;

        int portCount = Module1.SwapBytes16(BitConverter.ToUInt16(bytes, 4));
        //  First byte of the response holds the byte count,
        //  rest holds the actual data.
        byte[] resdata = slave.ReadCoils(address, portCount);

        byte[] resmessage = new byte[resdata.Length + 3];
        resmessage[0] = bytes[0];
        resmessage[1] = bytes[1];
        resmessage[2] = (byte)resdata.Length;
        Array.Copy(resdata, 0, resmessage, 3, resdata.Length);
        _serialSession.SendFrame(resmessage);
    }

    /// <summary>
    /// Serves FC 3 and 4: register numbers are doubled into byte offsets, and FC 4 first adds
    /// 0x10000 registers, so input registers start at byte 0x20000.
    /// </summary>
    private void handleReadAnalog(ChannelBuffer slave, byte[] bytes)
    {
        if (bytes.Length < 6)
            return;

        int address = Module1.SwapBytes16(BitConverter.ToUInt16(bytes, 2));

        if (bytes[1] == 0x04)
            address += 0x10000;

        int count = Module1.SwapBytes16(BitConverter.ToUInt16(bytes, 4));
        byte[] resdata = slave.ReadRegisters(address << 1, count << 1);

        byte[] resmessage = new byte[resdata.Length + 3];
        resmessage[0] = bytes[0];
        resmessage[1] = bytes[1];
        resmessage[2] = (byte)resdata.Length;
        // The buffer keeps each register low byte first, so each pair is swapped back to Modbus
        // big-endian order; for example, stored bytes 0x34 0x12 go out as 0x12 0x34.
        for (int i = 3; i - 3 < resdata.Length; i += 2)
        {
            resmessage[i] = resdata[i - 2];
            resmessage[i + 1] = resdata[i - 3];
        }
        _serialSession.SendFrame(resmessage);
    }

    private void handleWriteDigital(ChannelBuffer slave, byte[] bytes)
    {
        if (bytes.Length < 6)
            return;

        byte[] responsebytes;
        int startaddress = Module1.SwapBytes16(BitConverter.ToUInt16(bytes, 2));
        int count = Module1.SwapBytes16(BitConverter.ToUInt16(bytes, 4));
        // FC 15 data follows the start, the quantity and a byte-count byte, so it begins at byte
        // 7.
        int offset = 7;

        // FC 5 carries its value in bytes 4-5, and only bit 0 of byte 4 is used: 0xFF00 sets the
        // coil and 0x0000 clears it.
        if (bytes[1] == 0x05)
        {
            offset = 4;
            count = 1;
        }

        // WriteCoils clamps the count to the bytes the frame holds, so a short frame writes fewer
        // coils.
        slave.WriteCoils(startaddress, bytes, offset, count);
        if (slave.Enabled)
        {
            // The reply echoes the first six bytes: address, function, start, and quantity or
            // value.
            responsebytes = new byte[6];
            Array.Copy(bytes, responsebytes, responsebytes.Length);
            _serialSession.SendFrame(responsebytes);
        }
    }

    private void handleWriteAnalog(ChannelBuffer slave, byte[] bytes)
    {
        if (bytes.Length < 6)
            return;

        byte[] responsebytes;
        // Register start and count become a byte offset and a byte length by doubling.
        int startaddress = Module1.SwapBytes16(BitConverter.ToUInt16(bytes, 2)) << 1;
        int length = Module1.SwapBytes16(BitConverter.ToUInt16(bytes, 4)) << 1;
        int offset = 7;

        if (bytes[1] == 0x06)
        {
            length = 2;
            offset = 4;
        }

        // The frame must hold all the data bytes; if it does not, nothing is written and no reply
        // is sent.
        if (bytes.Length < offset + length)
            return;

        // Swaps each pair in the received array itself into the low-byte-first order the buffer
        // uses.
        for (int i = offset; i < offset + length; i += 2)
        {
            byte swap = bytes[i];
            bytes[i] = bytes[i + 1];
            bytes[i + 1] = swap;
        }

        slave.WriteRegisters(startaddress, bytes, offset, length);
        if (slave.Enabled)
        {
            responsebytes = new byte[6];
            Array.Copy(bytes, responsebytes, responsebytes.Length);

            // For FC 6, bytes 4-5 are the value just swapped, so they are swapped back to echo it
            // as received. For FC 16 they hold the register count, which the loop left untouched.
            if (bytes[1] == 0x06)
            {
                byte otherbyte = responsebytes[4];
                responsebytes[4] = responsebytes[5];
                responsebytes[5] = otherbyte;
            }

            _serialSession.SendFrame(responsebytes);
        }
    }

    private ModbusSettings _settings;
    private ModbusSerialComm _serialSession;
    /// <summary>
    /// Guarded by _lockObj; FindSlave scans it in order.
    /// </summary>
    private List<ChannelBuffer> _slaves;
    private object _lockObj;
    private ModbusMaster _master;
}
