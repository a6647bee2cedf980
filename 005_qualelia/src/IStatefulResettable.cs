/*
 * Contract that reports readiness as a one-byte marshalled bool and offers a reset.
 */
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

public interface IStatefulResettable
{
    [return: MarshalAs(UnmanagedType.U1)]
    bool IsReady();

    void Reset();
}
