/*
 * Collects 5-byte records in a 5000-byte buffer. GetState copies (RecordCount+1) records, for
 * example 3 records give 20 bytes. It returns null when nothing is written. ResetThreshold zeroes
 * the counters but leaves the bytes.
 */
using System;

internal partial class RecordBuffer5 : IThresholdMonitor
{
	public RecordBuffer5()
	{
		this.RecordCount = 0;
		this.WrittenCount = 0;
		this.Buffer = new byte[5000];
	}

	public virtual EncodedBlock GetState()
	{
		if (this.WrittenCount == 0)
		{
			return null;
		}
		byte[] data = new byte[(this.RecordCount + 1) * 5];
		Array.Copy(this.Buffer, data, data.Length);
		// WrittenCount fills the block's scale slot.
		return new EncodedBlock(this.WrittenCount, this.RecordCount + 1, data);
	}

	public virtual void ResetThreshold()
	{
		this.WrittenCount = 0;
		this.RecordCount = 0;
	}

	protected byte[] Buffer;

	protected int RecordCount;

	protected int WrittenCount;
}
