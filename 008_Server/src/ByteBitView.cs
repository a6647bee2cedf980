/*
 * Reads one flag bit from a byte sample. Each Current getter fetches the sample byte through
 * GetSamplePointer, ANDs it with the stored mask and reports 0 or 1, or false or true, in the
 * requested type. WriteMarkerAndOffset writes the mask to the handle output and returns a byte
 * offset. AtIndex makes a copy for another spacing or wraps this view in a ReplicatedSampleCursor.
 */
using qualelia;

/// <summary>
/// Represents a bool signal stored as a bit of a byte.
/// </summary>
internal class ByteBitView : IPointOperation
{
	protected ByteBitView(ByteBitView original, int index) : base(original, index)
	{
		m_value = original.m_value;
	}

	public ByteBitView(SignalId id, int length, int no, int value) : base (id, length, no)
	{
		// Only the low 8 bits of value are kept, so 0x104 becomes the mask 0x04.
		m_value = (byte) value;
	}

	public override unsafe int WriteMarkerAndOffset(byte* array, ushort* channelHandles)
	{
		*channelHandles = m_value;
		// The mask goes out as the handle, and the return is the distance in bytes from array to
		// G_mmemptr.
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
			
				// Any set bit under the mask gives 1: sample 0x0C with mask 0x04 gives 1, and with
				// mask 0x02 it gives 0.
				return (byte) (*p & m_value) == 0 ? 0 : 1; 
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

				return (short) ((byte) (*p & m_value) == 0 ? 0 : 1);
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
			
				return (byte) (*p & m_value) == 0 ? false : true;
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

				return (uint) ((byte) (*p & m_value) == 0 ? 0 : 1);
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

				return (byte)(*p & m_value) == 0 ? 0 : 1;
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

				return (byte)(*p & m_value) == 0 ? 0 : 1;
			}
		}
	}

	public override IChannelIterator AtIndex(int no)
	{
		// A no at or above m_Length gives a copy that keeps the mask; smaller values repeat
		// samples.
		return no>=m_Length ? new ByteBitView(this, no) : new ReplicatedSampleCursor(this, no);
	}

	/// <summary>
	/// Bit mask that selects the flag inside the sample byte.
	/// </summary>
	private byte m_value;
}
