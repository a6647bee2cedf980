// The native structures IRecordWriter.TryWriteRecord takes by pointer; no code touches their fields.
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
internal struct NativeRecord
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct NativeRecordInfo
{
}
