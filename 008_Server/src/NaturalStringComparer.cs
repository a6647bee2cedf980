using System.Collections;

internal partial class NaturalStringComparer : IComparer
{
	public NaturalStringComparer()
	{
	}

	public virtual int Compare(object x, object y)
	{
		string right;
		string left = x as string;
		right = y as string;
		if (left == null || right == null)
		{
			return -1;
		}
		return NaturalStringComparer.CompareStrings(left, right);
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
