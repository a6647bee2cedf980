/// <summary>Receiver of the informational and error messages of a component (LogAdapter writes them to the application log).</summary>
internal interface ILogger
{
	void LogInfo(string message);

	void LogError(string message);
}
