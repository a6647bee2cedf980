/*
 * Declares the Win32 RECT layout and the GDI and User32 drawing calls used to plot spectra, plus
 * two batch drawing routines in the native FFT library. GDI objects made by CreatePen or
 * CreateSolidBrush must be deselected and freed with DeleteObject.
 */
namespace qualelia.FFT.Managed
{
    using System;
    using System.Drawing;
    using System.Runtime.InteropServices;
   
    /// <summary>
    /// unmanaged win32 struct representing a rectangle.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
        public struct RECT
    {
        /// <summary>
        /// Field order matches the Win32 RECT layout; right and bottom are edges, not a width and a
        /// height.
        /// </summary>
        public int left, top, right, bottom;

        public RECT(int left, int top, int right, int bottom)
        {
            this.left = left; this.top = top; this.right = right; this.bottom = bottom;
        }

        /// <summary>
        /// Converts width and height to edges: Rectangle(10, 20, 30, 40) becomes RECT(10, 20, 40,
        /// 60).
        /// </summary>
        public static implicit operator RECT(Rectangle r)
        {
            return new RECT(r.X, r.Y, r.Right, r.Bottom);
        }
    }

    /// <summary> 
    /// Basic win32 GDI function declarations that isnt exposed thru the .net framework.
    /// unmanaged. 
    /// </summary> 
    public class Gdi32
    {
        /// <summary>
        /// These are stock object indices for GetStockObject, and the null pen and null brush turn
        /// off outlines or fills. GM_ADVANCED must be set through SetGraphicsMode before
        /// SetWorldTransform takes effect.
        /// </summary>
        public const int NULL_PEN = 8;
        public const int NULL_BRUSH = 5;
        public const int GM_COMPATIBLE = 1;
        public const int GM_ADVANCED = 2;

        [DllImport("gdi32")]
        public static extern IntPtr GetStockObject(int fnObject); 
        [DllImport("gdi32")]
        public static extern IntPtr SelectObject(IntPtr hdc, IntPtr hObject);
        [DllImport("gdi32")]
        public static extern int DeleteObject(IntPtr hObject);

        /// <summary>
        /// SaveDC returns an index that RestoreDC takes to bring back the saved pens, brushes,
        /// clipping and transform.
        /// </summary>
        [DllImport("gdi32")]
        public static extern int SaveDC(IntPtr hdc);
        [DllImport("gdi32")]
        public static extern bool RestoreDC(IntPtr hdc, int nSavedDC);

        [DllImport("gdi32")]
        public static extern int GetClipRgn(IntPtr hdc, IntPtr hrgn);
        [DllImport("gdi32")]
        public static extern int SelectClipRgn(IntPtr hdc, IntPtr hrgn);// must pass null to reset region
        [DllImport("gdi32")]
        public static extern int IntersectClipRect(IntPtr hdc, 
            int nLeftRect, int nTopRect, int nRightRect, int nBottomRect);

        [DllImport("gdi32")]
        public static extern int SetGraphicsMode(IntPtr hdc, int iMode);
        /// <summary>
        /// elements holds the six XFORM values in the order eM11, eM12, eM21, eM22, eDx, eDy.
        /// </summary>
        [DllImport("gdi32")]
        public static extern bool SetWorldTransform(IntPtr hdc, float[] elements);

        /// <summary>
        /// Colors are COLORREF ints laid out as 0x00BBGGRR.
        /// </summary>
        [DllImport("gdi32")]
        public static extern IntPtr CreatePen(int fnPenStyle, int nWidth, int crColor);
        [DllImport("gdi32")]
        public static extern IntPtr CreateSolidBrush(int crColor);
        /// <summary>
        /// FillRect uses the brush passed in, not the one selected into the device context.
        /// </summary>
        [DllImport("User32")]
        public static extern bool FillRect(IntPtr hdc, [In] ref RECT lprc, IntPtr hbr);

        [DllImport("Gdi32")]
        public static extern bool Rectangle(IntPtr hdc, RECT rect);
        [DllImport("Gdi32")]
        public static extern bool Rectangle(IntPtr hdc, int left, int top, int right, int bottom);

        [DllImport("gdi32")]
        public static extern bool Ellipse(IntPtr hdc, RECT rect);
        [DllImport("gdi32")]
        public static extern bool Ellipse(IntPtr hdc, int left, int top, int right, int bottom);

        [DllImport("gdi32")]
        public static extern bool Polyline(IntPtr hdc, POINT[] lppt, int cPoints);
        [DllImport("gdi32")]
        public static extern bool Polygon(IntPtr hdc, POINT[] lpPoints, int nCount);

        /// <summary>
        /// The native library draws many rectangles or one polyline in a single call; the Polyline
        /// overload is chosen by its extra int argument.
        /// </summary>
        [DllImport("qualeliaNativeFFT.dll")]
        public static extern void Rectangles(IntPtr hdc, RECT[] rects, int rCount);

        [DllImport("qualeliaNativeFFT.dll")]
        public static extern void Polyline(IntPtr hdc, POINT[] points, int iStart, int pCount);
        
    }
}
