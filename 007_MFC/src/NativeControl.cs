/*
 * Stand-in for the native half of the mixed-mode ActiveX control DLL (MFC, C++), which isn't here:
 * the native types the managed half points at, and the host's start of the control's managed
 * runtime. Under Mono there is no MFC and no ActiveX container, so nothing calls any of this.
 */
using System;

public struct HWND__ { }

public struct COleControl { }

public struct CfenviTorCtrl { }

internal static class Module1
{
    // COleControl::SetModifiedFlag of the native control: there is no native control here.
    public static unsafe void SetModifiedFlag(COleControl* control, int modified)
    {
    }
}

namespace qualelia.Client
{
    /// <summary>What managed views call on the native control that hosts them.</summary>
    public interface IPdaActiveXNativeCtrl
    {
        void SetModifiedFlag();
    }

    /// <summary>Start and end of the control's managed runtime in its ActiveX container (no container here).</summary>
    public static class CPdaActiveXStartup
    {
        public static void InitInstance()
        {
        }

        public static void ExitInstance()
        {
        }
    }
}
