/*
 * Passes view-layer log calls to qualeliaLogger: a true error flag selects the Exception level and
 * false selects Debug. The overloads that take arguments go through LogFormat, so msg is used as a
 * format string.
 */
using System;
using qualelia.Logging;

namespace qualelia.View.Common
{
    class Logger
    {
        public static void Log(bool bError, string msg)
        {
            qualeliaLogger.Log(bError ? qualelia.Logging.Level.Exception : qualelia.Logging.Level.Debug, msg);
        }

        public static void Log(bool bError, string msg, Object o1)
        {
            qualeliaLogger.LogFormat(bError ? qualelia.Logging.Level.Exception : qualelia.Logging.Level.Debug, msg, o1);
        }

        public static void Log(bool bError, string msg, Object o1, Object o2)
        {
            qualeliaLogger.LogFormat(bError ? qualelia.Logging.Level.Exception : qualelia.Logging.Level.Debug, msg, o1, o2);
        }

        /// <summary>
        /// Used for three or more format arguments, because the one- and two-argument overloads win
        /// overload resolution for those counts.
        /// </summary>
        public static void Log(bool bError, string msg, params Object[] args)
        {
            qualeliaLogger.LogFormat(bError ? qualelia.Logging.Level.Exception : qualelia.Logging.Level.Debug, msg, args);
        }
    }
}
