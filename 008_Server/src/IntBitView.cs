/*
 * Reads one flag bit from a 32-bit sample. Each Current getter loads the int at GetSamplePointer,
 * ANDs it with the mask and reports 0 or 1 in the requested type. WriteMarkerAndOffset reduces the
 * 32-bit mask to a 16-bit handle plus a byte offset. AtIndex copies the view or wraps it in a
 * ReplicatedSampleCursor.
 */
using qualelia;

/// <summary>
/// Represents a bool signal stored as a bit of a 32-bit word.
/// </summary>
internal class IntBitView : IPointOperation
{
	protected IntBitView(IntBitView original, int index) : base(original, index)
	{
		m_value = original.m_value;
	}

	public IntBitView(SignalId id, int length, int no, int value) : base (id, length, no)
	{
		m_value = value;
	}

	public override unsafe int WriteMarkerAndOffset(byte* array, ushort* channelHandles)
	{
		uint val = (uint) m_value;
		// Distance in bytes from array to the start of the data.
		int positionShift = (int) (G_mmemptr - array);

		// A mask with bits above the low 16 moves to the upper 16-bit half, two bytes further on
		// in little-endian memory: mask 0x00040000 gives offset plus 2 and handle 0x0004.
		if (val >= 0x00010000)
		{
			positionShift += 2;
			val = val >> 16;
		}

		*channelHandles = (ushort) val;

		// A mask below 0x10000 keeps the base offset and serves as its own handle.
		return positionShift;
	}

	// ---------------------------------------------------------------------------
	//
	// IChannelData members 
	//
	// ---------------------------------------------------------------------------
	public override bool IsDigital
	{
		get    
		{
			return true; 
		}
	}
	public override qualelia.DataType NativeDataType
	{
		get    
		{
			return qualelia.DataType.qualeliaBit; 
		}
	}
	public override float CurrentFloat
	{
		get    
		{
			unsafe
			{
				byte *p = GetSamplePointer();
			
				// The whole word is tested: sample 0x00040001 with mask 0x00040000 gives 1.
				return (*(int*)p & m_value) == 0 ? 0 : 1; 
			}
		}
	}
	public override short CurrentInt16
	{
		get    
		{ 
			unsafe 
			{	
				byte *p = GetSamplePointer();

				return (short) ((*(int*)p & m_value) == 0 ? 0 : 1);
			}
		}
	}
	public override bool CurrentBool
	{
		get    
		{ 
			unsafe 
			{
				byte *p = GetSamplePointer();
			
				return (*(int*)p & m_value) == 0 ? false : true;
			}
		}
	}
	public override uint CurrentUInt32
	{
		get    
		{
			unsafe 
			{
				byte *p = GetSamplePointer();

				return (uint) ((*(int*)p & m_value) == 0 ? 0 : 1);
			}
		}
	}
	public override double CurrentDouble
	{
		get    
		{ 
			unsafe 
			{
				byte *p = GetSamplePointer();

				return (*(int*)p & m_value) == 0 ? 0 : 1;
			}
		}
	}
	public override long CurrentInt64
	{
		get    
		{ 
			unsafe 
			{
				byte *p = GetSamplePointer();

				return (*(int*)p & m_value) == 0 ? 0 : 1;
			}
		}
	}

	public override IChannelIterator AtIndex(int no)
	{
		// Copies made for a no at or above m_Length keep the mask; smaller values repeat samples.
		return no>=m_Length ? new IntBitView(this, no) : new ReplicatedSampleCursor(this, no);
	}

	private int m_value;
}
