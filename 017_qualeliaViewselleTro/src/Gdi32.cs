using System;
using System.Runtime.InteropServices;

namespace qualelia.View.selleTro
{
    public class Gdi32
    {
        [DllImport("gdi32")]
        public static extern IntPtr SelectObject(
            IntPtr hdc,  // handle to device context
            IntPtr hObject       // handle to object
            );

        [DllImport("gdi32")]
        public static extern int DeleteObject(
            IntPtr hObject  // handle to graphic object
            );

        [DllImport("gdi32")]
        public static extern bool Polyline(
            IntPtr hdc,
            [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)]
            POINT[] lppt,
            int cPoints);

        [DllImport("gdi32")]
        public static extern bool Ellipse(
            IntPtr hdc,		// handle to DC
            int left,	// x-coord of upper-left corner of rectangle
            int top,	// y-coord of upper-left corner of rectangle
            int right,	// x-coord of lower-right corner of rectangle
            int bottom 	// y-coord of lower-right corner of rectangle
            );

        [DllImport("gdi32")]
        public static extern IntPtr CreatePen(
            int fnPenStyle,  // pen style
            int nWidth,      // pen width
            int crColor      // pen color
            );

        [DllImport("gdi32")]
        public static extern IntPtr CreateSolidBrush(
            int crColor      // brush color
            );

        [DllImport("gdi32")]
        public static extern int IntersectClipRect(
            IntPtr hdc,     // handle to DC
            int nLeftRect,   // x-coord of upper-left corner of rectangle
            int nTopRect,    // y-coord of upper-left corner of rectangle
            int nRightRect,  // x-coord of lower-right corner of rectangle
            int nBottomRect  // y-coord of lower-right corner of rectangle
            );

        [DllImport("gdi32")]
        public static extern int SaveDC(
            IntPtr hdc      // handle to DC
            );

        [DllImport("gdi32")]
        public static extern bool RestoreDC(
            IntPtr hdc,     // handle to DC
            int nSavedDC    // restore state
            );
    }
}
