/*
 * Holds a list of ChannelSequence objects guarded by syncLock and polls them every 10 seconds
 * through a one-shot System.Threading.Timer that re-arms itself after each round. pollState
 * coordinates the timer and its callers: 0 is idle, 1 is a poll in progress and -1 is stopped.
 * ReadBytes and GetChannelData serve data by device index, returning a zero-filled array or null
 * when the index or slave is unknown.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using qualelia.Logging;

internal partial class SequenceScheduler
{
  private object syncLock;
  private List<ChannelSequence> sequences;
  private int pollState;
  private Timer pollTimer;

  public SequenceScheduler()
  {
    syncLock = new object();
    sequences = new List<ChannelSequence>();
    pollState = 0;
    // Created disarmed; StartPolling arms it for a single tick 10 seconds later.
    pollTimer = new Timer(new TimerCallback(OnPollTimer), null, Timeout.Infinite, Timeout.Infinite);
  }

  public void StopSequences()
  {
    StopPolling();

    foreach (ChannelSequence sequence in sequences)
      sequence.Start();
  }

  public void StartSequences()
  {
    foreach (ChannelSequence sequence in sequences)
      sequence.ResetWindows();
  }

  public byte[] ReadBytes(int deviceId, int position, int length)
  {
    using (LockScope lock1 = new LockScope(this.syncLock))
    {
      if (deviceId >= this.sequences.Count)
        return new byte[length];

      // Bits 20 and above of position choose the slave, and the low 20 bits give the address
      // inside it.
      ChannelBuffer buffer = this.sequences[deviceId].FindSlave(position >> 20);
      if (buffer == null)
        return new byte[length];

      position = position & 0xFFFFF;

      // Example: a low part of 0x40010 is at or above 0x40000, so coils are read from bit
      // 0x40010*8-0x200000 = 0x80 for length*8 bits. Below 0x40000 the value is used directly as a
      // register address.
      if (position < 0x40000)
        return buffer.ReadRegisters(position, length);
      else
        return buffer.ReadCoils(position * 8 - 0x200000, length << 3);
    }
  }

  public ChannelData2 GetChannelData(int deviceId)
  {
    using (LockScope lock1 = new LockScope(this.syncLock))
    {
      if (deviceId >= this.sequences.Count)
        return null;

      return this.sequences[deviceId].GetData();
    }
  }

  #region Private members
  private void StartPolling()
  {
    pollState = 0;
    pollTimer.Change(10000, Timeout.Infinite);
  }

  private void StopPolling()
  {
    if (pollState != -1)
    {
      pollTimer.Change(Timeout.Infinite, Timeout.Infinite);
      // Loops until no poll is running and pollState changes from 0 to -1. After that, OnPollTimer
      // skips its work because its exchange expects 0.
      while (Interlocked.CompareExchange(ref pollState, -1, 0) != 0)
        Thread.Sleep(10);
    }
  }

  private void OnPollTimer(object state)
  {
    if (Interlocked.CompareExchange(ref pollState, 1, 0) == 0)
    {
      foreach (ChannelSequence sequence in sequences)
        sequence.Poll();

      pollState = 0;
      pollTimer.Change(10000, Timeout.Infinite);
    }
  }
  #endregion
}
