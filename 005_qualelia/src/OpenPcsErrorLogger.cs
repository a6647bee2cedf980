/// <summary>
/// Logger whose LogError writes the message at debug level, with a prefix that marks it as an
/// OpenPCS symbol loading error.
/// </summary>
public class OpenPcsErrorLogger : LoggerBase
{
    public OpenPcsErrorLogger()
    {
    }

    public virtual void LogError(string message)
    {
        qualelia.Logging.qualeliaLogger.DebugFormat("Error loading OpenPCS symbols: {0}", new object[] { message });
    }
}
