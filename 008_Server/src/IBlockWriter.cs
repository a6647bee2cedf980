/*
 * Contract for writing channel blocks or raw values from untyped native pointers.
 */
using System.Runtime.InteropServices;

internal interface IBlockWriter
{
	unsafe void WriteBlock(ChannelList s, void* pvalue, [MarshalAs(UnmanagedType.U1)] bool at_time_stamp);

	unsafe void WriteRaw(void* pvalue, long channel_no);
}
