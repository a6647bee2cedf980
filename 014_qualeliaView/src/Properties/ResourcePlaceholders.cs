/*
 * The images and cursors of Properties.Resources are not part of the sources. This resource
 * manager reads the strings from Resources.resx and gives blank placeholders of the sizes the
 * callers expect for every image (image strips with the number of frames used) and cursor.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Resources;

namespace qualelia.View.Properties
{
    internal class PlaceholderResourceManager : ResourceManager
    {
        public PlaceholderResourceManager(string baseName, System.Reflection.Assembly assembly)
            : base(baseName, assembly)
        {
        }

        public override object GetObject(string name, CultureInfo culture)
        {
            object obj = base.GetObject(name, culture);
            if (obj != null)
                return obj;
            switch (name)
            {
                case "arrows": return new Bitmap(12 * 4, 10);
                case "zoom": return new Bitmap(35 * 3, 17);
                case "zoomVertical": return new Bitmap(17 * 3, 35);
                case "close": return new Bitmap(7, 5);
                case "error": return new Bitmap(11, 13);
                case "LargeToolbar": return new Bitmap(24 * 11, 24);
                case "SmallToolbar": return new Bitmap(16 * 4, 16);
                case "trending": return new Bitmap(32, 32);
                case "drag_ana":
                case "drag_dig":
                case "drag_sca":
                case "drag_Y":
                case "scale":
                case "drag_trigger":
                case "drag_copy":
                case "drag_mx1":
                case "drag_mx2":
                    return BlankCursor();
                default: return new Bitmap(16, 16);
            }
        }

        /// <summary>
        /// A 32x32 cursor file (.cur) with a transparent image: all AND-mask bits set.
        /// </summary>
        private static byte[] BlankCursor()
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            w.Write((short)0); w.Write((short)2); w.Write((short)1);            // header: cursor, 1 image
            w.Write((byte)32); w.Write((byte)32); w.Write((byte)2); w.Write((byte)0);
            w.Write((short)0); w.Write((short)0);                                // hotspot
            w.Write(40 + 8 + 128 + 128); w.Write(22);                           // size, offset
            w.Write(40); w.Write(32); w.Write(64); w.Write((short)1); w.Write((short)1);
            w.Write(0); w.Write(0); w.Write(0); w.Write(0); w.Write(0); w.Write(0);
            w.Write(0); w.Write(0xFFFFFF);                                      // palette black, white
            w.Write(new byte[128]);                                             // XOR mask
            byte[] and = new byte[128];
            for (int i = 0; i < and.Length; i++) and[i] = 0xFF;
            w.Write(and);                                                       // AND mask
            w.Flush();
            return ms.ToArray();
        }
    }
}
