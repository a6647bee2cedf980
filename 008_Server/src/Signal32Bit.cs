internal partial class Signal32Bit : FrameCursor
{
	protected Signal32Bit(int len) : base(len)
	{
	}

	public Signal32Bit() : base()
	{
	}

	/// <summary>
	/// Create returns this type for any data type it does not map elsewhere.
	/// </summary>
	public override int DataSize { get { return 5; } }

	public override FrameCursor Clone()
	{
		return new Signal32Bit(Length);
	}
}
