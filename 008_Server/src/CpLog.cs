/*
 * Static logger for controller messages that offers the same guarded Info and Error wrappers as
 * the application log. FormatStatus also turns numeric status codes into readable text. Every
 * method writes only when the private Logger exists and is open; otherwise it returns without
 * formatting or logging. FormatStatus looks the code up in a fixed table, logs one Exception-level
 * line tagged with the controller number and returns the composed text. The lookup sits inside the
 * open-logger check, so while the log is closed FormatStatus returns an empty string for any code.
 */
using qualelia.Logging;
using System;

internal class CpLog
{
	/// <summary>
	/// The four- and five-argument Info overloads build the text locally with string.Format, which
	/// throws FormatException if the pattern refers to an index past the supplied arguments; that
	/// can only happen while the logger is open.
	/// </summary>
	public static void Info(string format, object arg0, object arg1, object arg2, object arg3, object arg4)
	{
		if (CpLog.logger != null && CpLog.logger.IsOpen)
		{
			CpLog.logger.Log(Level.Info, string.Format(format, new object[] { arg0, arg1, arg2, arg3, arg4 }));
		}
	}

	public static void Info(string format, object arg0, object arg1, object arg2, object arg3)
	{
		if (CpLog.logger != null && CpLog.logger.IsOpen)
		{
			CpLog.logger.Log(Level.Info, string.Format(format, new object[] { arg0, arg1, arg2, arg3 }));
		}
	}

	/// <summary>
	/// The one- to three-argument Info overloads hand the pattern and arguments to LogFormat
	/// instead of formatting here.
	/// </summary>
	public static void Info(string format, object arg0, object arg1, object arg2)
	{
		if (CpLog.logger != null && CpLog.logger.IsOpen)
		{
			CpLog.logger.LogFormat(Level.Info, format, new object[] { arg0, arg1, arg2 });
		}
	}

	public static void Info(string format, object arg0, object arg1)
	{
		if (CpLog.logger != null && CpLog.logger.IsOpen)
		{
			CpLog.logger.LogFormat(Level.Info, format, new object[] { arg0, arg1 });
		}
	}

	public static void Info(string format, object arg0)
	{
		if (CpLog.logger != null && CpLog.logger.IsOpen)
		{
			CpLog.logger.LogFormat(Level.Info, format, new object[] { arg0 });
		}
	}

	/// <summary>
	/// The message is logged as given; braces in it are not read as placeholders.
	/// </summary>
	public static void Info(string message)
	{
		if (CpLog.logger != null && CpLog.logger.IsOpen)
		{
			CpLog.logger.Log(Level.Info, message);
		}
	}

	/// <summary>
	/// Every Error overload formats here and then prepends the banner: Error("card {0} lost", 2)
	/// logs "**** ERROR **** : card 2 lost" at the Exception level.
	/// </summary>
	public static void Error(string format, object arg0, object arg1, object arg2, object arg3, object arg4)
	{
		if (CpLog.logger != null && CpLog.logger.IsOpen)
		{
			CpLog.logger.Log(Level.Exception, "**** ERROR **** : " + string.Format(format, new object[] { arg0, arg1, arg2, arg3, arg4 }));
		}
	}

	public static void Error(string format, object arg0, object arg1, object arg2, object arg3)
	{
		if (CpLog.logger != null && CpLog.logger.IsOpen)
		{
			CpLog.logger.Log(Level.Exception, "**** ERROR **** : " + string.Format(format, new object[] { arg0, arg1, arg2, arg3 }));
		}
	}

	/// <summary>
	/// Uses the three-value string.Format overload directly instead of building an array, with the
	/// same result as the longer overloads.
	/// </summary>
	public static void Error(string format, object arg0, object arg1, object arg2)
	{
		if (CpLog.logger != null && CpLog.logger.IsOpen)
		{
			CpLog.logger.Log(Level.Exception, "**** ERROR **** : " + string.Format(format, arg0, arg1, arg2));
		}
	}

