// The rest of RecordBuffer2: samples are kept run-length coded, two bytes a record (the value as a byte and
// how many samples in a row have it, up to 255). The buffer holds 1000 records; when it is full the sample is
// refused and the caller writes the block (GetState) and starts a new one.
using System.Runtime.InteropServices;

internal partial class RecordBuffer2
{
	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool TrySetThreshold(float value)
	{
		byte sample = (byte)value;
		int position = this.RecordCount * 2;
		if (this.WrittenCount > 0)
		{
			if (this.Buffer[position] == sample && this.Buffer[position + 1] < 255)
			{
				this.Buffer[position + 1]++;
				this.WrittenCount++;
				return true;
			}
			if (position + 2 >= this.Buffer.Length)
			{
				return false;
			}
			this.RecordCount++;
			position += 2;
		}
		this.Buffer[position] = sample;
		this.Buffer[position + 1] = 1;
		this.WrittenCount++;
		return true;
	}
}
