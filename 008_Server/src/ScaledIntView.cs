/*
 * Reads a 32-bit 16.16 fixed-point sample from block-organised memory and returns it in the
 * requested type after scale and offset. ReadSingle finds the cell and converts it to a float.
 * Each Current getter applies scale and offset to that float in double arithmetic, then casts the
 * result.
 */
using qualelia;

/// <summary>
/// Represents a 16.16 fixed point sample with scale and offset.
/// </summary>
internal class ScaledIntView : IPointOperation
{
	protected ScaledIntView(ScaledIntView original, int index) : base(original, index)
	{
		m_scale = original.m_scale;
		m_offset = original.m_offset;
	}

	public ScaledIntView(SignalId id, int length, int no, double scale, double offset) : base (id, length, no)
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
			return qualelia.DataType.qualeliaFixedPoint; 
		}
	}
	public override float CurrentFloat
	{
		get    
		{
			return (float) (ReadSingle() * m_scale + m_offset);
		}
	}
	public override short CurrentInt16
	{
		get    
		{
			// The cast goes through int to short, which drops the fraction: 7.8 gives 7.
			return (short) (int) (ReadSingle() * m_scale + m_offset);
		}
	}
	public override bool CurrentBool
	{
		get    
		{
			// True whenever the scaled value, offset included, is non-zero: raw 0 with offset 2 is
			// true.
			return ReadSingle() * m_scale + m_offset != 0d;
		}
	}
	public override uint CurrentUInt32
	{
		get    
		{
			return (uint) (ReadSingle() * m_scale + m_offset);
		}
	}
	public override double CurrentDouble
	{
		get    
		{
			return ReadSingle() * m_scale + m_offset;
		}
	}
	public override long CurrentInt64
	{
		get    
		{
			return (long) (ReadSingle() * m_scale + m_offset);
		}
	}

	public override IChannelIterator AtIndex(int no)
	{
		// Copies keep the scale and the offset; a no below m_Length repeats samples.
		return no>=m_Length ? new ScaledIntView(this, no) : new ReplicatedSampleCursor(this, no);
	}

	/// <summary>
	/// Multiplying the raw int by 1/65536 turns 16.16 into a real value: raw 98304 gives 1.5. The
	/// result is narrowed to float, so it has float precision.
	/// </summary>
	protected override unsafe float ReadSingle()
	{
		// This is the number of cells per block, and the sample number splits into a block and a
		// cell within it: with 4 cells per block, sample 9 is cell 1 of block 2.
		int fullLength = IPointOperation.Time_Length / m_Length;
		int no = m_No;
		// Byte offset of the cell inside its block, added after the block's own offset of
		// Block_Stride per block.
		int offsetStart = m_ElementSize * (no % fullLength);

		// 16.16 fixed point value
		return (float) (*(int*)(IPointOperation.Block_Stride * (no / fullLength) + G_mmemptr + offsetStart) * 1.52587890625e-05);
	}

	private double m_scale;
	private double m_offset;
}
