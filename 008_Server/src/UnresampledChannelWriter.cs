/*
 * Buffers up to 1000 unresampled floats and commits them to the sink under the fixed channel key
 * -2. MoveTo records a start position, and Rewind clears Active.
 */
using System;

internal partial class UnresampledChannelWriter : IBufferCursor
{
	public UnresampledChannelWriter(EntryCoilArchiver sink)
	{
		this.Sink = sink;
		this.Buffer = new FloatBuffer();
		this.Active = false;
		this.StartTime = 0L;
	}

	public virtual void MoveTo(long position)
	{
		this.StartTime = position;
	}

	public virtual void Rewind()
	{
		this.Active = false;
	}

	public virtual void Commit()
	{
		// When the buffer is empty ToArray returns null, so nothing is sent.
		float[] array = this.Buffer.ToArray();
		if (array != null)
		{
			this.Sink.AddSample(-2, array);
			this.Buffer.Clear();
		}
	}

	protected EntryCoilArchiver Sink;

	protected FloatBuffer Buffer;

	protected long StartTime;

	protected bool Active;

	protected float Step;

	protected float Interval;

	protected long Offset;
}
