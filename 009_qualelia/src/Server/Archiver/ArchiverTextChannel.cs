/*
 * Identifies a text channel by its section name; ordering and sameness both rest on that name
 * alone.
 */
using System;

namespace qualelia.Server.Archiver
{
	[Serializable]
	public class ArchiverTextChannel : IComparable<ArchiverTextChannel>
	{
		public string SectionName;					// name of text section

		public ArchiverTextChannel(string sectionName)
		{
			SectionName = sectionName;
		}

		#region IComparable<ArchiverTextChannel> Members

		public int CompareTo(ArchiverTextChannel signal)
		{
			return SectionName.CompareTo(signal.SectionName);
		}

		#endregion

		/// <summary>
		/// Uses ordinal string equality, whereas CompareTo uses culture-sensitive string
		/// comparison.
		/// </summary>
		public bool IsSame(ArchiverTextChannel signal)
		{
			return SectionName == signal.SectionName;
		}
	}
}
