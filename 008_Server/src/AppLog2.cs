/*
 * Static logging front end that writes Info and Error messages through one shared private Logger.
 * Every method first checks that the logger exists and is open; otherwise the call returns at
 * once, so no formatting runs and a bad format string cannot throw. Error overloads log at the
 * Exception level with a fixed banner in front of the text. Info overloads log the text at Info
 * level without a banner.
 */
using qualelia.Logging;
using System;

internal class AppLog2
{
	/// <summary>
	/// The four- and five-argument Info overloads build the text here with string.Format, which
	/// throws FormatException if the pattern names an index past the supplied arguments.
	/// </summary>
	public static void Info(string format, object arg0, object arg1, object arg2, object arg3, object arg4)
	{
		if (AppLog2.logger != null && AppLog2.logger.IsOpen)
		{
			AppLog2.logger.Log(Level.Info, string.Format(format, new object[] { arg0, arg1, arg2, arg3, arg4 }));
		}
	}

	public static void Info(string format, object arg0, object arg1, object arg2, object arg3)
	{
		if (AppLog2.logger != null && AppLog2.logger.IsOpen)
		{
			AppLog2.logger.Log(Level.Info, string.Format(format, new object[] { arg0, arg1, arg2, arg3 }));
		}
	}

	public static void Info(string format, object arg0, object arg1, object arg2)
	{
		if (AppLog2.logger != null && AppLog2.logger.IsOpen)
		{
			AppLog2.logger.LogFormat(Level.Info, format, new object[] { arg0, arg1, arg2 });
		}
	}

	public static void Info(string format, object arg0, object arg1)
	{
		if (AppLog2.logger != null && AppLog2.logger.IsOpen)
		{
			AppLog2.logger.LogFormat(Level.Info, format, new object[] { arg0, arg1 });
		}
	}

	public static void Info(string format, object arg0)
	{
		if (AppLog2.logger != null && AppLog2.logger.IsOpen)
		{
			AppLog2.logger.LogFormat(Level.Info, format, new object[] { arg0 });
		}
	}

	/// <summary>
	/// The message is logged as given, so braces in it are not treated as placeholders.
	/// </summary>
	public static void Info(string message)
	{
		if (AppLog2.logger != null && AppLog2.logger.IsOpen)
		{
			AppLog2.logger.Log(Level.Info, message);
		}
	}

	/// <summary>
	/// Error overloads always format locally and then prepend the banner, e.g. Error("{0} failed",
	/// "Open") logs "**** ERROR **** : Open failed".
	/// </summary>
	public static void Error(string format, object arg0, object arg1, object arg2, object arg3, object arg4)
	{
		if (AppLog2.logger != null && AppLog2.logger.IsOpen)
		{
			AppLog2.logger.Log(Level.Exception, "**** ERROR **** : " + string.Format(format, new object[] { arg0, arg1, arg2, arg3, arg4 }));
		}
	}

	public static void Error(string format, object arg0, object arg1, object arg2, object arg3)
	{
		if (AppLog2.logger != null && AppLog2.logger.IsOpen)
		{
			AppLog2.logger.Log(Level.Exception, "**** ERROR **** : " + string.Format(format, new object[] { arg0, arg1, arg2, arg3 }));
		}
	}

	public static void Error(string format, object arg0, object arg1, object arg2)
	{
		if (AppLog2.logger != null && AppLog2.logger.IsOpen)
		{
			AppLog2.logger.Log(Level.Exception, "**** ERROR **** : " + string.Format(format, arg0, arg1, arg2));
		}
	}

	public static void Error(string format, object arg0, object arg1)
	{
		if (AppLog2.logger != null && AppLog2.logger.IsOpen)
		{
			AppLog2.logger.Log(Level.Exception, "**** ERROR **** : " + string.Format(format, arg0, arg1));
		}
	}

	public static void Error(string format, object arg0)
	{
		if (AppLog2.logger != null && AppLog2.logger.IsOpen)
		{
			AppLog2.logger.Log(Level.Exception, "**** ERROR **** : " + string.Format(format, arg0));
		}
	}

	public static void Error(string message)
	{
		if (AppLog2.logger != null && AppLog2.logger.IsOpen)
		{
			AppLog2.logger.Log(Level.Exception, "**** ERROR **** : " + message);
		}
	}

	/// <summary>
	/// Skipped when the logger is missing or already closed, so a second Close does nothing.
	/// </summary>
	public static void Close()
	{
		if (AppLog2.logger != null && AppLog2.logger.IsOpen)
		{
			AppLog2.logger.Close();
		}
	}

	public AppLog2()
	{
	}

	private static Logger logger;
}
