/*
 * Base for cursors that read or write one value in a byte buffer supplied by the caller. Attach
 * sets the buffer, Offset and Size. Reset returns Offset to 1 and Size to 0, as the constructor
 * does. Create chooses the subclass by data type, and subclasses supply processing, cloning and
 * sizing.
 */
using qualelia;

internal abstract partial class FrameCursor
{
	public int Offset;
	public int Size;
	protected byte[] buffer;
	protected int Length;
	protected bool active;

	public abstract bool Process(IChannelIterator iterator, long position);
	public abstract FrameCursor Clone();
	public abstract void Initialize(int count);
	public abstract void Prepare(int count);
	public abstract int Measure(int count);

	public virtual int DataSize
	{
		get{return Length;}
	}

	public virtual void Enable()
	{
		active = true;
	}

	public virtual void Disable()
	{
		active = false;
	}

	public void Reset()
	{
		Offset = 1;
		Size = 0;
	}

	public void Attach(byte[] arr, int offset, int size)
	{
		Offset = offset;
		buffer = arr;
		Size = size;
	}

	/// <summary>
	/// BOOL maps to Signal16Bit, the 8-bit and character types map to Signal24Bit, STRING maps to
	/// Signal32BitTech, and every other type maps to Signal32Bit.
	/// </summary>
	public static FrameCursor Create(DataType dataType)
	{
		switch (dataType)
		{
			case DataType.BOOL: 
				return new Signal16Bit();
			case DataType.SINT8: case DataType.UINT8: case DataType.BIT1: case DataType.BYTE: case DataType.CHAR:
				return new Signal24Bit();
			case DataType.STRING:
				return new Signal32BitTech();
		}
		return new Signal32Bit();
	}
	
	public virtual bool IsValid()
	{
		return true;
	}

	protected FrameCursor()
	{
		Offset = 1;
		Size = 0;
	}
}
