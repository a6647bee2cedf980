/*
 * Decodes a signed 24-bit little-endian sample into a double, computed as scale times the raw
 * value plus offset. AtIndex builds copies, or a ReplicatedSampleCursor, for other spacings.
 */
using qualelia;

/// <summary>
/// Represents a signed 24-bit sample with scale and offset.
/// </summary>
internal class Int24ScaledView : IPointOperation
{
	protected Int24ScaledView(Int24ScaledView original, int index) : base(original, index)
	{
		m_scale = original.m_scale;
		m_offset = original.m_offset;
	}

	public Int24ScaledView(SignalId id, int length, int no, double scale, double offset) : base (id, length, no)
	{
		m_offset = offset;
		m_scale = scale;
	}

	// ---------------------------------------------------------------------------
	//
	// IChannelData members 
	//
	// ---------------------------------------------------------------------------
	public override qualelia.DataType NativeDataType
	{
		get    
		{
			return qualelia.DataType.qualeliaInt24; 
		}
	}
	public override double CurrentDouble
	{
		get    
		{
			unsafe
			{
				byte *p = GetSamplePointer();

				// p[2] is cast to sbyte so the sign carries up: bytes 00 00 FF give raw -65536,
				// and with scale 0.5 and offset 1 the result is -32767.
				return m_scale * ((((sbyte) p[2]) << 8 | p[1]) << 8 | p[0]) + m_offset;
			}
		}
	}

	public override IChannelIterator AtIndex(int no)
	{
		// Copies keep the scale and the offset.
		return no>=m_Length ? new Int24ScaledView(this, no) : new ReplicatedSampleCursor(this, no);
	}

	private double m_scale;
	private double m_offset;
}
