/*
 * Holds the settings of a periodic trigger: period, start time, sample count, whether to fire at
 * the start, and an end bound. Values come either directly or from a TriggerConfiguration. Both
 * constructors set the end bound to Int64.MaxValue, the largest tick value.
 */
using qualelia.Server.Archiver;
using System;
using System.Runtime.InteropServices;

internal partial class PeriodicTrigger : IEventSink
{
	protected bool KeepLast;

	protected int Count;

	protected bool TriggerAtStart;

	protected long Period;

	protected long StartTime;

	protected long EndTicks;

	public PeriodicTrigger(long period, long startTime, long samples, [MarshalAs(UnmanagedType.U1)] bool trigger_beginning)
	{
		this.KeepLast = false;
		// The long sample count is cast to int.
		this.Count = (int)samples;
		this.Period = period;
		this.StartTime = startTime;
		this.TriggerAtStart = trigger_beginning;
		this.EndTicks = 0x7fffffffffffffff;
	}

	public PeriodicTrigger(TriggerConfiguration conf, [MarshalAs(UnmanagedType.U1)] bool SingleShot, int samples)
	{
		// The single-shot flag from the caller becomes KeepLast; the direct constructor always
		// sets it false.
		this.KeepLast = SingleShot;
		this.Count = samples;
		this.TriggerAtStart = conf.PeriodicTrigger.TriggerAtStart;
		TimeSpan period = conf.PeriodicTrigger.Period;
		this.Period = period.Ticks;
		period = conf.PeriodicTrigger.StartTime;
		this.StartTime = period.Ticks;
		this.EndTicks = 0x7fffffffffffffff;
	}
}
