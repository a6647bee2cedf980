/*
 * Presents a source iterator as a Boolean channel for one signal and forwards all navigation to
 * that source. mask starts at -1, which marks it as unresolved. On the first GotoX it becomes 1 <<
 * SignalNr, and the source is replaced by its own AtIndex(source.xBase) view. The protected
 * constructor builds the resampled copy that AtIndex hands out for coarser timebases.
 */
using System;
using System.Runtime.InteropServices;

using qualelia;

internal partial class BitCursor : IChannelIterator, IComparable
{
	protected BitCursor(BitCursor other, int timebase)
	{
		this.signalId = other.signalId;
		this.source = other.source.AtIndex(timebase);
		// Example: SignalNr 5 gives mask 32.
		this.mask = 1 << (int)this.signalId.SignalNr;
	}

	public BitCursor(SignalId signalId, IChannelIterator source)
	{
		this.signalId = signalId;
		this.source = source;
		this.mask = -1;
	}

	public virtual SignalId SignalId
	{
		get
		{
			return this.signalId;
		}
	}

	public virtual int xBase
	{
		get
		{
			return this.source.xBase;
		}
	}

	public virtual bool Available
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			return true;
		}
	}

	public virtual DataType NativeDataType
	{
		get
		{
			return DataType.Boolean;
		}
	}

	public virtual void Next()
	{
		this.source.Next();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool IsEob()
	{
		return this.source.IsEob();
	}

	public virtual void GotoX(long x)
	{
		if (this.mask == -1)
		{
			this.mask = 1 << (int)this.signalId.SignalNr;
			// Happens once only, because the mask no longer equals -1 afterwards.
			this.source = this.source.AtIndex(this.source.xBase);
		}
		this.source.GotoX(x);
	}

	public virtual void NextX(long x)
	{
		this.source.NextX(x);
	}

	public virtual long CurrentX
	{
		get
		{
			return this.source.CurrentX;
		}
	}

	/// <summary>
	/// An index at or above the source's xBase gets a BitCursor over source.AtIndex(index). A finer
	/// index goes to ReplicatedSampleCursor.
	/// </summary>
	public virtual IChannelIterator AtIndex(int index)
	{
		if (index >= this.source.xBase)
		{
			return new BitCursor(this, index);
		}
		return new ReplicatedSampleCursor(this, index);
	}

	private SignalId signalId;

	private IChannelIterator source;

	private int mask;
}
