/*
 * Scans trigger-module signals over a time range and appends a sample point each time a trigger
 * fires. The constructor keeps only configured signals that exist, are active and sit on a trigger
 * module. It merges their cursor steps into one common step and records the longest signal name
 * and comment. Notify positions every cursor at the start time, then walks time from start toward
 * TimeBounds.End in that step. In edge mode it records at most one rising edge per time. In level
 * mode it records the first high signal at each time.
 */
using System;
using System.Collections.Generic;
using qualelia;
using qualelia.Server.Archiver;

internal class TriggerScanner : IEventSink
{
	protected class TriggerEntry
	{
		public SignalBase Signal;

		public IChannelIterator Cursor;

		public bool PreviousState;

		public TriggerEntry(SignalBase signal, IChannelIterator cursor)
		{
			Signal = signal;
			Cursor = cursor;
			// Starting true means a signal that is already high at its first sample is not taken
			// as a rising edge. It must be low first.
			PreviousState = true;
		}
	}

	private TriggerEntry[] entries;

	private bool edgeTrigger;

	private int step;

	private int maxNameLength;

	private int maxCommentLength;

	public int MaxNameLength => maxNameLength;

	public int MaxCommentLength => maxCommentLength;

	public TriggerScanner(TriggerPoolConfiguration configuration, IoConfig boards, ChannelList signals)
	{
		edgeTrigger = !configuration.LevelTrigger;
		// int.MaxValue marks that no cursor step has been taken yet. The first matching cursor
		// replaces it.
		step = int.MaxValue;
		maxNameLength = 0;
		maxCommentLength = 0;
		List<TriggerEntry> list = new List<TriggerEntry>(configuration.Signals.Count);
		foreach (SignalId signal in configuration.Signals)
		{
			SignalBase trigger = boards.FindSignal(signal);
			if (trigger != null && trigger.Active && trigger.ModuleLink.module.GetModuleType() == DeviceType.TriggerModule)
			{
				IChannelIterator cursor = signals.GetChannel(signal);
				list.Add(new TriggerEntry(trigger, cursor));
				if (step == int.MaxValue)
				{
					step = cursor.xBase;
				}
				else
				{
					step = NativeMethods.CommonStep(step, cursor.xBase);
				}
				maxNameLength = Math.Max(maxNameLength, trigger.Name.Length);
				// A null comment counts as length 0.
				maxCommentLength = Math.Max(maxCommentLength, (trigger.Comment1 ?? string.Empty).Length);
			}
		}
		entries = list.ToArray();
	}

	public virtual void Notify(long start, SampleBuffer buffer)
	{
		TriggerEntry[] array = entries;
		int num = array.Length;
		if (num == 0)
		{
			// With no entries the step is still int.MaxValue, so the scan loop is never reached.
			return;
		}
		long time = start;
		for (int i = 0; i < array.Length; i++)
		{
			array[i].Cursor.GotoX(start);
		}
		// Nothing to scan when start is already at or past the end.
		if (start >= TimeBounds.End)
		{
			return;
		}
		while (true)
		{
			bool flag = false;
			TriggerEntry[] triggerEntries = entries;
			for (int i = 0; i < triggerEntries.Length; i++)
			{
				TriggerEntry entry = triggerEntries[i];
				IChannelIterator cursor = entry.Cursor;
				cursor.NextX(time);
				// Entries without a sample exactly at this time are skipped for this time.
				if (cursor.CurrentX != time)
				{
					continue;
				}
				bool currentBool = cursor.CurrentBool;
				if (edgeTrigger)
				{
					if (!entry.PreviousState && currentBool && !flag)
					{
						buffer.Append(new SamplePoint(time, entry.Signal.Name, entry.Signal.Comment1));
						// Later rising edges at the same time are not recorded, but their
						// PreviousState is still updated below.
						flag = true;
					}
					entry.PreviousState = currentBool;
					continue;
				}
				if (currentBool)
				{
					buffer.Append(new SamplePoint(time, entry.Signal.Name, entry.Signal.Comment1));
					// In level mode, only the first high signal in entry order is recorded, and
					// the entries after it are not examined for this time.
					break;
				}
			}
			// With step 10, start 100 and End 130, the times scanned are 100, 110 and 120.
			time += step;
			if (time >= TimeBounds.End)
			{
				break;
			}
		}
	}
}
