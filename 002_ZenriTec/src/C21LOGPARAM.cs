/*
 * A name and value string pair, both marshaled to unmanaged code as BSTRs.
 */
using System.Runtime.InteropServices;

namespace ZenriTec
{
	[StructLayout(LayoutKind.Sequential, Pack=4)]
		public struct C21LOGPARAM
	{
		[MarshalAs(UnmanagedType.BStr)]
		public string	name;
		[MarshalAs(UnmanagedType.BStr)]
		public string	val;
	}
}
