/*
 * Builds one fixed-width text record per call by having each formatter in Fields append its
 * column, then passes the record to Writer.WriteText. A column is fixed text, a channel's value at
 * the record time run through a custom format, or a binding's label. Start empties Fields and
 * drops Cursor, so a record written afterwards is an empty string. SetActive only clears the fault
 * flag.
 */
using System.Text;
using qualelia;
using qualelia.IoConfiguration;

internal class FormattedRecordChannel : IInterfaceController
{
	protected TechnostringReceiver Writer;
	protected bool Running;
	protected bool IsFaulted;
	protected IStringFormatter[] Fields;
	protected SignalId TriggerSignal;
	protected IChannelIterator Cursor;
	protected bool IsClosed;

	public virtual void SetActive(bool active)
	{
		IsFaulted = false;
	}

	public virtual void Start()
	{
		Running = false;
		Fields = new IStringFormatter[0];
		Cursor = null;
	}

	public virtual bool IsRunning()
	{
		return Running;
	}

	public virtual void Configure(CTechnostringInterfaceConfig theConnections)
	{
	}

	public virtual string Status
	{
		get { return Running ? "Running" : "Stopped"; }
	}

	public virtual bool Error
	{
		get { return IsFaulted; }
	}

	public virtual bool UsesRawFrames
	{
		get { return false; }
	}

	/// <summary>
	/// Fields order is the column order, and every formatter gets the same time and relative flag.
	/// </summary>
	protected void WriteRecord(bool isLast, long time, bool relative)
	{
		StringBuilder record = new StringBuilder();
		for (int index = 0; index < Fields.Length; index++)
			Fields[index].AppendValue(record, time, relative);
		Writer.WriteText(record.ToString(), isLast, time);
	}

	protected class FixedTextField : IStringFormatter
	{
		private string text;

		/// <summary>
		/// Fits value to exactly width chars: "AB" at width 4 becomes "AB  ", and "ABCDE" at width
		/// 3 becomes "ABC". A null value throws.
		/// </summary>
		public FixedTextField(string value, int width)
		{
			if (value.Length == width)
				text = value;
			else if (value.Length < width)
				text = value.PadRight(width);
			else
				text = value.Substring(0, width);
		}

		public virtual void AppendValue(StringBuilder builder, long time, bool relative)
		{
			builder.Append(text);
		}
	}

	protected class CustomFormatField : IStringFormatter
	{
		private IChannelIterator cursor;
		private CustomTechnoFormat format;
		private int width;

		public CustomFormatField(IChannelIterator cursor, CustomTechnoFormat format, int width)
		{
			this.cursor = cursor;
			this.format = format;
			this.width = width;
		}

		public virtual void AppendValue(StringBuilder builder, long time, bool relative)
		{
			// Relative times are measured from the cursor's xBase: time 1500 with xBase 1000 moves
			// the cursor to 500.
			if (relative)
				time -= cursor.xBase;
			cursor.GotoX(time);
			string value = format.Format(cursor.CurrentDouble);
			if (value.Length < width)
				value = value.PadRight(width);
			else if (value.Length > width)
				value = value.Substring(0, width);
			builder.Append(value);
		}
	}

	protected class ChannelValueField : IStringFormatter
	{
		private SignalBinding binding;
		private int width;

		public ChannelValueField(SignalBinding binding, int width)
		{
			this.binding = binding;
			this.width = width;
		}

		public virtual void AppendValue(StringBuilder builder, long time, bool relative)
		{
			// Writes the current label only; time and relative are ignored.
			string value = binding.Label;
			if (value.Length < width)
				value = value.PadRight(width);
			else if (value.Length > width)
				value = value.Substring(0, width);
			builder.Append(value);
		}
	}
}
