/*
 * Stands in for the gdi32 device context under Mono, where gdi32 does not load: handles given out
 * for a Graphics, pens and brushes, with the selected pen and brush, SaveDC/RestoreDC, world
 * transform and clipping, drawn through System.Drawing with the GDI rules (rectangle outline
 * inside right/bottom, null pen and null brush).
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace qualelia.FFT.Managed
{
    /// <summary>
    /// Instances are reached only through the handle table; each static method looks up its device
    /// context by handle.
    /// </summary>
    internal class ManagedDC
    {
        public static readonly bool Active = Environment.OSVersion.Platform == PlatformID.Unix ||
                                             Environment.OSVersion.Platform == PlatformID.MacOSX;

        private static readonly object sync = new object();
        /// <summary>
        /// Every handle maps to a ManagedDC, a Pen, a Brush or the null marker.
        /// </summary>
        private static readonly Dictionary<IntPtr, object> handles = new Dictionary<IntPtr, object>();
        /// <summary>
        /// Handles count up from this value and are never reused.
        /// </summary>
        private static long nextHandle = 0x10000;
        /// <summary>
        /// The null marker is neither Pen nor Brush, so CurrentPen or CurrentBrush yields null and
        /// drawing skips the outline or the fill.
        /// </summary>
        private static readonly object nullObject = new object();
        /// <summary>
        /// One handle per stock index, created on first request and returned again on every later
        /// call.
        /// </summary>
        private static readonly Dictionary<int, IntPtr> stock = new Dictionary<int, IntPtr>();

        private Graphics gfx;
        private IntPtr pen;
        private IntPtr brush;
        /// <summary>
        /// Each entry holds the GraphicsState, the pen handle and the brush handle at SaveDC time.
        /// </summary>
        private Stack<object[]> saved = new Stack<object[]>();

        private static IntPtr Add(object o)
        {
            lock (sync)
            {
                IntPtr h = new IntPtr(nextHandle++);
                handles[h] = o;
                return h;
            }
        }

        private static object Get(IntPtr h)
        {
            lock (sync)
            {
                object o;
                return handles.TryGetValue(h, out o) ? o : null;
            }
        }

        public static IntPtr Create(Graphics gfx)
        {
            ManagedDC dc = new ManagedDC();
            dc.gfx = gfx;
            dc.pen = GetStockObject(7);     // BLACK_PEN
            dc.brush = GetStockObject(0);   // WHITE_BRUSH
            return Add(dc);
        }

        /// <summary>
        /// Only the table entry is removed; the Graphics is not disposed here.
        /// </summary>
        public static void Release(IntPtr hdc)
        {
            lock (sync)
                handles.Remove(hdc);
        }

        /// <summary>
        /// Indexes 0 and 4 give brushes, 6 and 7 give pens; every other index gives the null marker
        /// under its own cached handle.
        /// </summary>
        public static IntPtr GetStockObject(int index)
        {
            lock (sync)
            {
                IntPtr h;
                if (!stock.TryGetValue(index, out h))
                {
                    object o;
                    switch (index)
                    {
                        case 0: o = new SolidBrush(Color.White); break;
                        case 4: o = new SolidBrush(Color.Black); break;
                        case 6: o = new Pen(Color.White); break;
                        case 7: o = new Pen(Color.Black); break;
                        default: o = nullObject; break;   // NULL_BRUSH, NULL_PEN
                    }
                    h = Add(o);
                    stock[index] = h;
                }
                return h;
            }
        }

        public static IntPtr CreatePen(int width, int cr)
        {
            // A width below 1 is drawn as 1.
            return Add(new Pen(FromColorRef(cr), Math.Max(1, width)));
        }

        public static IntPtr CreateSolidBrush(int cr)
        {
            return Add(new SolidBrush(FromColorRef(cr)));
        }

        private static Color FromColorRef(int cr)
        {
            // The low byte is red, then green, then blue: 0x00FF8000 gives red 0x00, green 0x80,
            // blue 0xFF.
            return Color.FromArgb(cr & 0xff, (cr >> 8) & 0xff, (cr >> 16) & 0xff);
        }

        public static int DeleteObject(IntPtr h)
        {
            lock (sync)
            {
                // Stock objects report success but stay in the table and are not disposed.
                if (stock.ContainsValue(h))
                    return 1;
                object o = Get(h);
                handles.Remove(h);
                IDisposable d = o as IDisposable;
                if (d != null)
                    d.Dispose();
                // Returns 1 for a known handle, 0 for an unknown one.
                return o != null ? 1 : 0;
            }
        }

        public static IntPtr SelectObject(IntPtr hdc, IntPtr h)
        {
            ManagedDC dc = Get(hdc) as ManagedDC;
            object o = Get(h);
            // An unknown DC or object handle returns zero and changes nothing.
            if (dc == null || o == null)
                return IntPtr.Zero;
            IntPtr old;
            // The null marker counts as a pen only under the handle of stock index 8; under any
            // other handle it replaces the brush.
            bool isPen = o is Pen || (o == nullObject && h == GetStockObject(8));
            if (isPen)
            {
                old = dc.pen;
                dc.pen = h;
            }
            else
            {
                old = dc.brush;
                dc.brush = h;
            }
            return old;
        }

        public static int SaveDC(IntPtr hdc)
        {
            ManagedDC dc = (ManagedDC)Get(hdc);
            dc.saved.Push(new object[] { dc.gfx.Save(), dc.pen, dc.brush });
            // The depth after the push is returned, 1 for the first save.
            return dc.saved.Count;
        }

        public static bool RestoreDC(IntPtr hdc, int index)
        {
            ManagedDC dc = (ManagedDC)Get(hdc);
            // A negative index counts from the top: with 3 saved, -1 becomes 3 and pops only the
            // top; index 2 pops entries 3 and 2 and restores entry 2.
            if (index < 0)
                index = dc.saved.Count + 1 + index;
            object[] state = null;
            while (dc.saved.Count >= index && dc.saved.Count > 0)
                state = dc.saved.Pop();
            // Nothing popped, because the index is above the depth or the stack is empty, leaves
            // the state unchanged.
            if (state == null)
                return false;
            dc.gfx.Restore((GraphicsState)state[0]);
            dc.pen = (IntPtr)state[1];
            dc.brush = (IntPtr)state[2];
            return true;
        }

        public static bool SetWorldTransform(IntPtr hdc, float[] e)
        {
            ManagedDC dc = (ManagedDC)Get(hdc);
            // The six values are taken in the order m11, m12, m21, m22, dx, dy.
            dc.gfx.Transform = new Matrix(e[0], e[1], e[2], e[3], e[4], e[5]);
            return true;
        }

        public static int IntersectClipRect(IntPtr hdc, int left, int top, int right, int bottom)
        {
            ManagedDC dc = (ManagedDC)Get(hdc);
            dc.gfx.IntersectClip(System.Drawing.Rectangle.FromLTRB(left, top, right, bottom));
            // The region kind is always reported as simple, whatever the clip becomes.
            return 2;   // SIMPLEREGION
        }

        private Pen CurrentPen { get { return Get(pen) as Pen; } }
        private Brush CurrentBrush { get { return Get(brush) as Brush; } }

        public static void Rectangle(IntPtr hdc, RECT r)
        {
            ManagedDC dc = (ManagedDC)Get(hdc);
            Brush b = dc.CurrentBrush;
            Pen p = dc.CurrentPen;
            // The fill covers the full width, but DrawRectangle spans width plus one pixel, so the
            // outline is made one smaller: left 0, right 10 fills and outlines pixels 0 to 9.
            if (b != null && r.right > r.left && r.bottom > r.top)
                dc.gfx.FillRectangle(b, r.left, r.top, r.right - r.left, r.bottom - r.top);
            if (p != null)
                dc.gfx.DrawRectangle(p, r.left, r.top, Math.Max(0, r.right - r.left - 1), Math.Max(0, r.bottom - r.top - 1));
        }

        public static void Polyline(IntPtr hdc, POINT[] points)
        {
            ManagedDC dc = (ManagedDC)Get(hdc);
            Pen p = dc.CurrentPen;
            // Fewer than two points draws nothing.
            if (p != null && points.Length > 1)
                dc.gfx.DrawLines(p, POINT.CopyFrom(points));
        }

        public static bool Polygon(IntPtr hdc, POINT[] points, int count)
        {
            ManagedDC dc = (ManagedDC)Get(hdc);
            // Fewer than two points returns false without drawing.
            if (count < 2)
                return false;
            Point[] pts = POINT.CopyFrom(points);
            // Only the first count points are used; a count above the array length uses them all.
            if (count < pts.Length)
                Array.Resize(ref pts, count);
            Brush b = dc.CurrentBrush;
            Pen p = dc.CurrentPen;
            // The fill comes first so the outline is drawn on top.
            if (b != null)
                dc.gfx.FillPolygon(b, pts);
            if (p != null)
                dc.gfx.DrawPolygon(p, pts);
            return true;
        }
    }
}
