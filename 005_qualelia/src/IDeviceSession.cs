/*
 * Contract for a session that processes a slice of a signal by index, offset and length, can be
 * reset, and appends status text to a builder.
 */
using qualelia.IoConfiguration;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;

public interface IDeviceSession
{
    [return: MarshalAs(UnmanagedType.U1)]
    bool TryProcess(int index, SignalBase signal, int offset, int length);

    void Reset();

    void AppendStatus(StringBuilder builder);
}
