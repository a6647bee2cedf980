/*
 * Sends user-facing messages to both a private Logger and an optional callback. Keyed overloads
 * look up and format resource text with ResourceText, then pass the result to the plain-string
 * Report or ReportError, so logging and callback delivery happen in one place. The log write and
 * the callback are independent: a closed logger still lets the callback receive the message, and a
 * null callback still lets it be logged.
 */
using qualelia;
using qualelia.Logging;
using System;
using System.Runtime.InteropServices;

internal class MessageReporter
{
	/// <summary>
	/// The params overload serves any argument count, while the fixed-arity overloads call the
	/// matching ResourceText helper without building an argument array.
	/// </summary>
	public static void Report(IQualeliaCallback callback, [MarshalAs(UnmanagedType.U1)] bool flag, string key, params object[] args)
	{
		MessageReporter.Report(callback, flag, ResourceText.GetFormatted(key, args));
	}

	public static void Report(IQualeliaCallback callback, [MarshalAs(UnmanagedType.U1)] bool flag, string key, object arg0, object arg1, object arg2)
	{
		MessageReporter.Report(callback, flag, ResourceText.GetFormatted3(key, arg0, arg1, arg2));
	}

	public static void Report(IQualeliaCallback callback, [MarshalAs(UnmanagedType.U1)] bool flag, string key, object arg0, object arg1)
	{
		MessageReporter.Report(callback, flag, ResourceText.GetFormatted2(key, arg0, arg1));
	}

	public static void Report(IQualeliaCallback callback, [MarshalAs(UnmanagedType.U1)] bool flag, string key, object arg0)
	{
		MessageReporter.Report(callback, flag, ResourceText.GetFormatted1(key, arg0));
	}

	public static void Report(IQualeliaCallback callback, [MarshalAs(UnmanagedType.U1)] bool flag, string message)
	{
		if (MessageReporter.logger != null && MessageReporter.logger.IsOpen)
		{
			MessageReporter.logger.Log(Level.Info, message);
		}
		// Info messages pass the caller's flag to the callback unchanged.
		if (callback != null)
		{
			callback.Report(qualeliaMessageType.Info, message, flag);
		}
	}

	public static void ReportError(IQualeliaCallback callback, string key, params object[] args)
	{
		MessageReporter.ReportError(callback, ResourceText.GetFormatted(key, args));
	}

	public static void ReportError(IQualeliaCallback callback, string key, object arg0, object arg1, object arg2)
	{
		MessageReporter.ReportError(callback, ResourceText.GetFormatted3(key, arg0, arg1, arg2));
	}

	public static void ReportError(IQualeliaCallback callback, string key, object arg0, object arg1)
	{
		MessageReporter.ReportError(callback, ResourceText.GetFormatted2(key, arg0, arg1));
	}

	public static void ReportError(IQualeliaCallback callback, string key, object arg0)
	{
		MessageReporter.ReportError(callback, ResourceText.GetFormatted1(key, arg0));
	}

	public static void ReportError(IQualeliaCallback callback, string message)
	{
		if (MessageReporter.logger != null && MessageReporter.logger.IsOpen)
		{
			// Errors are logged with the banner but reach the callback without it, always with the
			// flag set to false.
			MessageReporter.logger.Log(Level.Exception, "**** ERROR **** : " + message);
		}
		if (callback != null)
		{
			callback.Report(qualeliaMessageType.Error, message, false);
		}
	}

	/// <summary>
	/// Skipped when the logger is missing or already closed.
	/// </summary>
	public static void Close()
	{
		if (MessageReporter.logger != null && MessageReporter.logger.IsOpen)
		{
			MessageReporter.logger.Close();
		}
	}

	public MessageReporter()
	{
	}

	private static Logger logger;
}
