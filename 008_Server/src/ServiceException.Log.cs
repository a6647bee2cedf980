using qualelia.Logging;

internal partial class ServiceException
{
	/// <summary>Writes the error to the server log when the exception is made.</summary>
	private void Log()
	{
		qualeliaLogger.Log(Level.Exception, Message);
	}
}
