/*
 * Pairs a timestamp with index ranges; the int timestamp is widened to long.
 */
using System.Collections.Generic;

internal class SampleGroup
{
	public SampleGroup(int timestamp)
	{
		this.Timestamp = timestamp;
		this.Groups = new List<IndexRange>();
	}

	public long Timestamp;

	public List<IndexRange> Groups;
}
