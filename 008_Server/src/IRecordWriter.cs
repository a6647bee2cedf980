using System.Runtime.InteropServices;

internal interface IRecordWriter : IBlockWriter
{
	[return: MarshalAs(UnmanagedType.U1)]
	unsafe bool TryWriteRecord(aup* record, void* pvalue, aqx* info);
}
