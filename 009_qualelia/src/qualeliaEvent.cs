/*
 * Holds one logbook event: its source, description, severity and moment. Description is the only
 * value that can change after construction. An event is built from explicit values, from the
 * current local time, or from a Windows event log entry whose entry type is mapped to a message
 * type.
 */
using System;

namespace qualelia
{
	/// <summary>
	/// Represents a logbook event
	/// </summary>
	[Serializable]
	public class qualeliaEvent
	{
		#region Members
		private qualeliaMessageType _type;

		private string _source;

		private string _description;

		private DateTime _datetime;
		#endregion

		#region Constructors
		/// <summary>
		/// Constructs a new event
		/// </summary>
		/// <param name="src">Source of the event.</param>
		/// <param name="description">Short textual description.</param>
		/// <param name="type">Type of the event.</param>
		public qualeliaEvent(string src, string description, qualeliaMessageType type)
		{
			_source = src;
			_description = description;
			_type = type;
			// DateTime.Now stamps the event with the local time at the moment it is constructed.
			_datetime = DateTime.Now;
		}
		public qualeliaEvent(string src, string description, qualeliaMessageType type, DateTime datetime)
		{
			_source = src;
			_description = description;
			_type = type;
			_datetime = datetime;
		}

		/// <summary>
		/// Constructs a new event based on a message already logged to an event log.
		/// </summary>
		public qualeliaEvent(string source, System.Diagnostics.EventLogEntry entry)
		{
			_source = source;
			_description = entry.Message;
			_datetime = entry.TimeGenerated;
			// Error, Information and Warning map directly; any other entry type, such as the audit
			// kinds, is recorded as Info.
			switch (entry.EntryType)
			{
				case System.Diagnostics.EventLogEntryType.Error:
					_type = qualeliaMessageType.Error;
					break;
				case System.Diagnostics.EventLogEntryType.Information:
					_type = qualeliaMessageType.Info;
					break;
				case System.Diagnostics.EventLogEntryType.Warning:
					_type = qualeliaMessageType.Warning;
					break;
				default:
					_type = qualeliaMessageType.Info;
					break;
			}
		}
		#endregion

		#region Copy Constructor

		/// <summary>
		/// Copy constructor
		/// </summary>
		public qualeliaEvent(qualeliaEvent srcEvent)
		{
			// Reads through the public getters, taking Time so that the full date and time is
			// copied, not only Date.
			_source = srcEvent.Source;
			_description = srcEvent.Description;
			_type = srcEvent.Type;
			_datetime = srcEvent.Time;
		}

		#endregion

		#region Properties
		/// <summary>
		///  Returns date when the event occurred.
		/// </summary>
		public DateTime Date
		{
			// Strips the time of day and returns midnight of the event's date; Time gives the full
			// stamp.
			get { return _datetime.Date; }
		}
		/// <summary>
		/// Returns date and time when the event occurred.
		/// </summary>
		public DateTime Time
		{
			get { return _datetime; }
		}

		/// <summary>
		/// Returns the type of the event.
		/// </summary>
		public qualeliaMessageType Type
		{
			get { return _type; }
		}

		/// <summary>
		/// Returns the source of the event.
		/// </summary>
		public string Source
		{
			get { return _source; }
		}

		/// <summary>
		/// Returns or sets the event description.
		/// </summary>
		public string Description
		{
			get { return _description; }
			set { _description = value; }
		}
		#endregion

	}
}
