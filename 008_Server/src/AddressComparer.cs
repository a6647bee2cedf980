using System.Collections.Generic;

internal class AddressComparer : IComparer<AnalogChannel2>
{
	public virtual int Compare(AnalogChannel2 s1, AnalogChannel2 s2)
	{
		int num2 = AnalogChannel2.Incr[(int)s1.Type];
		int num3 = AnalogChannel2.Incr[(int)s2.Type];
		int num4 = s1.offset;
		int num5 = s2.offset;
		if (num4 != num5)
		{
			return num4 - num5;
		}
		if (num2 != num3)
		{
			return num3 - num2;
		}
		int num6 = s1.mask;
		int num7 = s2.mask;
		if (num6 != num7)
		{
			return num6 - num7;
		}
		if (s1.FindLowestBitIndex() != s2.FindLowestBitIndex())
		{
			return s1.FindLowestBitIndex() - s2.FindLowestBitIndex();
		}
		if ((s1.Direction == LinkDirection.O) != (s2.Direction == LinkDirection.O))
		{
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
