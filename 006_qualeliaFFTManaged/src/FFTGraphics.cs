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

        public static Rectangle[] CopyFrom(RECT[] rects)
        {
            Rectangle[] result = new Rectangle[rects.Length];
            for (int i = 0; i < rects.Length; i++)
                result[i] = Rectangle.FromLTRB(rects[i].left, rects[i].top, rects[i].right, rects[i].bottom);
            return result;
        }
    }

    /// <summary>
    /// unmanaged win32 struct representing a point.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct POINT
    {
        public int x, y;

        public POINT(int x, int y)
        {
            this.x = x; this.y = y;
        }

        public static Point[] CopyFrom(POINT[] points)
        {
            Point[] result = new Point[points.Length];
            for (int i = 0; i < points.Length; i++)
                result[i] = new Point(points[i].x, points[i].y);
            return result;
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

        [DllImport("gdi32", EntryPoint = "GetStockObject")]
        private static extern IntPtr NativeGetStockObject(int fnObject); 
        [DllImport("gdi32", EntryPoint = "SelectObject")]
        private static extern IntPtr NativeSelectObject(IntPtr hdc, IntPtr hObject);
        [DllImport("gdi32", EntryPoint = "DeleteObject")]
        private static extern int NativeDeleteObject(IntPtr hObject);

        /// <summary>
        /// SaveDC returns an index that RestoreDC takes to bring back the saved pens, brushes,
        /// clipping and transform.
        /// </summary>
        [DllImport("gdi32", EntryPoint = "SaveDC")]
        private static extern int NativeSaveDC(IntPtr hdc);
        [DllImport("gdi32", EntryPoint = "RestoreDC")]
        private static extern bool NativeRestoreDC(IntPtr hdc, int nSavedDC);

        [DllImport("gdi32")]
        public static extern int GetClipRgn(IntPtr hdc, IntPtr hrgn);
        [DllImport("gdi32")]
        public static extern int SelectClipRgn(IntPtr hdc, IntPtr hrgn);// must pass null to reset region
        [DllImport("gdi32", EntryPoint = "IntersectClipRect")]
        private static extern int NativeIntersectClipRect(IntPtr hdc, 
            int nLeftRect, int nTopRect, int nRightRect, int nBottomRect);

        [DllImport("gdi32", EntryPoint = "SetGraphicsMode")]
        private static extern int NativeSetGraphicsMode(IntPtr hdc, int iMode);
        /// <summary>
        /// elements holds the six XFORM values in the order eM11, eM12, eM21, eM22, eDx, eDy.
        /// </summary>
        [DllImport("gdi32", EntryPoint = "SetWorldTransform")]
        private static extern bool NativeSetWorldTransform(IntPtr hdc, float[] elements);

        /// <summary>
        /// Colors are COLORREF ints laid out as 0x00BBGGRR.
        /// </summary>
        [DllImport("gdi32", EntryPoint = "CreatePen")]
        private static extern IntPtr NativeCreatePen(int fnPenStyle, int nWidth, int crColor);
        [DllImport("gdi32", EntryPoint = "CreateSolidBrush")]
        private static extern IntPtr NativeCreateSolidBrush(int crColor);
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
        [DllImport("gdi32", EntryPoint = "Polygon")]
        private static extern bool NativePolygon(IntPtr hdc, POINT[] lpPoints, int nCount);

        /// <summary>
        /// The native library draws many rectangles or one polyline in a single call; the Polyline
        /// overload is chosen by its extra int argument.
        /// </summary>
        public static void Rectangles(IntPtr hdc, RECT[] rects, int rCount)
        {
            // qualeliaNativeFFT.dll is not available: one Rectangle call per rectangle
            for (int i = 0; i < rCount; i++)
            {
                if (ManagedDC.Active)
                    ManagedDC.Rectangle(hdc, rects[i]);
                else
                    Rectangle(hdc, rects[i].left, rects[i].top, rects[i].right, rects[i].bottom);
            }
        }

        public static void Polyline(IntPtr hdc, POINT[] points, int iStart, int pCount)
        {
            POINT[] part = new POINT[pCount];
            Array.Copy(points, iStart, part, 0, pCount);
            if (ManagedDC.Active)
                ManagedDC.Polyline(hdc, part);
            else
                Polyline(hdc, part, pCount);
        }

        // gdi32 does not load under Mono: there the calls draw through System.Drawing
        // (ManagedDC) on the Graphics handed out by GetHdc.
        public static IntPtr GetHdc(Graphics gfx) { return ManagedDC.Active ? ManagedDC.Create(gfx) : gfx.GetHdc(); }
        public static void ReleaseHdc(Graphics gfx, IntPtr hdc) { if (ManagedDC.Active) ManagedDC.Release(hdc); else gfx.ReleaseHdc(hdc); }
        public static IntPtr GetStockObject(int fnObject) { return ManagedDC.Active ? ManagedDC.GetStockObject(fnObject) : NativeGetStockObject(fnObject); }
        public static IntPtr SelectObject(IntPtr hdc, IntPtr hObject) { return ManagedDC.Active ? ManagedDC.SelectObject(hdc, hObject) : NativeSelectObject(hdc, hObject); }
        public static int DeleteObject(IntPtr hObject) { return ManagedDC.Active ? ManagedDC.DeleteObject(hObject) : NativeDeleteObject(hObject); }
        public static int SaveDC(IntPtr hdc) { return ManagedDC.Active ? ManagedDC.SaveDC(hdc) : NativeSaveDC(hdc); }
        public static bool RestoreDC(IntPtr hdc, int nSavedDC) { return ManagedDC.Active ? ManagedDC.RestoreDC(hdc, nSavedDC) : NativeRestoreDC(hdc, nSavedDC); }
        public static int IntersectClipRect(IntPtr hdc, int nLeftRect, int nTopRect, int nRightRect, int nBottomRect)
        {
            return ManagedDC.Active ? ManagedDC.IntersectClipRect(hdc, nLeftRect, nTopRect, nRightRect, nBottomRect)
                : NativeIntersectClipRect(hdc, nLeftRect, nTopRect, nRightRect, nBottomRect);
        }
        public static int SetGraphicsMode(IntPtr hdc, int iMode) { return ManagedDC.Active ? GM_ADVANCED : NativeSetGraphicsMode(hdc, iMode); }
        public static bool SetWorldTransform(IntPtr hdc, float[] elements) { return ManagedDC.Active ? ManagedDC.SetWorldTransform(hdc, elements) : NativeSetWorldTransform(hdc, elements); }
        public static IntPtr CreatePen(int fnPenStyle, int nWidth, int crColor) { return ManagedDC.Active ? ManagedDC.CreatePen(nWidth, crColor) : NativeCreatePen(fnPenStyle, nWidth, crColor); }
        public static IntPtr CreateSolidBrush(int crColor) { return ManagedDC.Active ? ManagedDC.CreateSolidBrush(crColor) : NativeCreateSolidBrush(crColor); }
        public static bool Polygon(IntPtr hdc, POINT[] lpPoints, int nCount) { return ManagedDC.Active ? ManagedDC.Polygon(hdc, lpPoints, nCount) : NativePolygon(hdc, lpPoints, nCount); }
        
    }
}
