using System;
using System.IO;
using System.Runtime.InteropServices;

namespace qualelia.Utility
{
	/// <summary>Network shares: UNC paths and connections to a computer's share (Windows networking).</summary>
	public static class Shares
	{
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		private class NETRESOURCE
		{
			public int dwScope;
			public int dwType = 1; // RESOURCETYPE_DISK
			public int dwDisplayType;
			public int dwUsage;
			public string lpLocalName;
			public string lpRemoteName;
			public string lpComment;
			public string lpProvider;
		}

		[DllImport("mpr.dll", CharSet = CharSet.Unicode)]
		private static extern int WNetAddConnection2(NETRESOURCE netResource, string password, string userName, int flags);

		[DllImport("mpr.dll", CharSet = CharSet.Unicode)]
		private static extern int WNetCancelConnection2(string name, int flags, bool force);

		private static bool IsWindows
		{
			get { return Environment.OSVersion.Platform == PlatformID.Win32NT; }
		}

		/// <summary>
		/// Turns a local path "X:\dir" into "\\machine\X$\dir" (administrative share) when
		/// adminShare is set; UNC and relative paths are returned unchanged.
		/// </summary>
		public static string PathToUnc(string path, bool adminShare)
		{
			if (string.IsNullOrEmpty(path) || path.StartsWith(@"\\") || !adminShare)
				return path;
			if (path.Length >= 2 && path[1] == ':' && char.IsLetter(path[0]))
				return @"\\" + Environment.MachineName + @"\" + char.ToUpperInvariant(path[0]) + "$" + path.Substring(2);
			return path;
		}

		/// <summary>Connects to the share of a path "\\computer\share\..."; returns 0 or the system error code.</summary>
		public static int ConnectToComputer(string path, string userName, string password)
		{
			if (!IsWindows)
				return 0; // no Windows networking: the path is reached through the file system
			NETRESOURCE res = new NETRESOURCE();
			res.lpRemoteName = path.TrimEnd('\\');
			return WNetAddConnection2(res, string.IsNullOrEmpty(password) ? null : password, string.IsNullOrEmpty(userName) ? null : userName, 0);
		}

		public static int DisconnectFromComputer(string path, bool force)
		{
			if (!IsWindows)
				return 0;
			return WNetCancelConnection2(path.TrimEnd('\\'), 0, force);
		}
	}
}
