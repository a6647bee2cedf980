/*
 * The texts and images of the DigiMeter. The strings are plain texts; the images are blank
 * placeholders of the size the view expects (small_btns: a strip of six 13x13 title-bar buttons).
 */
using System.Drawing;

namespace qualelia.View.Standard.Properties
{
    internal class Resources
    {
        internal static string DigiMeter { get { return "DigiMeter"; } }
        internal static string Max { get { return "Max"; } }
        internal static string Min { get { return "Min"; } }
        internal static string Properties { get { return "Properties"; } }
        internal static string RemoveChannel { get { return "Remove channel"; } }
        internal static string Reset { get { return "Reset"; } }
        internal static string ShowMinMax { get { return "Show min/max"; } }
        internal static string ShowRangeBar { get { return "Show range bar"; } }

        internal static Bitmap digi_small { get { return new Bitmap(16, 16); } }
        internal static Bitmap img_reset { get { return new Bitmap(16, 16); } }
        internal static Bitmap prop_small { get { return new Bitmap(16, 16); } }
        internal static Bitmap remove_small { get { return new Bitmap(16, 16); } }
        internal static Bitmap small_btns { get { return new Bitmap(6 * 13, 13); } }
    }
}
