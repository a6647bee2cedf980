/*
 * Combines a CursorBase with a second ILimitRange cursor, both read from the same origin at a
 * fixed interval. SetLowerLimit restarts both cursors at Origin and records their first samples.
 * It then applies the given limit through SetUpperLimit. Callers loop until IsWithinLimits returns
 * true.
 */
using System.Runtime.InteropServices;

internal partial class CombinedCursor : ILimitRange
{
	public CombinedCursor(CursorBase first, ILimitRange second, float origin, float interval)
	{
		this.First = first;
		this.Second = second;
		this.Interval = interval;
		this.Origin = origin;
		this.Value = 0f;
		this.Position = 0f;
		this.Finished = false;
		this.Done = false;
	}

	public virtual float CurrentSample
	{
		get
		{
			return this.Value;
		}
	}

	public virtual void SetLowerLimit(float limit)
	{
		this.Finished = false;
		this.Done = false;
		float origin = this.Origin;
		// Both cursors restart at Origin, not at the limit argument.
		this.Position = origin;
		this.First.Start(origin);
		this.Second.SetLowerLimit(this.Position);
		this.FirstValue = ((ILimitRange)this.First).CurrentSample;
		this.SecondValue = this.Second.CurrentSample;
		this.SetUpperLimit(limit);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool IsWithinLimits()
	{
		// Returns Done, which callers use as the stop condition.
		return this.Done;
	}

	protected CursorBase First;

	protected ILimitRange Second;

	protected float Interval;

	protected float Origin;

	protected float Position;

	protected float Value;

	protected float FirstValue;

	protected float SecondValue;

	protected bool Finished;

	protected bool Done;
}
