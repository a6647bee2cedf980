// One measurement run of the server (the instance side of TimeBounds): a thread that reads the board
// inputs each cycle (on the hardware stand-in, qualeliaHW.BoardInputs) into the signals of the IO
// configuration and appends them to the signal store, which clients and recorders read.
using System;
using System.Collections;
using System.Threading;
using qualelia;
using qualelia.Logging;

internal partial class TimeBounds
{
	private IoConfig boards;
	private SignalStore store;
	private SignalTable table;
	private Thread thread;
	private volatile bool active;

	public TimeBounds(IoConfig boards, SignalStore store, SignalTable table)
	{
		this.boards = boards;
		this.store = store;
		this.table = table;
	}

	public bool IsActive()
	{
		return active;
	}

	public void Activate()
	{
		long now = DateTime.Now.Ticks;
		TimeBounds.Start = now - now % CycleTime;
		TimeBounds.End = TimeBounds.Start;
		active = true;
		thread = new Thread(Acquire);
		thread.Name = "Acquisition";
		thread.IsBackground = true;
		thread.Start();
	}

	public void Stop(string initiator)
	{
		active = false;
		if (thread != null && thread != Thread.CurrentThread)
		{
			thread.Join(TimeSpan.FromSeconds(5.0));
		}
		thread = null;
	}

	private void Acquire()
	{
		while (active)
		{
			try
			{
				Hashtable values = ReadInputs();
				long now = DateTime.Now.Ticks;
				while (TimeBounds.End + CycleTime <= now)
				{
					store.Append(TimeBounds.End, values);
					TimeBounds.End += CycleTime;
				}
				table.CommitAll();
			}
			catch (Exception ex)
			{
				qualeliaLogger.DebugFormat("Error in acquisition cycle : {0}", ex.Message);
			}
			Thread.Sleep((int)(CycleTime / 10000));
		}
	}

	/// <summary>Values of the registered signals of enabled modules: inputs from the boards, outputs as last written.</summary>
	private Hashtable ReadInputs()
	{
		Hashtable values = new Hashtable();
		foreach (SignalId id in store.GetSignalIds())
		{
			SignalBase signal = boards.FindSignal(id);
			ModuleBase module = boards.GetModule((int)id.ModuleNr);
			if (signal == null || module == null || !module.Enabled || !signal.Active)
			{
				continue;
			}
			float value;
			if (signal.Direction != LinkDirection.O && qualeliaHW.BoardInputs.TryGetValue(id.ToString(), signal.Name, out value))
			{
				signal.CurrentValue = value;
			}
			values[id] = (double)signal.CurrentValue;
		}
		return values;
	}
}
