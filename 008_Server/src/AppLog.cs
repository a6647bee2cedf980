/*
 * Static logging helpers over the shared qualeliaLogger.Logger. Each LogInfo overload writes at
 * Info level, and each LogError overload writes at Exception level with an "**** ERROR **** : "
 * prefix. Every method, Close included, does nothing when the logger is null or not open, so calls
 * made before logging is set up or after it is closed are simply dropped.
 */
using qualelia.Logging;

internal class AppLog
{
	/// <summary>
	/// Read when the type is first initialised, so a logger assigned to qualeliaLogger.Logger later
	/// is not picked up here.
	/// </summary>
	private static Logger logger = qualeliaLogger.Logger;

	/// <summary>
	/// The four- and five-argument overloads build the text with string.Format before logging,
	/// while the shorter ones hand the arguments to LogFormat. string.Format throws FormatException
	/// for a placeholder index beyond the supplied arguments.
	/// </summary>
	public static void LogInfo(string format, object arg0, object arg1, object arg2, object arg3, object arg4)
	{
		if (logger != null && logger.IsOpen)
		{
			logger.Log(Level.Info, string.Format(format, arg0, arg1, arg2, arg3, arg4));
		}
	}

	public static void LogInfo(string format, object arg0, object arg1, object arg2, object arg3)
	{
		if (logger != null && logger.IsOpen)
		{
			logger.Log(Level.Info, string.Format(format, arg0, arg1, arg2, arg3));
		}
	}

	public static void LogInfo(string format, object arg0, object arg1, object arg2)
	{
		if (logger != null && logger.IsOpen)
		{
			logger.LogFormat(Level.Info, format, arg0, arg1, arg2);
		}
	}

	public static void LogInfo(string format, object arg0, object arg1)
	{
		if (logger != null && logger.IsOpen)
		{
			logger.LogFormat(Level.Info, format, arg0, arg1);
		}
	}

	public static void LogInfo(string format, object arg0)
	{
		if (logger != null && logger.IsOpen)
		{
			logger.LogFormat(Level.Info, format, arg0);
		}
	}

	public static void LogInfo(string format)
	{
		if (logger != null && logger.IsOpen)
		{
			logger.Log(Level.Info, format);
		}
	}

	public static void LogError(string format, object arg0, object arg1, object arg2, object arg3, object arg4)
	{
		if (logger != null && logger.IsOpen)
		{
			logger.Log(Level.Exception, "**** ERROR **** : " + string.Format(format, arg0, arg1, arg2, arg3, arg4));
		}
	}

	public static void LogError(string format, object arg0, object arg1, object arg2, object arg3)
	{
		if (logger != null && logger.IsOpen)
		{
			logger.Log(Level.Exception, "**** ERROR **** : " + string.Format(format, arg0, arg1, arg2, arg3));
		}
	}

	public static void LogError(string format, object arg0, object arg1, object arg2)
	{
		if (logger != null && logger.IsOpen)
		{
			logger.Log(Level.Exception, "**** ERROR **** : " + string.Format(format, arg0, arg1, arg2));
		}
	}

	public static void LogError(string format, object arg0, object arg1)
	{
		if (logger != null && logger.IsOpen)
		{
			logger.Log(Level.Exception, "**** ERROR **** : " + string.Format(format, arg0, arg1));
		}
	}

	public static void LogError(string format, object arg0)
	{
		if (logger != null && logger.IsOpen)
		{
			logger.Log(Level.Exception, "**** ERROR **** : " + string.Format(format, arg0));
		}
	}

	/// <summary>
	/// Unlike the overloads with arguments, this text is not passed through string.Format, so
	/// braces in it are kept as written.
	/// </summary>
	public static void LogError(string format)
	{
		if (logger != null && logger.IsOpen)
		{
			logger.Log(Level.Exception, "**** ERROR **** : " + format);
		}
	}

	public static void Close()
	{
		if (logger != null && logger.IsOpen)
		{
			logger.Close();
		}
	}
}
