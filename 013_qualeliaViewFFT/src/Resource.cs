/*
 * Caches drawing objects per color. Each Resource holds one color and creates its GDI pen, GDI
 * brush, managed pen and managed brushes on first request, then hands back the same objects.
 * ResourceManager keeps one Resource per opaque color in a dictionary, so repeated requests for a
 * color share them. Clear or Dispose releases them all together. Handles and objects returned by
 * either class are owned by the cache and stay valid only until it is cleared.
 */
using System;
using System.Collections.Generic;

using qualelia.FFT.Managed;
using System.Drawing;

namespace qualelia.View.FFT
{
    class Resource : IDisposable
    {
        /// <summary>
        /// Alpha for the translucent managed brush: 120 of 255, about 47 percent opacity.
        /// </summary>
        const int alphaTrans = 120;
        int cr;
        Color c;
        IntPtr hPen;
        IntPtr hBrush;

        Pen pen;
        Brush transBrush;
        Brush opaqueBrush;
        public Resource(Color color)
        {
            this.c = Color.FromArgb(255, color);
            // Packs the color as a Win32 COLORREF with red in the low byte: R=0x10, G=0x20, B=0x30
            // gives 0x302010. Alpha is dropped, which matches the opaque copy kept in c.
            this.cr = c.R | c.G << 8 | c.B << 16;
            this.pen = null;
            this.hBrush = this.hPen = IntPtr.Zero;
            this.transBrush = this.opaqueBrush = null;
        }

        /// <summary>
        /// Only objects that were actually requested exist, so each is released only when its
        /// handle is non-zero or its reference is non-null.
        /// </summary>
        public void Dispose()
        {
            if (this.hPen != IntPtr.Zero) Gdi32.DeleteObject(this.hPen);
            if (this.hBrush != IntPtr.Zero) Gdi32.DeleteObject(this.hBrush);
            if (this.pen != null) pen.Dispose();
            if (this.transBrush != null) transBrush.Dispose();
            if (this.opaqueBrush != null) opaqueBrush.Dispose();
        }

        public IntPtr NativePen()
        {
            if (this.hPen == IntPtr.Zero) hPen = Gdi32.CreatePen(0, 1, this.cr);
            return this.hPen;
        }
        public IntPtr NativeBrush()
        {
            if (this.hBrush == IntPtr.Zero) this.hBrush = Gdi32.CreateSolidBrush(this.cr);
            return this.hBrush;
        }

        public Pen ManagedPen()
        {
            if (this.pen == null) this.pen = new Pen(Color.FromArgb(255, this.c), 1);
            return this.pen;
        }
        /// <summary>
        /// Keeps separate cached brushes for the two variants, so switching between them never
        /// rebuilds an existing brush.
        /// </summary>
        public Brush ManagedBrush(bool transparant)
        {
            Brush b;
            if (transparant)
            {
                if (this.transBrush == null)
                    this.transBrush = new SolidBrush(Color.FromArgb(alphaTrans, c));
                b = this.transBrush;
            }
            else
            {
                if (this.opaqueBrush == null)
                    this.opaqueBrush = new SolidBrush(Color.FromArgb(255, c));
                b = this.opaqueBrush;
            }
            return b;
        }
    }
    class ResourceManager : IDisposable
    {
        bool allowTransparant;
        Dictionary<Color, Resource> dict;
        public ResourceManager()
        {
            this.allowTransparant = true;
            this.dict = new Dictionary<Color, Resource>();
        }

        public bool AllowTransParant
        {
            get { return this.allowTransparant; }
            set { this.allowTransparant = value; }
        }
        public void Dispose()
        {
            this.Clear();
        }

        #region GET_RESOURCES
        public IntPtr NativePen(Color color)
        {
            // Every lookup key is made fully opaque first, so colors that differ only in alpha
            // share one Resource. On a miss, the new Resource is added to the dictionary before
            // the requested object is made.
            if (color.A != 255) color = Color.FromArgb(255, color); //force opaque colors
            if (this.dict.ContainsKey(color))
                return this.dict[color].NativePen();
            else
            {
                Resource r = new Resource(color);
                this.dict.Add(color, r);
                return r.NativePen();
            }
        }

        public IntPtr NativeBrush(Color color)
        {
            if (color.A != 255) color = Color.FromArgb(255, color); //force opaque colors
            if (this.dict.ContainsKey(color))
                return this.dict[color].NativeBrush();
            else
            {
                Resource r = new Resource(color);
                this.dict.Add(color, r);
                return r.NativeBrush();
            }
        }

        public Pen ManagedPen(Color color)
        {
            if (color.A != 255) color = Color.FromArgb(255, color); //force opaque colors
            if (this.dict.ContainsKey(color))
                return this.dict[color].ManagedPen();
            else
            {
                Resource r = new Resource(color);
                this.dict.Add(color, r);
                return r.ManagedPen();
            }
        }

        public Brush ManagedBrush(Color color, bool transparant)
        {
            if (color.A != 255) color = Color.FromArgb(255, color); //force opaque colors
            // When translucency is off, the request is served by an opaque brush of the color
            // PrintHelper.Lighten returns. That brush is cached under the lightened color as its
            // own key.
            if (transparant && !this.allowTransparant)
            {
                transparant = false;
                color = qualelia.View.Utility.PrintHelper.Lighten(color);
            }
            if (this.dict.ContainsKey(color))
                return this.dict[color].ManagedBrush(transparant);
            else
            {
                Resource r = new Resource(color);
                this.dict.Add(color, r);
                return r.ManagedBrush(transparant);
            }
        }
        #endregion

        /// <summary>
        /// Disposes every cached Resource, deleting its GDI and managed objects, so any handle or
        /// object handed out before becomes invalid. Later requests simply create new entries.
        /// </summary>
        public void Clear()
        {
            foreach (KeyValuePair<Color, Resource> kvp in this.dict)
                kvp.Value.Dispose();
            this.dict.Clear();
        }
    }
}
