/*
 * Instance implementation of ISignalLog that writes to one static logger shared by all instances.
 * LogInfo overloads log at Info level, and LogError overloads log at Exception level behind an
 * "**** ERROR **** : " prefix. Each method first checks that the logger is set and open and
 * otherwise drops the message; the static Close closes it only when it is open.
 */
using qualelia.Logging;

internal class DiagnosticLogger : ISignalLog
{
	/// <summary>
	/// Static, so every DiagnosticLogger instance writes to the same logger and Close affects all
	/// of them.
	/// </summary>
	private static Logger logger;

	/// <summary>
	/// Methods are virtual so a subclass can redirect or filter output. Overloads with four or five
	/// arguments format through string.Format, and shorter ones through LogFormat.
	/// </summary>
	public virtual void LogInfo(string format, object arg0, object arg1, object arg2, object arg3, object arg4)
	{
		if (logger != null && logger.IsOpen)
		{
			logger.Log(Level.Info, string.Format(format, arg0, arg1, arg2, arg3, arg4));
		}
	}

	public virtual void LogInfo(string format, object arg0, object arg1, object arg2, object arg3)
	{
		if (logger != null && logger.IsOpen)
		{
			logger.Log(Level.Info, string.Format(format, arg0, arg1, arg2, arg3));
		}
	}

	public virtual void LogInfo(string format, object arg0, object arg1, object arg2)
	{
		if (logger != null && logger.IsOpen)
		{
			logger.LogFormat(Level.Info, format, arg0, arg1, arg2);
		}
	}

	public virtual void LogInfo(string format, object arg0, object arg1)
	{
		if (logger != null && logger.IsOpen)
		{
			logger.LogFormat(Level.Info, format, arg0, arg1);
		}
	}

	public virtual void LogInfo(string format, object arg0)
	{
		if (logger != null && logger.IsOpen)
		{
			logger.LogFormat(Level.Info, format, arg0);
		}
	}

	public virtual void LogInfo(string format)
	{
		if (logger != null && logger.IsOpen)
		{
			logger.Log(Level.Info, format);
		}
	}

	public virtual void LogError(string format, object arg0, object arg1, object arg2, object arg3, object arg4)
	{
		if (logger != null && logger.IsOpen)
		{
			logger.Log(Level.Exception, "**** ERROR **** : " + string.Format(format, arg0, arg1, arg2, arg3, arg4));
		}
	}

	public virtual void LogError(string format, object arg0, object arg1, object arg2, object arg3)
	{
		if (logger != null && logger.IsOpen)
		{
			logger.Log(Level.Exception, "**** ERROR **** : " + string.Format(format, arg0, arg1, arg2, arg3));
		}
	}

	public virtual void LogError(string format, object arg0, object arg1, object arg2)
	{
		if (logger != null && logger.IsOpen)
		{
			logger.Log(Level.Exception, "**** ERROR **** : " + string.Format(format, arg0, arg1, arg2));
		}
	}

	public virtual void LogError(string format, object arg0, object arg1)
	{
		if (logger != null && logger.IsOpen)
		{
			logger.Log(Level.Exception, "**** ERROR **** : " + string.Format(format, arg0, arg1));
		}
	}

	public virtual void LogError(string format, object arg0)
	{
		if (logger != null && logger.IsOpen)
		{
			logger.Log(Level.Exception, "**** ERROR **** : " + string.Format(format, arg0));
		}
	}

	/// <summary>
	/// The text goes to the log without string.Format, so braces in it stay as written.
	/// </summary>
	public virtual void LogError(string format)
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
