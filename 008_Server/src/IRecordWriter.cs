/*
 * Block writer that can also try to write a native record, reporting success as a bool.
 */
using System.Runtime.InteropServices;

internal interface IRecordWriter : IBlockWriter
{
	[return: MarshalAs(UnmanagedType.U1)]
	unsafe bool TryWriteRecord(NativeRecord* record, void* pvalue, NativeRecordInfo* info);
}
