/*
 * Unmanaged layout for a recorded sequence's file details: the embedded sequence timing record,
 * then server, source, user and client strings as BSTRs, plus signature fields.
 */
using System.Runtime.InteropServices;

namespace ZenriTec
{
	[StructLayout(LayoutKind.Sequential, Pack = 8)]
		public struct C21SEQUENCEFILEINFO
	{
		public C21SEQUENCEINFO sequenceInfo;
		[MarshalAs(UnmanagedType.BStr)]
		public string serverName;
		[MarshalAs(UnmanagedType.BStr)]
		public string serverAddress;
		[MarshalAs(UnmanagedType.BStr)]
		public string SourceName;
		[MarshalAs(UnmanagedType.BStr)]
		public string UserName;
		[MarshalAs(UnmanagedType.BStr)]
		public string clientName;
		public short signatureValid;
		public byte[] signaturePublicKey;
	}
}
