/*
 * Orders channels by byte offset, then by mask value; the subtraction gives the sign of the
 * result.
 */
using System.Collections.Generic;

internal class OffsetMaskComparer : IComparer<AnalogChannel2>
{
	public virtual int Compare(AnalogChannel2 s1, AnalogChannel2 s2)
	{
		int offset1 = s1.offset;
		int offset2 = s2.offset;
		if (offset1 != offset2)
		{
			return offset1 - offset2;
		}
		return s1.mask - s2.mask;
	}
}
