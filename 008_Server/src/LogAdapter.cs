/// <summary>
/// Routes ILogger info and error messages into AppLog2's Info and Error.
/// </summary>
internal class LogAdapter : ILogger
{
	public virtual void LogInfo(string message)
	{
		AppLog2.Info(message);
	}

	public virtual void LogError(string message)
	{
		AppLog2.Error(message);
	}

	public LogAdapter()
	{
	}
}
