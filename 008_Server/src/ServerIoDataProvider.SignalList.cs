// The rest of the live data provider a client gets from IIoManager.CreateIoDataProvider: its signal list
// (AddChannels/RemoveChannels) and the thread that sends the new samples of that list to the client.
using System;
using System.Collections;
using System.Threading;
using qualelia;
using qualelia.Logging;

public partial class ServerIoDataProvider
{
	/// <summary>
	/// Bumped by every AddChannels and RemoveChannels call and copied into each message sent, so a
	/// message carries the count of list changes made before it was built.
	/// </summary>
	private int requestId;

	/// <summary>
	/// The poll thread is started last, after every field it reads has been set. As a background
	/// thread it does not keep the process alive, and it runs until IsDisposed turns true.
	/// </summary>
	internal ServerIoDataProvider(PdaServer2 server, SignalStore store, TimeSpan updateTime)
	{
		this.server = server;
		this.store = store;
		sponsor = server;
		syncRoot = new object();
		disposeMutex = new Mutex();
		signals = new ArrayList();
		extraSignals = new ArrayList();
		// A negative limit means no limit (see the check in AddChannels).
		maxSignals = PdaServer.Instance.SignalLimit;
		MinPollInterval = updateTime;
		pollThread = new Thread(Poll);
		pollThread.Name = "IoDataProvider " + server.SessionName;
		pollThread.IsBackground = true;
		pollThread.Start();
	}

	public virtual TimeSpan UpdateTime => pollInterval;

	/// <summary>Adds the requested signals to the list (in order); each request's valid tells whether the server has it.</summary>
	public virtual int AddChannels(ref SignalRequest[] requests)
	{
		using (LockScope scope = new LockScope(syncRoot))
		{
			IoConfig boards = PdaServer.Instance.Boards;
			foreach (SignalRequest request in requests)
			{
				// valid is false when the board configuration does not know the id or the list
				// already holds maxSignals entries. The entry is added either way, and Count grows
				// inside the loop, so with a limit of 2 and one signal listed, the second request
				// of a call is valid and the third is not.
				request.valid = boards.FindSignal(request.signalId) != null && (maxSignals < 0 || signals.Count < maxSignals);
				signals.Add(new ExportEntry(request.signalId, null));
			}
			// The list is replaced by the result of BuildExportList.
			ArrayList exports = BuildExportList();
			signals = exports;
			// Sending starts from the later of the last acquired cycle and the store's last flush,
			// so the first message after a change holds only data newer than both.
			lastTicks = Math.Max(TimeBounds.End, store.LastFlushTicks);
			initialized = true;
			requestId++;
			return requestId;
		}
	}

	public virtual int RemoveChannels(SignalRequest[] requests)
	{
		using (LockScope scope = new LockScope(syncRoot))
		{
			foreach (SignalRequest request in requests)
			{
				// Ids not in the list are skipped, but requestId still advances.
				int index = IndexOf(request.signalId, signals);
				if (index >= 0)
				{
					store.Unregister(request.signalId, this);
					signals.RemoveAt(index);
				}
			}
			requestId++;
			return requestId;
		}
	}

	private void Poll()
	{
		while (!IsDisposed)
		{
			Thread.Sleep(pollInterval);
			try
			{
				SendNewData();
			}
			catch (Exception ex)
			{
				// Errors are only logged, and the loop goes on at the next interval.
				qualeliaLogger.DebugFormat("Error sending live data to {0} : {1}", server.SessionName, ex.Message);
			}
		}
	}

	/// <summary>Sends the samples acquired since the last message, one array a signal, over the same time range.</summary>
	private unsafe void SendNewData()
	{
		IoDataMessage message;
		using (LockScope scope = new LockScope(syncRoot))
		{
			// Nothing is sent before the first AddChannels, while the list is empty, or while no
			// receiver is attached.
			if (!initialized || signals.Count == 0 || newIoData == null)
			{
				return;
			}
			// The range runs from the end of the last message to the last acquired cycle, and is
			// empty when no new cycle came in.
			TimeRange range = new TimeRange(lastTicks, TimeBounds.End);
			if (range.End <= range.Begin)
			{
				return;
			}
			message = new IoDataMessage();
			message.requestId = requestId;
			message.data = new Array[signals.Count];
			// The store stays read-locked while all signals are exported, so every array covers
			// the same data.
			store.AcquireReadLock();
			try
			{
				for (int i = 0; i < signals.Count; i++)
				{
					ExportEntry entry = (ExportEntry)signals[i];
					TimeRange part = range;
					// Each export gets a local copy of the range by pointer, which keeps range
					// itself unchanged for the other signals and for the message.
					byte[] bytes = entry.Exporter.ExportTimeRange(&part);
					message.data[i] = ToSamples(entry.Id, bytes);
				}
			}
			finally
			{
				store.ReleaseReadLock();
			}
			message.timeRange = range;
			// This is reached only when every export succeeded. After an exception, lastTicks
			// keeps its value and the next poll sends the same range, extended.
			lastTicks = range.End;
			pollCount++;
		}
		// The receiver is called after the lock is released, so a slow receiver does not hold up
		// AddChannels or RemoveChannels.
		newIoData(server.ServerName, message);
	}

	/// <summary>
	/// Digital data is one byte per sample, nonzero meaning true. Analog data is 4-byte floats, and
	/// any trailing bytes are dropped: 10 bytes give 2 floats from bytes 0 to 7.
	/// </summary>
	private static Array ToSamples(SignalId id, byte[] bytes)
	{
		if (id.Digital)
		{
			bool[] values = new bool[bytes.Length];
			for (int i = 0; i < bytes.Length; i++)
			{
				values[i] = bytes[i] != 0;
			}
			return values;
		}
		float[] samples = new float[bytes.Length / 4];
		Buffer.BlockCopy(bytes, 0, samples, 0, samples.Length * 4);
		return samples;
	}

	/// <summary>
	/// A second call returns at once. Setting IsDisposed ends the poll loop when its current sleep
	/// is over.
	/// </summary>
	private void ReleaseResources(bool managed)
	{
		if (IsDisposed)
		{
			return;
		}
		IsDisposed = true;
		if (managed)
		{
			Clear();
			newIoData = null;
		}
	}
}
