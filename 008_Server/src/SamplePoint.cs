/*
 * Pairs a time with optional Value and Status strings.
 */
using qualelia.Server.Archiver;

internal class SamplePoint
{
	public long Time;

	public string Value;

	public string Status;

	/// <summary>
	/// The second argument is stored in Value and the third in Status.
	/// </summary>
	public SamplePoint(long timestamp, string eventText, string eventValue)
	{
		this.Time = timestamp;
		this.Value = eventText;
		this.Status = eventValue;
	}

	public SamplePoint(long timestamp)
	{
		this.Time = timestamp;
	}
}
