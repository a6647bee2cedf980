/*
 * Unmanaged layout of a recorded sequence: a BSTR name, six 64-bit times and an int file size.
 */
using System.Runtime.InteropServices;

namespace ZenriTec
{
	[StructLayout(LayoutKind.Sequential, Pack = 8)]
		public struct C21SEQUENCEINFO
	{
		[MarshalAs(UnmanagedType.BStr)]
		public string		name;
		public long		startTime;
		public long		endTime;
		public long		storedStartTime;
		public long		storedEndTime;
		public long		keyFrameTime;
		public long		protectTime;
		public int		fileSize;
	}
}
