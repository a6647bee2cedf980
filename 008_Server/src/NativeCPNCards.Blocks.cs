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

// Handshake of DeviceSession with the CPN card. No card (nor its driver) is here: a request is
// only counted in the control block, and no answer ever comes, so AwaitResponse reports that the
// card did not reach the expected state.
internal partial class DeviceSession
{
    private unsafe void SubmitRequest()
    {
        m_requestCount++;
        *(int*)ControlBlockBuffer.GetBufferHandle(ControlBuffer) = m_requestCount;
    }

    private void AwaitResponse(int expectedState)
    {
        if (m_responseCount != m_requestCount)
        {
            throw new System.TimeoutException("CPN card: no response (expected state " + expectedState.ToString() + ")");
        }
    }
}
