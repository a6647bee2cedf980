/*
 * The Win32 structures, lists and user32/gdi32 calls the trend graph uses for native scrolling
 * and polyline drawing (GraphContent, PolyLine). Callers fall back to managed drawing where these
 * DLLs do not exist (Mono on Linux).
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;

namespace qualelia.Client.Win32
{
    /// <summary>
    /// Sequential layout keeps the field order Left, Top, Right, Bottom that the native calls read.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;

        /// <summary>
        /// Both conversions keep Right and Bottom as edges, so width = Right - Left, as
        /// Rectangle.FromLTRB computes it.
        /// </summary>
        public static implicit operator Rectangle(RECT r)
        {
            return Rectangle.FromLTRB(r.Left, r.Top, r.Right, r.Bottom);
        }

        public static implicit operator RECT(Rectangle r)
        {
            RECT rect;
            rect.Left = r.Left;
            rect.Top = r.Top;
            rect.Right = r.Right;
            rect.Bottom = r.Bottom;
            return rect;
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct POINT
    {
        public int x;
        public int y;

        /// <summary>
        /// Explicit because the int casts truncate toward zero: (2.7, -1.5) becomes (2, -1).
        /// </summary>
        public static explicit operator POINT(PointF p)
        {
            POINT point;
            point.x = (int)p.X;
            point.y = (int)p.Y;
            return point;
        }
    }

    public class RectList : List<RECT>
    {
    }

    /// <summary>
    /// The overloads append one to four points in argument order. The one-point Add hides List.Add
    /// but behaves the same.
    /// </summary>
    public class PointFList : List<PointF>
    {
        public PointFList(int capacity) : base(capacity)
        {
        }

        public new void Add(PointF p1)
        {
            base.Add(p1);
        }

        public void Add(PointF p1, PointF p2)
        {
            base.Add(p1);
            base.Add(p2);
        }

        public void Add(PointF p1, PointF p2, PointF p3)
        {
            base.Add(p1);
            base.Add(p2);
            base.Add(p3);
        }

        public void Add(PointF p1, PointF p2, PointF p3, PointF p4)
        {
            base.Add(p1);
            base.Add(p2);
            base.Add(p3);
            base.Add(p4);
        }
    }

    public static class Gdi32
    {
        /// <summary>
        /// SaveDC returns the state index that RestoreDC takes, to undo the clip and object
        /// selections made in between.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern int SaveDC(IntPtr hdc);

        [DllImport("gdi32.dll")]
        public static extern bool RestoreDC(IntPtr hdc, int nSavedDC);

        [DllImport("gdi32.dll")]
        public static extern int IntersectClipRect(IntPtr hdc, int left, int top, int right, int bottom);

        /// <summary>
        /// crColor is a COLORREF (0x00BBGGRR). The returned pen handle must be selected out and
        /// then freed with DeleteObject.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern IntPtr CreatePen(int fnPenStyle, int nWidth, int crColor);

        [DllImport("gdi32.dll")]
        public static extern IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj);

        /// <summary>
        /// Draws cPoints points from lppt, so the array may be longer than the part drawn.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern bool Polyline(IntPtr hdc, POINT[] lppt, int cPoints);

        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// Called with a zero count and null buffer, it returns the buffer size the region data
        /// needs.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern int GetRegionData(IntPtr hRgn, int dwCount, IntPtr lpRgnData);
    }

    public static class User32
    {
        [DllImport("user32.dll")]
        public static extern bool GetUpdateRect(IntPtr hWnd, ref RECT lpRect, bool bErase);

        /// <summary>
        /// Scrolls the window content by dx, dy pixels and reports the uncovered area through
        /// hrgnUpdate and prcUpdate. The return value gives the kind of that region.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern RegionType ScrollWindowEx(IntPtr hWnd, int dx, int dy, ref RECT prcScroll, ref RECT prcClip,
            IntPtr hrgnUpdate, ref RECT prcUpdate, int flags);
    }
}
