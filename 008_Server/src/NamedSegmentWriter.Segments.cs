// The rest of NamedSegmentWriter: the text segments, one per section of the technostring it writes.
using System;
using System.Collections.Generic;
using qualelia.IoConfiguration;

internal partial class NamedSegmentWriter
{
	/// <summary>One segment of the text per section of the technostring (at its start index, of its length), blank.</summary>
	protected void InitializeSegments()
	{
		Segments = new Dictionary<string, ArraySegment<char>>();
		int length = 0;
		foreach (CTechnostringConfig.CTechnostringSection section in Writer.cti.Sections)
		{
			length = Math.Max(length, section.StartIndex + section.Length);
		}
		Buffer = new string(' ', length).ToCharArray();
		foreach (CTechnostringConfig.CTechnostringSection section in Writer.cti.Sections)
		{
			Segments[section.Name] = new ArraySegment<char>(Buffer, section.StartIndex, section.Length);
		}
	}
}
