/*
 * Reads one flag bit from a 16-bit sample. Each Current getter loads the ushort at
 * GetSamplePointer, ANDs it with the mask and reports 0 or 1 in the requested type.
 * WriteMarkerAndOffset writes the mask as a 16-bit handle and returns the byte offset of the data.
 * AtIndex copies the view or wraps it in a ReplicatedSampleCursor.
 */
using qualelia;

/// <summary>
/// Represents a bool signal stored as a bit of a 16-bit word.
/// </summary>
internal class ShortBitView : IPointOperation
{
	protected ShortBitView(ShortBitView original, int index) : base(original, index)
	{
		m_value = original.m_value;
	}

	public ShortBitView(SignalId id, int length, int no, int value) : base (id, length, no)
	{
		// The mask is kept as an int, but only its low 16 bits can match the ushort sample, and
		// only those are written as the handle.
		m_value = value;
	}

	public override unsafe int WriteMarkerAndOffset(byte* array, ushort* channelHandles)
	{
		*channelHandles = (ushort) m_value;
		// Unlike IntBitView, no half is chosen here; the return is the distance in bytes from
		// array to G_mmemptr.
		return (int) (G_mmemptr - array);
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
			
				// Sample 0x8001 with mask 0x8000 gives 1; with mask 0x0002 it gives 0.
				return (*(ushort*)p & m_value) == 0 ? 0 : 1; 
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

				return (short) ((*(ushort*)p & m_value) == 0 ? 0 : 1);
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
			
				return (*(ushort*)p & m_value) == 0 ? false : true;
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

				return (uint) ((*(ushort*)p & m_value) == 0 ? 0 : 1);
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

				return (*(ushort*)p & m_value) == 0 ? 0 : 1;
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

				return (*(ushort*)p & m_value) == 0 ? 0 : 1;
			}
		}
	}

	public override IChannelIterator AtIndex(int no)
	{
		// Copies keep the mask; a no below m_Length repeats samples.
		return no>=m_Length ? new ShortBitView(this, no) : new ReplicatedSampleCursor(this, no);
	}

	/// <summary>
	/// Bit mask that selects the flag inside the 16-bit sample.
	/// </summary>
	private int m_value;
}
