namespace qualelia.Logging
{
	/// <summary>Severity of a log entry.</summary>
	public enum Level
	{
		Exception,
		Warning,
		Info,
		Debug
	}
}
