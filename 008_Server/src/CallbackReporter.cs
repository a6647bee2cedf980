/*
 * Sends progress and error messages to an IQualeliaCallback and mirrors them to a logger.
 * Overloads that take a resource key build the text through ResourceText first. Those with an
 * overwrite flag end in the Information path; the rest end in the Error path, which logs with an
 * error prefix and never asks the callback to overwrite. A null callback, or a null or closed
 * logger, just skips that output.
 */
using System;
using System.Runtime.InteropServices;
using qualelia;
using qualelia.Logging;

internal class CallbackReporter
{
	private static Logger logger;

	/// <summary>
	/// The bool is marshalled as a single byte for callers crossing the native boundary.
	/// </summary>
	public static void Report(IQualeliaCallback callback, string key, object[] args, [MarshalAs(UnmanagedType.U1)] bool overwrite)
	{
		Report(callback, ResourceText.GetFormatted(key, args), overwrite);
	}

	public static void Report(IQualeliaCallback callback, string key, object arg0, object arg1, object arg2, [MarshalAs(UnmanagedType.U1)] bool overwrite)
	{
		Report(callback, ResourceText.GetFormatted3(key, arg0, arg1, arg2), overwrite);
	}

	public static void Report(IQualeliaCallback callback, string key, object arg0, object arg1, [MarshalAs(UnmanagedType.U1)] bool overwrite)
	{
		Report(callback, ResourceText.GetFormatted2(key, arg0, arg1), overwrite);
	}

	public static void Report(IQualeliaCallback callback, string key, object arg0, [MarshalAs(UnmanagedType.U1)] bool overwrite)
	{
		Report(callback, ResourceText.GetFormatted1(key, arg0), overwrite);
	}

	public static void Report(IQualeliaCallback callback, string text, [MarshalAs(UnmanagedType.U1)] bool overwrite)
	{
		if (logger != null && logger.IsOpen)
		{
			logger.Log(Level.Info, text);
		}
		if (callback != null)
		{
			callback.Report(qualeliaMessageType.Information, text, overwrite);
		}
	}

	public static void Report(IQualeliaCallback callback, string key, object[] args)
	{
		Report(callback, ResourceText.GetFormatted(key, args));
	}

	public static void Report(IQualeliaCallback callback, string key, object arg0, object arg1, object arg2)
	{
		Report(callback, ResourceText.GetFormatted3(key, arg0, arg1, arg2));
	}

	public static void Report(IQualeliaCallback callback, string key, object arg0, object arg1)
	{
		Report(callback, ResourceText.GetFormatted2(key, arg0, arg1));
	}

	public static void Report(IQualeliaCallback callback, string key, object arg0)
	{
		Report(callback, ResourceText.GetFormatted1(key, arg0));
	}

	/// <summary>
	/// Error path: logged at Exception level and reported as qualeliaMessageType.Error with
	/// overwrite set to false.
	/// </summary>
	public static void Report(IQualeliaCallback callback, string text)
	{
		if (logger != null && logger.IsOpen)
		{
			logger.Log(Level.Exception, "**** ERROR **** : " + text);
		}
		if (callback != null)
		{
			callback.Report(qualeliaMessageType.Error, text, false);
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
