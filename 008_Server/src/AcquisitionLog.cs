/*
 * Writes info and error messages through one shared logger and drops them without error while that
 * logger is null or not open. Error overloads log at the Exception level, and each error message
 * gets the same "**** ERROR **** : " prefix. The overloads differ only in how many format
 * arguments they take before the text is built.
 */
using System;
using qualelia.Logging;

internal partial class AcquisitionLog
{
	/// <summary>
	/// Shared by every overload and by Close. While it is null or closed, each call is a no-op.
	/// </summary>
	private static Logger logger;

	public static void Info(string format, params object[] args)
	{
		if (logger != null && logger.IsOpen)
		{
			// The format string is expanded only after the open check, so formatting costs nothing
			// while logging is off.
			logger.Log(Level.Info, string.Format(format, args));
		}
	}

	public static void Info(string format, object arg1, object arg2, object arg3, object arg4, object arg5)
	{
		if (logger != null && logger.IsOpen)
		{
			logger.Log(Level.Info, string.Format(format, arg1, arg2, arg3, arg4, arg5));
		}
	}

	public static void Info(string format, object arg1, object arg2, object arg3, object arg4)
	{
		if (logger != null && logger.IsOpen)
		{
			logger.Log(Level.Info, string.Format(format, arg1, arg2, arg3, arg4));
		}
	}

	public static void Info(string format, object arg1, object arg2, object arg3)
	{
		if (logger != null && logger.IsOpen)
		{
			// The overloads with three or fewer arguments pass the format and arguments to
			// LogFormat instead of building the string here.
			logger.LogFormat(Level.Info, format, arg1, arg2, arg3);
		}
	}

	public static void Info(string format, object arg1, object arg2)
	{
		if (logger != null && logger.IsOpen)
		{
			logger.LogFormat(Level.Info, format, arg1, arg2);
		}
	}

	public static void Info(string format, object arg1)
	{
		if (logger != null && logger.IsOpen)
		{
			logger.LogFormat(Level.Info, format, arg1);
		}
	}

	public static void Info(string message)
	{
		if (logger != null && logger.IsOpen)
		{
			logger.Log(Level.Info, message);
		}
	}

	public static void Error(string format, params object[] args)
	{
		if (logger != null && logger.IsOpen)
		{
			// Error text is always built locally, because the prefix has to go in front of the
			// already formatted message.
			logger.Log(Level.Exception, "**** ERROR **** : " + string.Format(format, args));
		}
	}

	public static void Error(string format, object arg1, object arg2, object arg3, object arg4, object arg5)
	{
		if (logger != null && logger.IsOpen)
		{
			logger.Log(Level.Exception, "**** ERROR **** : " + string.Format(format, arg1, arg2, arg3, arg4, arg5));
		}
	}

	public static void Error(string format, object arg1, object arg2, object arg3, object arg4)
	{
		if (logger != null && logger.IsOpen)
		{
			logger.Log(Level.Exception, "**** ERROR **** : " + string.Format(format, arg1, arg2, arg3, arg4));
		}
	}

	public static void Error(string format, object arg1, object arg2, object arg3)
	{
		if (logger != null && logger.IsOpen)
		{
			logger.Log(Level.Exception, "**** ERROR **** : " + string.Format(format, arg1, arg2, arg3));
		}
	}

	public static void Error(string format, object arg1, object arg2)
	{
		if (logger != null && logger.IsOpen)
		{
			logger.Log(Level.Exception, "**** ERROR **** : " + string.Format(format, arg1, arg2));
		}
	}

	public static void Error(string format, object arg1)
	{
		if (logger != null && logger.IsOpen)
		{
			logger.Log(Level.Exception, "**** ERROR **** : " + string.Format(format, arg1));
		}
	}

	public static void Error(string message)
	{
		if (logger != null && logger.IsOpen)
		{
			logger.Log(Level.Exception, "**** ERROR **** : " + message);
		}
	}

	/// <summary>
	/// Closes only an open logger. The reference is kept, so later calls still go through the same
	/// null and open checks.
	/// </summary>
	public static void Close()
	{
		if (logger != null && logger.IsOpen)
		{
			logger.Close();
		}
	}
}
