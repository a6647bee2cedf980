/*
 * Polls Modbus slaves as a master on its own thread. The PollRequest list is first sorted and
 * merged into fewer, larger reads, then sent one request at a time in order of how soon each is
 * due. Each request is a six-byte read frame sent through ChannelSequence.TrySend, after which the
 * thread waits up to two seconds on _responseEvent. ChannelSequence passes the slave's reply to
 * HandleResponse, which stores the data in that slave's ChannelBuffer and sets the event; Stop
 * sets it too, so the thread can leave its wait. _lockObj covers the hand-over of _currentRequest
 * between the two threads.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using qualelia.Logging;
using qualelia.Utility;

internal partial class ModbusMaster
{
    public ModbusMaster(ChannelSequence server)
    {
        _server = server;
        _requests = new List<PollRequest>();
        _thread = null;
        _responseEvent = new AutoResetEvent(false);
        _lockObj = new object();
        _currentRequest = null;
    }

    public void Start()
    {
        // With nothing to poll, no thread is started, so Run never indexes an empty list.
        if (_requests.Count == 0)
            return;

        // Merging replaces _requests, so it runs before the thread starts reading the list.
        OptimizeRequests();
        _stop = false;
        Thread thread = new Thread(new ThreadStart(Run));
        _thread = thread;
        thread.Name = "Modbus master thread";
        _thread.Start();
    }

    public void Stop()
    {
        if (_thread != null)
        {
            _stop = true;
            // Wakes the thread from any wait so it sees _stop and exits before Join returns.
            _responseEvent.Set();
            _thread.Join();
            _thread = null;
        }
        // The list is emptied, so requests must be added again before the next Start.
        _requests.Clear();
    }

    public void HandleResponse(ChannelBuffer slave, byte[] frame)
    {
        using (new LockScope(_lockObj))
        {
            byte function = frame[1];
            // Exception replies only end the wait; nothing is written.
            if (function > 128)
            {
                _responseEvent.Set();
                return;
            }

            if (frame.Length < 3)
                return;

            bool digital = function == 0x01 || function == 0x02;
            PollRequest request = _currentRequest;
            // A reply of the wrong kind for the request in flight is dropped without setting the
            // event, so SendRequest keeps waiting until its timeout.
            if (request == null || request.IsDigital != digital)
                return;

            // Uses the smaller of the declared byte count and the bytes actually present.
            int byteCount = Math.Min(frame[2], frame.Length - 3);
            if (digital)
            {
                int address = request.Address;
                if (function == 0x02)
                    address += 0x10000;
                // Writes request.Length bits, which WriteCoils clamps to the bytes in the frame;
                // FC 2 data lands 0x10000 bits up, after the coils.
                slave.WriteCoils(address, frame, 3, request.Length);
            }
            else
            {
                // Swaps each big-endian register in place into the buffer's low-byte-first order.
                for (int i = 3; i + 1 < byteCount + 3; i += 2)
                {
                    byte swap = frame[i];
                    frame[i] = frame[i + 1];
                    frame[i + 1] = swap;
                }
                // FC 4 replies land at byte 0x20000, the same place the serving side reads input
                // registers from.
                int address = _currentRequest.Address << 1;
                if (frame[1] == 0x04)
                    address += 0x20000;
                slave.WriteRegisters(address, frame, 3, byteCount);
            }
            _responseEvent.Set();
        }
    }

    private void Run()
    {
        qualeliaLogger.Log(Level.Debug, "Modbus master thread has started");
        HiResTimer timer = new HiResTimer();
        try
        {
            int index = 0;
            while (!_stop)
            {
                timer.Start();
                using (new LockScope(_lockObj))
                {
                    // Set under the lock so HandleResponse sees the request in flight.
                    _currentRequest = _requests[index];
                }
                SendRequest(_currentRequest);
                timer.Stop();
                // The sent request becomes due a full cycle later, less the elapsed time
                // subtracted just below.
                _currentRequest.RemainingTime = _currentRequest.CycleTime;

                // Milliseconds spent sending and waiting for the reply are taken off every
                // request; for example, a 20 ms exchange leaves a 100 ms request due in 80 ms.
                int elapsed = (int)(timer.ElapsedMicroseconds / 1000L);
                if (elapsed > 0)
                {
                    for (int i = 0; i < _requests.Count; i++)
                        _requests[i].RemainingTime -= elapsed;
                }

                int minTime = int.MaxValue;
                int next = 0;
                // The scan starts just after the request that was sent, so ties go to the next one
                // in order. For example, with three requests, request 0 just sent and equal times,
                // the scan order is 1, 2, 0, and request 1 is chosen.
                index++;
                for (int i = 0; i < _requests.Count; i++)
                {
                    int k = (i + index) % _requests.Count;
                    if (_requests[k].RemainingTime < minTime)
                    {
                        minTime = _requests[k].RemainingTime;
                        next = k;
                    }
                }
                index = next;

                // If the most urgent request is already due, it is sent at once; otherwise the
                // thread waits until then, or until Stop or a reply sets the event.
                if (minTime > 0)
                    _responseEvent.WaitOne(minTime, true);
            }
        }
        catch (Exception ex)
        {
            // Any exception ends the thread after logging.
            qualeliaLogger.DebugFormat("An error occurred in the modbus master thread: {0}", ex.ToString());
        }
        qualeliaLogger.Log(Level.Debug, "Modbus master thread has finished");
    }

    private string DescribeRequests()
    {
        StringBuilder sb = new StringBuilder();
        sb.AppendFormat("Modbus master {0} request list:\r\n", _server.Settings.ComSettings.port);
        sb.AppendFormat("{0,-5}{1, -11}{2, -9}{3, -11}{4, -9}{5, -9}{6, -8}\r\n",
            "Nr", "IsDigital", "SlaveNr", "CycleTime", "MemType", "Address", "Length");
        for (int i = 0; i < _requests.Count; i++)
        {
            PollRequest request = _requests[i];
            sb.AppendFormat("{0,-5}{1, -11}{2, -9}{3, -11}{4, -9}{5, -9}{6, -8}\r\n",
                i, request.IsDigital ? "1" : "0", request.SlaveAddress, request.CycleTime,
                request.MemType, request.Address, request.Length);
        }
        return sb.ToString();
    }

    private void OptimizeRequests()
    {
        // Sorting by cycle time, then kind, slave, memory type and address puts requests that can
        // share one read next to each other.
        _requests.Sort();
        qualeliaLogger.Log(Level.Debug, "Unoptimized " + DescribeRequests());

        List<PollRequest> optimized = new List<PollRequest>();
        PollRequest last = null;
        foreach (PollRequest request in _requests)
        {
            if (last != null && request.IsDigital == last.IsDigital && request.MemType == last.MemType && request.SlaveAddress == last.SlaveAddress)
            {
                int end = last.Address + last.Length;
                // A request merges into the previous one when it starts inside it or fewer than 8
                // addresses past its end. For example, last at 10 with length 5 (end 15) and a
                // request at 20 with length 4 give one read from 10 of length max(15, 24) - 10 =
                // 14.
                if (request.Address >= last.Address && request.Address < end + 8 && last.Length < 244)
                {
                    int length = Math.Max(end, request.Length + request.Address) - last.Address;
                    // A merged read may not pass 2000 bits or 125 registers; the merged entry
                    // keeps the first request's cycle time.
                    if (length <= (last.IsDigital ? 2000 : 125))
                    {
                        last.Length = length;
                        continue;
                    }
                }
            }
            // Only copies are lengthened, so the entries in the sorted list keep their own
            // lengths.
            last = new PollRequest(request);
            optimized.Add(last);
        }
        _requests = optimized;

        qualeliaLogger.Log(Level.Debug, "Optimized " + DescribeRequests());
    }

    private bool SendRequest(PollRequest request)
    {
        byte[] frame = new byte[6];
        frame[0] = (byte)request.SlaveAddress;
        // MemType 0 or 1 selects FC 1 or 2 for bits and FC 3 or 4 for registers.
        frame[1] = (byte)(request.IsDigital ? request.MemType + 1 : request.MemType + 3);
        // Start and quantity are sent big-endian, high byte first.
        frame[2] = (byte)(request.Address >> 8);
        frame[3] = (byte)request.Address;
        frame[4] = (byte)(request.Length >> 8);
        frame[5] = (byte)request.Length;

        try
        {
            if (!_server.TrySend(frame))
                return false;
        }
        catch (Exception ex)
        {
            qualeliaLogger.DebugFormat("Error sending Modbus master message: {0}", ex.ToString());
            return false;
        }
        // Returns true only if a reply or Stop sets the event within 2000 ms; Run does not use the
        // result.
        return _responseEvent.WaitOne(2000, false);
    }

    /// <summary>
    /// One periodic read: the slave and memory to read, the start and length, and a countdown in
    /// milliseconds to its next send.
    /// </summary>
    private class PollRequest : IComparable<PollRequest>
    {
        public bool IsDigital;
        public int SlaveAddress;
        public int MemType;
        public int Address;
        public int Length;
        public int CycleTime;
        public int RemainingTime;

        public PollRequest(PollRequest other)
        {
            IsDigital = other.IsDigital;
            SlaveAddress = other.SlaveAddress;
            MemType = other.MemType;
            Address = other.Address;
            Length = other.Length;
            CycleTime = other.CycleTime;
            RemainingTime = other.RemainingTime;
        }

        public PollRequest(bool isDigital, int slaveAddress, int memType, int address, int length, int cycleTime)
        {
            IsDigital = isDigital;
            SlaveAddress = slaveAddress;
            MemType = memType;
            Address = address;
            Length = length;
            CycleTime = cycleTime;
            RemainingTime = cycleTime;
        }

        /// <summary>
        /// At equal cycle time, analog requests sort before digital ones.
        /// </summary>
        public int CompareTo(PollRequest item)
        {
            if (CycleTime != item.CycleTime)
                return CycleTime - item.CycleTime;
            if (IsDigital != item.IsDigital)
                return IsDigital ? 1 : -1;
            if (SlaveAddress != item.SlaveAddress)
                return SlaveAddress - item.SlaveAddress;
            if (MemType != item.MemType)
                return MemType - item.MemType;
            return Address - item.Address;
        }
    }

    private ChannelSequence _server;
    private List<PollRequest> _requests;
    private Thread _thread;
    private AutoResetEvent _responseEvent;
    private PollRequest _currentRequest;
    private object _lockObj;
    private bool _stop;
}
