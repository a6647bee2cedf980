// The rest of RecordBuffer5: samples are kept run-length coded, five bytes a record (the value as a float and
// how many samples in a row have it, up to 255). The buffer holds 1000 records; when it is full the sample is
// refused and the caller writes the block (GetState) and starts a new one.
using System;
using System.Runtime.InteropServices;

internal partial class RecordBuffer5
{
	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool TrySetThreshold(float value)
	{
		int position = this.RecordCount * 5;
		if (this.WrittenCount > 0)
		{
			if (BitConverter.ToSingle(this.Buffer, position) == value && this.Buffer[position + 4] < 255)
			{
				this.Buffer[position + 4]++;
				this.WrittenCount++;
				return true;
			}
			if (position + 5 >= this.Buffer.Length)
			{
				return false;
			}
			this.RecordCount++;
			position += 5;
		}
		Array.Copy(BitConverter.GetBytes(value), 0, this.Buffer, position, 4);
		this.Buffer[position + 4] = 1;
		this.WrittenCount++;
		return true;
	}
}
