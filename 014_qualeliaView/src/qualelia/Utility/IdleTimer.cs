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

        // Without user32 (Mono on Linux) the last keyboard or mouse message seen by the application counts.
        static int lastManagedInput = Environment.TickCount;
        class InputFilter : System.Windows.Forms.IMessageFilter
        {
            public bool PreFilterMessage(ref System.Windows.Forms.Message m)
            {
                if ((m.Msg >= 0x100 && m.Msg <= 0x109) || (m.Msg >= 0x200 && m.Msg <= 0x20E))
                    lastManagedInput = Environment.TickCount;
                return false;
            }
        }
        static IdleTimer()
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                System.Windows.Forms.Application.AddMessageFilter(new InputFilter());
        }

        public static int GetIdleSeconds()
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                return (Environment.TickCount - lastManagedInput) / 1000;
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
