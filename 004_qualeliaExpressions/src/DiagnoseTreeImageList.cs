/*
 * Lazily builds three shared Windows Forms image lists from bitmap strips embedded in the
 * assembly, and defines integer indices into them. Each property loads its strip on first access,
 * cuts it into equal frames at its ImageSize, and caches the list in a static field for later
 * calls. Magenta pixels are made transparent. When a resource is absent, a blank bitmap of the
 * strip's size stands in, so the list still has the same number of frames and index lookups stay
 * in range.
 */
using System;
using System.IO;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using qualelia.Utility;

namespace qualelia.Expressions
{
    public class DiagnoseTreeImageList
    {
        private static ImageList list = null;
        private static ImageList legendList = null;
        private static ImageList functionList = null;

        public static ImageList List
        {
            get
            {
                // The list is built on the first access and then returned from the static field on
                // every later call.
                if (list == null)
                {
                    Assembly a = Assembly.GetAssembly(typeof(DiagnoseTreeImageList));
                    Stream s = a.GetManifestResourceStream("qualelia.Expressions.diagtree.bmp");
                    // Width 1,184 at 37-pixel frames yields exactly 32 images, matching indices 0
                    // through 31 below.
                    Bitmap b = s != null ? new Bitmap(s) : new Bitmap(1184, 16); // blank when the image resource is absent

                    list = new ImageList();
                    // Magenta pixels in the strip are made transparent.
                    list.TransparentColor = Color.Magenta;
                    list.ImageSize = new Size(37, 16);
                    // AddStrip cuts the bitmap into ImageSize-wide pieces, so the strip width must
                    // be a multiple of 37.
                    list.Images.AddStrip(b);
                }

                return list;
            }
        }

        public static ImageList LegendList
        {
            get
            {
                if (legendList == null)
                {
                    Assembly a = Assembly.GetAssembly(typeof(DiagnoseTreeImageList));
                    Stream s = a.GetManifestResourceStream("qualelia.Expressions.legenddiagtree.bmp");
                    // Width 128 at 16-pixel frames yields 8 images.
                    Bitmap b = s != null ? new Bitmap(s) : new Bitmap(128, 16); // blank when the image resource is absent

                    legendList = new ImageList();
                    legendList.TransparentColor = Color.Magenta;
                    legendList.ImageSize = new Size(16, 16);
                    legendList.Images.AddStrip(b);
                }

                return legendList;
            }
        }

        public static ImageList FunctionList
        {
            get
            {
                if (functionList == null)
                {
                    Assembly a = Assembly.GetAssembly(typeof(DiagnoseTreeImageList));
                    Stream s = a.GetManifestResourceStream("qualelia.Expressions.functionTree.bmp");
                    // Width 64 at 16-pixel frames yields 4 images.
                    Bitmap b = s != null ? new Bitmap(s) : new Bitmap(64, 16); // blank when the image resource is absent

                    functionList = new ImageList();
                    functionList.TransparentColor = Color.Magenta;
                    functionList.ImageSize = new Size(16, 16);
                    functionList.Images.AddStrip(b);
                }

                return functionList;
            }
        }

        /// <summary>
        /// Values 0 through 31 stay below the 32 frames of the 1,184-pixel List strip.
        /// </summary>
        public static readonly int TimeAnalogOk = 0;
        public static readonly int LengthAnalogOk = 1;
        public static readonly int TimeAnalogNok = 2;
        public static readonly int LengthAnalogNok = 3;
        public static readonly int AnalogUnknown = 4;
        public static readonly int AnalogLicense = 5;
        public static readonly int TimeDigitalOk = 6;
        public static readonly int LengthDigitalOk = 7;
        public static readonly int TimeDigitalNok = 8;
        public static readonly int LengthDigitalNok = 9;
        public static readonly int DigitalUnknown = 10;
        public static readonly int DigitalLicense = 11;
        public static readonly int TimeMultiOk = 12;
        public static readonly int LengthMultiOk = 13;
        public static readonly int TimeMultiNok = 14;
        public static readonly int LengthMultiNok = 15;
        public static readonly int MultiUnknown = 16;
        public static readonly int MultiLicense = 17;
        public static readonly int TimeExprOk = 18;
        public static readonly int LengthExprOk = 19;
        public static readonly int TimeExprNok = 20;
        public static readonly int LengthExprNok = 21;
        public static readonly int ExprUnknown = 22;
        public static readonly int ExprLicense = 23;
        public static readonly int Const = 24;
        public static readonly int Math = 25;
        public static readonly int MathUnknown = 26;
        public static readonly int FilterOk = 27;
        public static readonly int FilterNok = 28;
        public static readonly int FilterLicense = 29;
        public static readonly int CircularRef = 30;
        public static readonly int TooComplex = 31;

        /// <summary>
        /// These restart at 0, so they index a different list from the 0–31 set.
        /// </summary>
        public static readonly int TechnoOk = 0;
        public static readonly int TechnoNok = 1;
    }
}
