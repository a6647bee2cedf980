using System;
using System.Configuration;
using System.IO;

namespace qualelia.Logging
{
	/// <summary>
	/// The program's log. The file is named by the appSetting "LogFile" (default: qualelia.log in the temp folder).
	/// </summary>
	public static class qualeliaLogger
	{
		private static Logger logger;

		public static Logger Logger
		{
			get
			{
				if (logger == null || !logger.IsOpen)
				{
					string file = ConfigurationManager.AppSettings["LogFile"];
					if (string.IsNullOrEmpty(file))
						file = Path.Combine(Path.GetTempPath(), "qualelia.log");
					logger = new Logger(file);
				}
				return logger;
			}
			set { logger = value; }
		}

		public static void Log(Level level, string text)
		{
			Logger.Log(level, text);
		}

		public static void LogFormat(Level level, string format, params object[] args)
		{
			Logger.LogFormat(level, format, args);
		}

		public static void DebugFormat(string format, params object[] args)
		{
			Logger.LogFormat(Level.Debug, format, args);
		}
	}
}
