using System.Collections.Generic;

internal class OffsetMaskComparer : IComparer<AnalogChannel2>
{
	public virtual int Compare(AnalogChannel2 s1, AnalogChannel2 s2)
	{
		int num = s1.offset;
		int num2 = s2.offset;
		if (num != num2)
		{
			return num - num2;
		}
		return s1.mask - s2.mask;
	}
}
