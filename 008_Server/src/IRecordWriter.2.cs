// The native structures IRecordWriter.TryWriteRecord takes by pointer; no code touches their fields.
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
internal struct aup
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct aqx
{
}
