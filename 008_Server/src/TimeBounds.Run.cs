// One measurement run of the server (the instance side of TimeBounds): a thread that reads the board
// inputs each cycle (on the hardware stand-in, qualeliaHW.BoardInputs) into the signals of the IO
// configuration and appends them to the signal store, which clients and recorders read.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using qualelia;
using qualelia.Expressions;
using qualelia.Expressions.Data;
using qualelia.Logging;

internal partial class TimeBounds
{
	private IoConfig boards;
	private SignalStore store;
	private SignalTable table;
	private Thread thread;
	private volatile bool active;
	private CycleChannels cycleChannels;
	private ExpressionManager expressions;
	private readonly Dictionary<SignalId, ExpressionChannel> expressionChannels = new Dictionary<SignalId, ExpressionChannel>();

	public TimeBounds(IoConfig boards, SignalStore store, SignalTable table)
	{
		this.boards = boards;
		this.store = store;
		this.table = table;
		cycleChannels = new CycleChannels(boards);
		expressions = new ExpressionManager(cycleChannels);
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
		List<SignalBase> computed = new List<SignalBase>();
		foreach (SignalId id in store.GetSignalIds())
		{
			SignalBase signal = boards.FindSignal(id);
			ModuleBase module = boards.GetModule((int)id.ModuleNr);
			if (signal == null || module == null || !module.IsEnabled() || !signal.Active)
			{
				continue;
			}
			if (signal is IExpressionSignal && ((IExpressionSignal)signal).GetExpression().Length != 0)
			{
				computed.Add(signal);
				continue;
			}
			float value;
			if (signal.Direction != LinkDirection.O && qualeliaHW.BoardInputs.TryGetValue(id.ToString(), signal.Name, out value))
			{
				signal.CurrentValue = value;
			}
			values[id] = (double)signal.CurrentValue;
		}
		if (computed.Count != 0)
		{
			TimeRange range = new TimeRange(TimeBounds.End, TimeBounds.End + CycleTime);
			cycleChannels.Fill(range);
			foreach (SignalBase signal in computed)
			{
				double result;
				if (Compute(signal, range, out result))
				{
					signal.CurrentValue = (float)result;
				}
				values[signal.DataId] = (double)signal.CurrentValue;
			}
		}
		return values;
	}

	/// <summary>Computes an expression signal (virtual module) through 004 over the values of this cycle.</summary>
	private bool Compute(SignalBase signal, TimeRange range, out double result)
	{
		result = 0.0;
		SignalId id = signal.DataId;
		ExpressionChannel channel;
		if (!expressionChannels.TryGetValue(id, out channel))
		{
			channel = Compile(signal);
			expressionChannels[id] = channel;
		}
		if (channel == null)
		{
			return false;
		}
		IChannelDataIterator iterator = channel.OpenRange(range);
		iterator.GotoX(range.Begin);
		result = iterator.CurrentDouble;
		return true;
	}

	/// <summary>Compiles the expression of a signal; the position of a syntax error goes to its ExpressionInfo (-1: none).</summary>
	private ExpressionChannel Compile(SignalBase signal)
	{
		ExpressionInfo info = ((IExpressionSignal)signal).Info;
		ExpressionChannel channel = new ExpressionChannel(signal.DataId, ((IExpressionSignal)signal).GetExpression(), signal.Digital, (int)CycleTime);
		channel.Buffer = new AnalogDataBuffer(signal.DataId.ToString(), (int)CycleTime);
		try
		{
			channel.CompileExpression(expressions);
			info.Errorpos = -1;
		}
		catch (Exception ex)
		{
			qualeliaLogger.DebugFormat("Expression of signal {0} : {1}", signal.Name, ex.Message);
			info.Errorpos = ex is ExpressionException ? ((ExpressionException)ex).ErrorPos : 0;
			channel = null;
		}
		return channel;
	}

	/// <summary>Compiles the expressions of the active expression signals of a configuration, to find their syntax errors.</summary>
	internal static void CompileExpressions(IoConfig boards)
	{
		TimeBounds check = new TimeBounds(boards, null, null);
		foreach (ModuleBase module in boards.Modules)
		{
			foreach (SignalLink link in module.Links)
			{
				foreach (SignalBase signal in link == null ? new SignalBase[0] : System.Linq.Enumerable.Concat<SignalBase>(link.Analog, link.Digital))
				{
					if (signal is IExpressionSignal && signal.Active && ((IExpressionSignal)signal).Info != null)
					{
						check.Compile(signal);
					}
				}
			}
		}
	}

	/// <summary>
	/// The signals expressions name (by id "1:0" or by name), as 004 channel data holding the
	/// one sample of the current cycle: inputs from the boards, other signals their current value.
	/// </summary>
	private class CycleChannels : IChannelDataStore
	{
		private readonly IoConfig boards;
		private readonly Dictionary<SignalBase, AnalogDataBuffer> buffers = new Dictionary<SignalBase, AnalogDataBuffer>();
		private readonly List<KeyValuePair<SignalBinding, AnalogDataBuffer>> texts = new List<KeyValuePair<SignalBinding, AnalogDataBuffer>>();

		public CycleChannels(IoConfig boards)
		{
			this.boards = boards;
		}

		public IChannelData SearchChannel(string id)
		{
			bool parsed;
			SignalId signalId = SignalId.Parse(id, out parsed, false);
			SignalBase signal = parsed ? boards.FindSignal(signalId) : null;
			for (int i = 0; signal == null && i < boards.Modules.Count; i++)
			{
				signal = boards.Modules[i].FindSignalByName(id);
			}
			if (signal == null)
			{
				return null;
			}
			AnalogDataBuffer buffer;
			if (!buffers.TryGetValue(signal, out buffer))
			{
				buffer = new AnalogDataBuffer(id, (int)CycleTime);
				buffers[signal] = buffer;
			}
			return buffer;
		}

		public IChannelData GetTimeChannel()
		{
			return null;
		}

		/// <summary>The section of the technostrings received (TechnoManager), read as a number each cycle.</summary>
		public IChannelData SearchTechnostring(string technostring, string section, string functionName)
		{
			PdaServer server = PdaServer.Instance;
			if (server == null || server.TechnoManager == null)
			{
				return null;
			}
			AnalogDataBuffer buffer = new AnalogDataBuffer(technostring + "." + section, (int)CycleTime);
			texts.Add(new KeyValuePair<SignalBinding, AnalogDataBuffer>(server.TechnoManager.Bind(technostring + "." + section), buffer));
			return buffer;
		}

		public void Fill(TimeRange range)
		{
			foreach (KeyValuePair<SignalBase, AnalogDataBuffer> entry in buffers)
			{
				SignalBase signal = entry.Key;
				float value;
				if (signal.Direction != LinkDirection.O && qualeliaHW.BoardInputs.TryGetValue(signal.DataId.ToString(), signal.Name, out value))
				{
					signal.CurrentValue = value;
				}
				entry.Value.Initialize(range);
				entry.Value.Add((double)signal.CurrentValue);
			}
			foreach (KeyValuePair<SignalBinding, AnalogDataBuffer> entry in texts)
			{
				double value;
				if (!double.TryParse(entry.Key.Label, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value))
				{
					value = double.NaN;
				}
				entry.Value.Initialize(range);
				entry.Value.Add(value);
			}
		}
	}
}
