/*
 * Appends time-stamped lines to a log file, creating its folder if needed. Writes and Close share
 * one lock, so entries from several threads are never interleaved and none is written after Close.
 * Close drops the writer, so IsOpen turns false and later Log calls write nothing.
 */
using System;
using System.IO;

namespace qualelia.Logging
{
	/// <summary>Writes time-stamped entries to a log file.</summary>
	public class Logger
	{
		private StreamWriter writer;
		private readonly object sync = new object();

		public Logger(string fileName)
		{
			string dir = Path.GetDirectoryName(Path.GetFullPath(fileName));
			if (!Directory.Exists(dir))
				Directory.CreateDirectory(dir);
			// Append keeps earlier entries, and FileShare.ReadWrite lets other processes open the
			// same file while it is held; AutoFlush puts each line on disk at once.
			writer = new StreamWriter(new FileStream(fileName, FileMode.Append, FileAccess.Write, FileShare.ReadWrite));
			writer.AutoFlush = true;
		}

		public bool IsOpen
		{
			get { return writer != null; }
		}

		public virtual void Log(Level level, string text)
		{
			lock (sync)
			{
				// After Close the writer is null and the entry is silently dropped.
				if (writer != null)
					writer.WriteLine("{0:yyyy-MM-dd HH:mm:ss.fff} {1,-9} {2}", DateTime.Now, level, text);
			}
		}

		public void LogFormat(Level level, string format, params object[] args)
		{
			Log(level, string.Format(format, args));
		}

		public void Close()
		{
			lock (sync)
			{
				if (writer != null)
				{
					writer.Close();
					writer = null;
				}
			}
		}
	}
}
