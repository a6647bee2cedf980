/*
 * Records a text signal into a recording file. GetPosition is polled over a window from LastTime
 * to the stop position. A label timestamped inside that window is written at once while
 * protecting; otherwise, when maxLength is positive, it is buffered and stale entries are dropped.
 * The window end then becomes the next LastTime. SetPosition writes buffered values at or after
 * basePosition and switches to direct writing. SetMode writes the header and a channel_offset
 * placeholder whose position WriteChannelOffset later overwrites.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

internal class TimedValue
{
	public long Time;
	public string Value;

	public TimedValue(long time, string value)
	{
		Time = time;
		Value = value;
	}

	public override string ToString()
	{
		// Time is read as DateTime ticks.
		DateTime time = new DateTime(Time);
		return string.Format("Time: {0}\r\nValue: {1}", time.ToString(), Value);
	}
}

internal partial class TextChannel : ITransportControl
{
	protected RecordingFile Context;
	protected SignalBinding Descriptor;
	protected long LastTime;
	protected bool IsProtecting;
	protected long Offset;
	protected string Header;
	protected FilePosition Position;
	protected int ChannelOffset;
	protected LinkedList<TimedValue> Values;

	public TextChannel(RecordingFile context, SignalBinding descriptor)
	{
		Context = context;
		Descriptor = descriptor;
		StringBuilder header = new StringBuilder();
		header.AppendFormat("beginchannel:{0}\r\n", FileChannel.EncodeSignalId(descriptor.Signal));
		header.AppendFormat("name:{0}\r\n", descriptor.Section.Name);
		header.Append("$PDA_Typ:text\r\n");
		Header = header.ToString();
		IsProtecting = false;
		Values = new LinkedList<TimedValue>();
		Offset = 0;
	}

	public virtual void Reset()
	{
		Values.Clear();
		IsProtecting = false;
		ChannelOffset = -1;
		Offset = 0;
	}

	public virtual long GetPosition()
	{
		long end = Math.Min(Context.stopPosition, TimeBounds.MaxValue);
		long timestamp = Descriptor.Timestamp;
		// With LastTime 1000 and end 2000, a timestamp of 1500 is taken, but 900 and 2000 are not.
		if (timestamp >= LastTime && timestamp < end)
		{
			if (IsProtecting)
			{
				WriteValue(new TimedValue(timestamp, Descriptor.Label));
			}
			else if (Context.maxLength > 0)
			{
				LinkedListNode<TimedValue> node = Values.First;
				while (node != null)
				{
					LinkedListNode<TimedValue> next = node.Next;
					// Age counts from LastTime: with LastTime 10000 and maxLength 3000, an entry
					// at 6000 is removed and one at 7000 stays. next is read first because Remove
					// detaches the node.
					if (LastTime - node.Value.Time > Context.maxLength)
						Values.Remove(node);
					node = next;
				}
				Values.AddLast(new TimedValue(Descriptor.Timestamp, Descriptor.Label));
			}
		}
		// Returns the span covered, then moves the window start to its end.
		long elapsed = end - LastTime;
		LastTime = end;
		return elapsed;
	}

	public virtual void Start()
	{
	}

	public virtual void Stop()
	{
		// Closes the channel with an empty label at LastTime.
		WriteValue(new TimedValue(LastTime, ""));
	}

	public virtual void SetPosition(long position)
	{
		IsProtecting = true;
		foreach (TimedValue value in Values)
		{
			if (value.Time >= Context.basePosition)
				WriteValue(value);
		}
		Values.Clear();
	}

	public virtual void SetMode(SeekMode mode)
	{
		TextStreamWriter writer = Context.textOut;
		if (mode == SeekMode.FromStart)
		{
			writer.WriteFormatted(Header);
			Position.Value = (int)Context.stream.Position;
			int offset = ChannelOffset >= 0 ? ChannelOffset : 0;
			writer.WriteFormatted("channel_offset:{0}\r\n", FileChannel.EncodeOffset(offset));
			writer.WriteFormatted("endchannel:\r\n");
		}
	}

	public virtual void SetOffset(long offset)
	{
		LastTime = offset;
	}

	protected void WriteChannelOffset(int offset)
	{
		Context.stream.Seek(Position.Value, SeekOrigin.Begin);
		Context.textOut.WriteFormatted("channel_offset:{0}\r\n", FileChannel.EncodeOffset(offset));
		Context.stream.Flush();
	}

	protected struct FilePosition
	{
		public int Value;
	}
}
