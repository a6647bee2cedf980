// The rest of ChannelWriter and UnresampledChannelWriter (IBufferCursor): the begin and end of a block.
internal partial class ChannelWriter
{
	/// <summary>Starts a block at the position.</summary>
	public virtual void SetBegin(long position)
	{
		this.StartTime = position;
		this.Active = true;
		this.Started = false;
	}

	/// <summary>Ends the block: what is buffered goes to the archiver.</summary>
	public virtual void SetEnd(long position)
	{
		if (this.Active)
		{
			this.Commit();
		}
		this.Active = false;
	}
}

internal partial class UnresampledChannelWriter
{
	public virtual void SetBegin(long position)
	{
		this.StartTime = position;
		this.Active = true;
	}

	public virtual void SetEnd(long position)
	{
		if (this.Active)
		{
			this.Commit();
		}
		this.Active = false;
	}
}
