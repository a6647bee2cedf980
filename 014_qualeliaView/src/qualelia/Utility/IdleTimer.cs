/*
 * Returns the whole seconds since the last user input, measured as the Environment.TickCount
 * difference from the tick that GetLastInputInfo reports.
 */
using System;
using System.Runtime.InteropServices;

namespace qualelia.Utility
{
    class IdleTimer
    {
        struct LASTINPUTINFO
        {
            [ MarshalAs( UnmanagedType.U4 )]
            public int cbSize;
            
            [MarshalAs(UnmanagedType.U4)]
            public int dwTime;
            
            public static readonly int SizeOf = Marshal.SizeOf(typeof(LASTINPUTINFO));
        }

        [DllImport("user32.dll")]
        static extern bool GetLastInputInfo(out LASTINPUTINFO plii);

        public static int GetIdleSeconds()
        {
            int idleTime = 0;
            LASTINPUTINFO lastInputInfo = new LASTINPUTINFO();
            // The API expects cbSize to hold the structure's marshaled size.
            lastInputInfo.cbSize = LASTINPUTINFO.SizeOf;
            lastInputInfo.dwTime = 0;

            int envTicks = Environment.TickCount;

            if (GetLastInputInfo(out lastInputInfo))
            {
                int lastInputTick = lastInputInfo.dwTime;

                // Both values are int tick counts, so the subtraction gives elapsed milliseconds.
                idleTime = envTicks - lastInputTick;
            }

            // Integer division truncates; for example, 2999 ms gives 2. If the call fails, the
            // result is 0.
            return (idleTime / 1000);
        }
    }
}
