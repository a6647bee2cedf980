/*
 * Orders channels so active ones come first, then by lowest set bit index, then byte offset, then
 * mask.
 */
using System.Collections.Generic;

internal class ActiveChannelComparer : IComparer<AnalogChannel2>
{
	public virtual int Compare(AnalogChannel2 s1, AnalogChannel2 s2)
	{
		if (s1.Active != s2.Active)
		{
			// An active s1 keeps -1 and sorts first; an inactive s1 flips it to +1 and sorts
			// after.
			int num = -1;
			if (!s1.Active)
			{
				num = -num;
			}
			return num;
		}
		if (s1.FindLowestBitIndex() != s2.FindLowestBitIndex())
		{
			return s1.FindLowestBitIndex() - s2.FindLowestBitIndex();
		}
		int offset1 = s1.offset;
		int offset2 = s2.offset;
		if (offset1 != offset2)
		{
			return offset1 - offset2;
		}
		return s1.mask - s2.mask;
	}
}
