using System.Runtime.InteropServices;

// The unmanaged blocks of the CPN card interface, used only through pointers to memory the
// buffers of NativeCPNCards.cs allocate; each has the size its buffer allocates.
[StructLayout(LayoutKind.Sequential, Size = 64)]
internal struct ControlBlock
{
}

[StructLayout(LayoutKind.Sequential, Size = 1024)]
internal struct RequestBlock
{
}

[StructLayout(LayoutKind.Sequential, Size = 64448)]
internal struct DataBlock
{
}

[StructLayout(LayoutKind.Sequential, Size = 1200)]
internal struct ConfigBlock
{
}

[StructLayout(LayoutKind.Sequential, Size = 800)]
internal struct StatusBlock
{
}
