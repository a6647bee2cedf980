/*
 * Scans a channel from a given time to the end of its buffer and appends the time of each matching
 * sample to a SampleBuffer. ValueGreater and ValueLess fire once per crossing of the threshold.
 * Increasing and Decreasing record every sample at or past it. The armed state lives in a field,
 * so crossings that span two Notify calls are still detected.
 */
using qualelia.Server.Archiver;

internal class ThresholdTrigger : IEventSink
{
	protected TriggerType Mode;

	protected double Threshold;

	protected bool IsArmed;

	protected IChannelIterator Cursor;

	/// <summary>
	/// Increasing and Decreasing never read IsArmed. The crossing modes start disarmed, so they
	/// first need a value on the other side of the threshold.
	/// </summary>
	public ThresholdTrigger(TriggerType type, double trigger, IChannelIterator source)
	{
		this.Mode = type;
		this.Threshold = trigger;
		this.Cursor = source;
		switch (type)
		{
			case TriggerType.Increasing:
			case TriggerType.Decreasing:
			{
				this.IsArmed = true;
				return;
			}
		}
		this.IsArmed = false;
	}

	/// <summary>
	/// The cursor is moved to ts before the mode is checked, even for modes that then do nothing.
	/// </summary>
	public virtual void Notify(long ts, SampleBuffer buffer)
	{
		this.Cursor.GotoX(ts);
		switch (this.Mode)
		{
			// With threshold 5, the values 7, 3, 6, 8, 4, 9 fire at 6 and at 9. The 7 does not
			// arm, 3 arms, 6 fires and disarms, and 4 re-arms. Values equal to the threshold
			// neither arm nor fire.
			case TriggerType.ValueGreater:
			{
				if (this.Cursor.IsEob())
				{
					return;
				}
				do
				{
					if (!this.IsArmed)
					{
						if (this.Cursor.CurrentDouble < this.Threshold)
						{
							this.IsArmed = true;
						}
					}
					else
					{
						if (this.Cursor.CurrentDouble > this.Threshold)
						{
							long currentX = this.Cursor.CurrentX;
							buffer.Append(new SamplePoint(currentX));
							this.IsArmed = false;
						}
					}
					this.Cursor.Next();
				}
				while (!this.Cursor.IsEob());
				return;
			}
			case TriggerType.ValueLess:
			{
				if (this.Cursor.IsEob())
				{
					return;
				}
				do
				{
					if (!this.IsArmed)
					{
						if (this.Cursor.CurrentDouble > this.Threshold)
						{
							this.IsArmed = true;
						}
					}
					else
					{
						if (this.Cursor.CurrentDouble < this.Threshold)
						{
							buffer.Append(new SamplePoint(this.Cursor.CurrentX));
							this.IsArmed = false;
						}
					}
					this.Cursor.Next();
				}
				while (!this.Cursor.IsEob());
				return;
			}
			// There is no edge detection here: every value at or above the threshold is appended.
			// The buffer's own Interval may still thin the result.
			case TriggerType.Increasing:
			{
				if (this.Cursor.IsEob())
				{
					return;
				}
				do
				{
					if (this.Cursor.CurrentDouble >= this.Threshold)
					{
						buffer.Append(new SamplePoint(this.Cursor.CurrentX));
					}
					this.Cursor.Next();
				}
				while (!this.Cursor.IsEob());
				return;
			}
			case TriggerType.Decreasing:
			{
				if (this.Cursor.IsEob())
				{
					break;
				}
				do
				{
					if (this.Cursor.CurrentDouble <= this.Threshold)
					{
						buffer.Append(new SamplePoint(this.Cursor.CurrentX));
					}
					this.Cursor.Next();
				}
				while (!this.Cursor.IsEob());
				break;
			}
			default:
			{
				return;
			}
		}
	}
}
