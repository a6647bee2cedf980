/*
 * Orders channels by address: byte offset first, then wider types first, then mask, then lowest
 * set bit index, then non-O channels before direction O channels.
 */
using System.Collections.Generic;

internal class AddressComparer : IComparer<AnalogChannel2>
{
	public virtual int Compare(AnalogChannel2 s1, AnalogChannel2 s2)
	{
		int size1 = AnalogChannel2.Incr[(int)s1.Type];
		int size2 = AnalogChannel2.Incr[(int)s2.Type];
		int offset1 = s1.offset;
		int offset2 = s2.offset;
		if (offset1 != offset2)
		{
			return offset1 - offset2;
		}
		if (size1 != size2)
		{
			// Reversed: with sizes 4 and 2 at one offset, 2 - 4 = -2 puts the 4-byte channel
			// first.
			return size2 - size1;
		}
		int mask1 = s1.mask;
		int mask2 = s2.mask;
		if (mask1 != mask2)
		{
			return mask1 - mask2;
		}
		if (s1.FindLowestBitIndex() != s2.FindLowestBitIndex())
		{
			return s1.FindLowestBitIndex() - s2.FindLowestBitIndex();
		}
		if ((s1.Direction == LinkDirection.O) != (s2.Direction == LinkDirection.O))
		{
			// If s1 is direction O and s2 is not, the result is +1, so the O channel sorts after.
			int num = 1;
			if (s1.Direction != LinkDirection.O)
			{
				num = -num;
			}
			return num;
		}
		return 0;
	}
}
