/*
 * Wraps a stored native window handle as an IWin32Window for Windows Forms APIs.
 */
using System;
using System.Windows.Forms;

namespace Microsoft.VisualC.MFC
{
  public class CWin32Window : IWin32Window
  {
    public unsafe CWin32Window(HWND__* hWnd)
    {
      this.m_hWnd = hWnd;
    }

    public virtual unsafe IntPtr Handle
    {
      get
      {
        // A null handle yields IntPtr.Zero.
        return new IntPtr(m_hWnd);
      }
    }

    private unsafe HWND__* m_hWnd;
  }

}
