/*
 * Cursor subclasses of fixed width. Each overrides DataSize with a constant byte count: 1, 2, 3 or
 * 9. Each Clone makes a new instance of its own type that receives only the current Length, not
 * the buffer, Offset or Size.
 */
#region DataSizeClasses

internal partial class Signal8Bit : FrameCursor
{
	protected Signal8Bit(int len) : base(len)
	{
	}

	public Signal8Bit() : base()
	{
	}

	public override int DataSize { get { return 1; } }

	public override FrameCursor Clone()
	{
		return new Signal8Bit(Length);
	}
}

internal partial class Signal16Bit : FrameCursor
{
	protected Signal16Bit(int len) : base(len)
	{
	}

	public Signal16Bit() : base()
	{
	}

	public override int DataSize { get { return 2; } }

	public override FrameCursor Clone()
	{
		return new Signal16Bit(Length);
	}
}

internal partial class Signal24Bit : FrameCursor
{
	protected Signal24Bit(int len) : base(len)
	{
	}

	public Signal24Bit() : base()
	{
	}

	public override int DataSize { get { return 3; } }

	public override FrameCursor Clone()
	{
		return new Signal24Bit(Length);
	}
}

internal partial class Signal32BitTech : FrameCursor
{
	protected Signal32BitTech(int len) : base(len)
	{
	}

	public Signal32BitTech() : base()
	{
	}

	/// <summary>
	/// This is the cursor Create returns for STRING values.
	/// </summary>
	public override int DataSize { get { return 9; } }

	public override FrameCursor Clone()
	{
		return new Signal32BitTech(Length);
	}
}
#endregion
