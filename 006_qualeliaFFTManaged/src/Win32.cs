/*
 * Declares the kernel32 CopyMemory call for raw copies between unsafe pointers.
 */
namespace qualelia.FFT.Managed
{
    using System.Runtime.InteropServices;

    class Win32
    {
        [DllImport("kernel32.dll", EntryPoint = "RtlMoveMemory")]
        public static unsafe extern void CopyMemory(void *pDest, void *pSrc, int length);
		
    }
}
