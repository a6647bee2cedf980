// Stand-in for the acquisition hardware (kernel driver, PCI boards, IO map), which is not here.
// The board inputs come from a plain text file named by the appSetting "BoardInputFile" (or the
// environment variable QUALELIA_BOARD_INPUTS). One value a line:
//     <signal id> = <value>       e.g.  1:0 = 3.25  (analog signal 0 of module 1)
//                                       1.3 = 1     (digital signal 3 of module 1: 0 or 1)
//     <signal name> = <value>     e.g.  Speed = 12.5
// Lines starting with # are comments. The file is read again whenever it changes.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;

namespace qualeliaHW
{
	public static class BoardInputs
	{
		private static readonly object sync = new object();
		private static string fileName;
		private static DateTime lastWrite = DateTime.MinValue;
		private static long lastLength = -1;
		private static Dictionary<string, float> values = new Dictionary<string, float>(StringComparer.OrdinalIgnoreCase);

		/// <summary>The input file; defaults to the "BoardInputFile" setting.</summary>
		public static string FileName
		{
			get
			{
				lock (sync)
				{
					if (fileName == null)
					{
						fileName = ConfigurationManager.AppSettings["BoardInputFile"];
						if (string.IsNullOrEmpty(fileName))
							fileName = Environment.GetEnvironmentVariable("QUALELIA_BOARD_INPUTS");
					}
					return fileName;
				}
			}
			set
			{
				lock (sync)
				{
					fileName = value;
					lastWrite = DateTime.MinValue;
					lastLength = -1;
					values = new Dictionary<string, float>(StringComparer.OrdinalIgnoreCase);
				}
			}
		}

		/// <summary>Reads the input of a signal by its id text (else by its name); false when the file gives none.</summary>
		public static bool TryGetValue(string id, string name, out float value)
		{
			Dictionary<string, float> current = Refresh();
			if (!string.IsNullOrEmpty(id) && current.TryGetValue(id, out value))
				return true;
			if (!string.IsNullOrEmpty(name) && current.TryGetValue(name, out value))
				return true;
			value = 0f;
			return false;
		}

		private static Dictionary<string, float> Refresh()
		{
			string file = FileName;
			lock (sync)
			{
				if (string.IsNullOrEmpty(file) || !File.Exists(file))
					return values;
				FileInfo info = new FileInfo(file);
				if (info.LastWriteTimeUtc == lastWrite && info.Length == lastLength)
					return values;
				Dictionary<string, float> read = new Dictionary<string, float>(StringComparer.OrdinalIgnoreCase);
				try
				{
					using (FileStream stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
					using (StreamReader reader = new StreamReader(stream))
					{
						string line;
						while ((line = reader.ReadLine()) != null)
						{
							line = line.Trim();
							if (line.Length == 0 || line.StartsWith("#"))
								continue;
							int eq = line.IndexOf('=');
							if (eq <= 0)
								continue;
							float v;
							if (float.TryParse(line.Substring(eq + 1).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out v))
								read[line.Substring(0, eq).Trim()] = v;
						}
					}
				}
				catch (IOException)
				{
					return values; // being written: keep the last values, read again next time
				}
				values = read;
				lastWrite = info.LastWriteTimeUtc;
				lastLength = info.Length;
				return values;
			}
		}
	}
}
