/*
 * Extends the entry-coil archiver with a list of pre-welder channels, whose counts add to the base
 * coil and channel totals. ProcessRecord runs the base setup, then prepares each pre-welder
 * channel against this line, and then builds a cut tracker from the coil and reference signals.
 * RunCycle holds SyncRoot while it does three things in order: it advances every pre-welder
 * channel, runs the base cycle, and, if the tracker reports a cut, copies each channel's boolean
 * state at the cut time into the current entry coil's Flags.
 */
using System;
using System.Collections.Generic;
using qualelia;

internal partial class ChainedMeasurementLine : EntryCoilArchiver
{
	public List<PreWelderChannel> Channels2;

	public int LeftCount;

	public int RightCount;

	private CutTracker cutTracker;

	/// <summary>
	/// The totals include the extra counts, so a line with 3 coils and LeftCount 2 reports 5.
	/// </summary>
	public override int CoilCount => Coils.Length + LeftCount;

	public override int ChannelCount => Channels.Length + RightCount;

	public override void ProcessRecord(RecordingFile record, ChannelList signals)
	{
		base.ProcessRecord(record, signals);
		using (List<PreWelderChannel>.Enumerator enumerator = Channels2.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				enumerator.Current.Setup(this, record, signals);
			}
		}
		// Created after the base call and the channel setup, reading CoilSignal and
		// ReferenceSignal as they stand at that point.
		cutTracker = new CutTracker(CoilSignal, ReferenceSignal);
	}

	public override void RunCycle()
	{
		using (LockScope lockScope = new LockScope(SyncRoot))
		{
			// Pre-welder readers move forward before the base cycle runs, so ReadBoolAt below sees
			// data for this cycle.
			using (List<PreWelderChannel>.Enumerator enumerator = Channels2.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					enumerator.Current.Advance();
				}
			}
			base.RunCycle();
			long cutTime = 0L;
			// cutTime is filled in only when a cut is reported. Otherwise the coil flags stay
			// unchanged.
			if (cutTracker.TryGetCut(ref cutTime))
			{
				EntryCoilData coil = CurrentEntryCoil();
				// A fresh array on every cut, with one slot per pre-welder channel in the order of
				// Channels2.
				coil.Flags = new bool[Channels2.Count];
				for (int i = 0; i < Channels2.Count; i++)
				{
					coil.Flags[i] = Channels2[i].ReadBoolAt(cutTime);
				}
			}
		}
	}

	private partial class CutTracker
	{
		protected IChannelIterator leftCursor;

		protected IChannelIterator rightCursor;

		protected float bestDistance;

		protected bool hasCut;

		public CutTracker(IChannelIterator left, IChannelIterator right)
		{
			leftCursor = left;
			rightCursor = right;
			// Starts at the largest float, so the first distance it is compared with is smaller.
			bestDistance = float.MaxValue;
		}
	}
}
