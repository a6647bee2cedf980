using System.Collections;

internal partial class NaturalStringComparer : IComparer
{
	public NaturalStringComparer()
	{
	}

	public virtual int Compare(object x, object y)
	{
		string str;
		string str1 = x as string;
		str = y as string;
		if (str1 == null || str == null)
		{
			return -1;
		}
		return NaturalStringComparer.CompareStrings(str1, str);
	}

	private unsafe static void ScanNumber(string text, int start, int* end, int* numberStart)
	{
		*numberStart = start;
		*end = start;
		bool inLeadingZeros = true;
		if (char.IsDigit(text, start))
		{
			do
			{
				if (inLeadingZeros && text[*end] == '0')
				{
					*numberStart = *numberStart + 1;
				}
				else
				{
					inLeadingZeros = false;
				}
				*end = *end + 1;
			}
			while (*end < text.Length && char.IsDigit(text, *end));
		}
	}
}