	public static void Error(string format, object arg0, object arg1)
	{
		if (CpLog.logger != null && CpLog.logger.IsOpen)
		{
			CpLog.logger.Log(Level.Exception, "**** ERROR **** : " + string.Format(format, arg0, arg1));
		}
	}

	public static void Error(string format, object arg0)
	{
		if (CpLog.logger != null && CpLog.logger.IsOpen)
		{
			CpLog.logger.Log(Level.Exception, "**** ERROR **** : " + string.Format(format, arg0));
		}
	}

	/// <summary>
	/// The plain-message overload applies no formatting, so braces in the message reach the log
	/// unchanged.
	/// </summary>
	public static void Error(string message)
	{
		if (CpLog.logger != null && CpLog.logger.IsOpen)
		{
			CpLog.logger.Log(Level.Exception, "**** ERROR **** : " + message);
		}
	}

	/// <summary>
	/// Returns the text without the controller number, while the logged line adds it. Context Open,
	/// controller 2 and code 266 return "Open: (0x0000010A) parameter CpIndex is wrong, probably
	/// driver is not loaded", and the log gets that text after "**** ERROR **** : 2: ".
	/// </summary>
	public static string FormatStatus(string context, int controller, uint code)
	{
		if (CpLog.logger != null && CpLog.logger.IsOpen)
		{
			// Any code outside the table, including 0, keeps this default text.
			string description = "Unknown error";
			switch (code)
			{
			// Codes 16 to 18 (0x10 to 0x12) describe the outcome of data updates.
			case 16U:
				description = "IRT Data may be inconsistent";
				break;
			case 17U:
				description = "no submodules to be updated";
				break;
			case 18U:
				description = "data was written with local state PNIO_S_BAD, because not all components of splitted module have local state PNIO_S_GOOD";
				break;
			// Codes 257 to 279 (0x101 to 0x117) describe call parameters that were rejected.
			case 257U:
				description = "parameter Handle is illegal";
				break;
			case 258U:
				description = "parameter buffer is NULL-Ptr";
				break;
			case 259U:
				description = "parameter length is wrong";
				break;
			case 260U:
				description = "parameter address is wrong";
				break;
			case 261U:
				description = "parameter remote state is NULL-Ptr";
				break;
			case 262U:
				description = "parameter cbf is illegal";
				break;
			case 263U:
				description = "parameter type has no valid value";
				break;
			case 264U:
				description = "parameter ExtPar has no valid value";
				break;
			case 265U:
				description = "parameter PNIO_ADDR::IODataType is wrong";
				break;
			case 266U:
				description = "parameter CpIndex is wrong, probably driver is not loaded";
				break;
			case 267U:
				description = "parameter IOlocState has no valid value";
				break;
			case 268U:
				description = "parameter RecordIndex has no valid value";
				break;
			case 269U:
				description = "parameter timeout has no valid value";
				break;
			case 270U:
				description = "parameter annotation has no valid value";
				break;
			case 271U:
				description = "parameter state has no valid value";
				break;
			case 272U:
				description = "parameter pCbf has no valid value";
				break;
			case 273U:
				description = "parameter MaxAR has no valid value";
				break;
			case 274U:
				description = "parameter AccessType has no valid value";
				break;
			case 275U:
				description = "an invalid pointer was passed";
				break;
			case 276U:
				description = "an invalid argument was passed";
				break;
			case 277U:
				description = "wrong Measure No in cycle statistics, must be -1 (actual measure) up to 49";
				break;
			case 278U:
				description = "wrong Offset for cycle info buffer (must be 0 to 19)";
				break;
			case 279U:
				description = "address used by io router";
				break;
			// Codes 513 to 519 (0x201 to 0x207) cover handle, open-count, mode and callback-order
			// failures.
			case 513U:
				description = "unknown handle";
				break;
			case 514U:
				description = "maximal number of opens reached; close unused applications";
				break;
			case 515U:
				description = "fatal error, reboot your system";
				break;
			case 516U:
				description = "parameter mode has no valid value";
				break;
			case 517U:
				description = "register OPFAULT callback befor register STARTOP callback";
				break;
			case 518U:
				description = "register NEWCYCLE callback befor register STARTOP callback";
				break;
			case 519U:
				description = "network protocol not available, check card configuration";
				break;
			// Codes 769 to 796 (0x301 to 0x31C) cover device, resource, configuration and
			// firmware-communication failures.
			case 769U:
				description = "device data not available, because device is not connected to controller";
				break;
			case 770U:
				description = "fatal error, no more operation system resources available";
				break;
			case 771U:
				description = "action was already performed";
				break;
			case 772U:
				description = "no configuration for this index available";
				break;
			case 773U:
				description = "PNIO_set_mode not allowed, use PNIO_CEP_MODE_CTRL by PNIO_controller_open";
				break;
			case 774U:
				description = "PNIO_device_activate not allowed, use PNIO_CEP_MODE_CTRL by PNIO_controller_open";
				break;
			case 775U:
				description = "licence server not running, check your installation";
				break;
			case 776U:
				description = "wrong length value";
				break;
			case 777U:
				description = "wrong calling sequence";
				break;
			case 778U:
				description = "invalid configuration, check your configuration";
				break;
			case 779U:
				description = "address unknown in configuration, check your configuration";
				break;
			case 780U:
				description = "no resouce too many requests been processed";
				break;
			case 781U:
				description = "configuration update is in progress or CP is in STOP state, try again later";
				break;
			case 782U:
				description = "no communication with firmware, reset cp or try again later";
				break;
			case 783U:
				description = "no synchonous function allowed, use PNIO_CEP_SYNC_MODE by PNIO_controller_open or PNIO_device_open";
				break;
			case 784U:
				description = "interface-submodule cannot be removed because it is owned by an AR";
				break;
			case 785U:
				description = "failed to start thread, propably by lack of pthread resources";
				break;
			case 786U:
				description = "failed to start realtime thread, propably you need root capability to do it";
				break;
			case 787U:
				description = "failed to ioctl driver, propably API version mismatch";
				break;
			case 788U:
				description = "open called after exception occurred, reset cp";
				break;
			case 789U:
				description = "no cycle data available";
				break;
			case 790U:
				description = "request belongs to an old session";
				break;
			case 791U:
				description = "wrong format of alarm data";
				break;
			case 792U:
				description = "operation was aborted";
				break;
			case 793U:
				description = "data is corrupted or has wrong format";
				break;
			case 794U:
				description = "error by flash operations";
				break;
			case 795U:
				description = "wrong length of request block at firmware interface, firmware not compatible to host sw";
				break;
			case 796U:
				description = "reset request was sent to firmware, but firmware rut up can't be verified";
				break;
			case 1023U:
				description = "fatal error, contact SIEMENS hotline";
				break;
			// 1048576 (0x100000) is the firmware-exception code and the only one in the table
			// above 0x3FF.
			case 1048576U:
				description = "an exception occurred in the CP1616 firmware, save exception info and reset cp";
				break;
			}
			// X8 pads the code to eight uppercase hex digits, so 16 prints as 00000010 and 1048576
			// as 00100000.
			string text = string.Format("{0}: (0x{1}) {2}", context, code.ToString("X8"), description);
			CpLog.logger.Log(Level.Exception, string.Format("**** ERROR **** : {0}: {1}", controller.ToString(), text));
			return text;
		}
		// Reached whenever the logger is missing or closed, whatever the code.
		return "";
	}

	/// <summary>
	/// Closing is skipped when the logger is missing or already closed, so repeated calls do
	/// nothing.
	/// </summary>
	public static void Close()
	{
		if (CpLog.logger != null && CpLog.logger.IsOpen)
		{
			CpLog.logger.Close();
		}
	}

	public CpLog()
	{
	}

	private static Logger logger;
}
