/*
 * Supplies channels to the expression engine from the configuration and the channel list, and
 * keeps consumers in step with the time window.
 */
using System.Collections;
using System.Collections.Generic;
using qualelia.Expressions;
using qualelia.Expressions.Data;

internal partial class ExpressionChannelStore : IChannelDataStore
{
	protected IoConfig source;

	protected ChannelList signals;

	protected ArrayList entries;

	protected List<ChannelList2> consumers;

	protected long lastSeen;

	protected static ExpressionManager expressionManager;

	public virtual IChannelData SearchChannel(string id)
	{
		bool id2;
		qualelia.SignalId signalId = qualelia.SignalId.Parse(id, out id2, false);
		// An id that does not parse is treated as a configuration name and resolved to a signal
		// id; null is returned if either lookup fails.
		if (!id2)
		{
			AnalogChannel2 signal = source.FindByName(id);
			if (signal == null)
			{
				return null;
			}
			signalId = signal.GetId();
		}
		IChannelIterator signal2 = signals.Find(signalId);
		if (signal2 != null)
		{
			return new ChannelIteratorData(signal2);
		}
		return null;
	}

	public virtual IChannelData GetTimeChannel()
	{
		return new TimeAxisChannelData();
	}

	public static ExpressionManager Manager => expressionManager;

	public void Reset()
	{
		Update();
		for (int i = 0; i < iterators.Length; i++)
		{
			iterators[i].GotoX(TimeBounds.Start);
		}
	}

	public void Update()
	{
		// Consumers refresh only when TimeBounds.Start has moved since the last call; Reset then
		// rewinds every iterator to that start.
		if (lastSeen != TimeBounds.Start)
		{
			lastSeen = TimeBounds.Start;
			for (int i = 0; i < consumers.Count; i++)
			{
				consumers[i].Refresh();
			}
		}
	}
}
