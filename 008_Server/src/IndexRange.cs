/// <summary>
/// A plain start, end and length triple, with no checks between them.
/// </summary>
internal class IndexRange
{
	public IndexRange(int start, int end, int length)
	{
		this.Start = start;
		this.End = end;
		this.Length = length;
	}

	public int Start;

	public int End;

	public int Length;
}
