/*
 * Supplies one shared WinForms ImageList, built once from a bitmap strip resource, plus constants
 * naming each image's index in that strip.
 */
using System.Drawing;
using System.Windows.Forms;

namespace qualelia.Client.XPactAdb
{
    public class XPactImageList
    {
        public const int Search = 0;
        public const int Config = 1;
        public const int RfmVars = 2;
        public const int GlobVar = 3;
        public const int Member = 4;
        public const int Array = 5;
        public const int MemberY = 6;
        public const int MemberG = 7;
        public const int MemberR = 8;
        public const int Program = 9;
        public const int FB = 10;
        public const int Block = 11;
        /// <summary>
        /// Indices 12 through 19 inclusive form an eight-image range for progress frames.
        /// </summary>
        public const int ProgressStart = 12;
        public const int ProgressEnd = 19;
        public const int Error = 20;
        public const int Project = 21;
        public const int Resource = 22;
        public const int Structure = 23;

        static XPactImageList()
        {
            Bitmap imageListImages = Properties.Resources.XPAdvTree;
            imageList = new ImageList();
            // AddStrip cuts the strip into images of this size, so the bitmap width must be a
            // multiple of 16 and its height 13.
            imageList.ImageSize = new Size(16, 13);
            imageList.ColorDepth = ColorDepth.Depth24Bit;
            // Magenta pixels in the strip are treated as transparent.
            imageList.TransparentColor = Color.Magenta;
            imageList.Images.AddStrip(imageListImages);
        }

        static ImageList imageList;
        public static ImageList List
        {
            get { return imageList; }
        }
    }
}
