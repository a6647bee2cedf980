/*
 * Resources of the scope view: the strings its code shows, and blank placeholder images.
 * The image strips have the width of the number of images the code cuts from them
 * (ImageList.AddStrip) and indexes, each image square with the strip's height.
 */
using System.Drawing;

namespace qualelia.View.selleTro.Properties
{
    /// <summary>
    /// Every property builds its value when read: the strings are fixed English text, and each
    /// image getter returns a new Bitmap, so two reads give two separate objects.
    /// </summary>
    internal class Resources
    {
        /// <summary>
        /// A Bitmap made from width and height alone uses the 32-bit ARGB format, so the
        /// placeholders carry no drawn content.
        /// </summary>
        private static Bitmap Blank(int width, int height)
        {
            return new Bitmap(width, height);
        }

        internal static string Alternating { get { return "Alternating"; } }
        internal static string Analog { get { return "Analog"; } }
        internal static string AutoColor { get { return "Auto color"; } }
        internal static string AutoScale { get { return "Auto scale"; } }
        internal static string AutoScaleAll { get { return "Auto scale all"; } }
        internal static string Background { get { return "Background"; } }
        internal static string BaseAxis { get { return "Base axis"; } }
        internal static string Chart { get { return "Chart"; } }
        internal static string Digital { get { return "Digital"; } }
        internal static string Either { get { return "Either"; } }
        internal static string Falling { get { return "Falling"; } }
        /// <summary>
        /// The FixedMode texts name the trigger modes; FixedModeText is the caption of their group.
        /// </summary>
        internal static string FixedModeAuto { get { return "Auto"; } }
        internal static string FixedModeAutoLevel { get { return "Auto level"; } }
        internal static string FixedModeNormal { get { return "Normal"; } }
        internal static string FixedModeSingle { get { return "Single"; } }
        internal static string FixedModeText { get { return "Trigger mode"; } }
        internal static string FixedSlopeText { get { return "Trigger slope"; } }
        internal static string Foreground { get { return "Foreground"; } }
        internal static string Grid { get { return "Grid"; } }
        internal static string None { get { return "None"; } }
        internal static string Play { get { return "Play"; } }
        internal static string Properties { get { return "Properties"; } }
        internal static string RemoveAxis { get { return "Remove axis"; } }
        internal static string RemoveSignal { get { return "Remove signal"; } }
        internal static string Rising { get { return "Rising"; } }
        internal static string ScopeView { get { return "Scope view"; } }
        /// <summary>
        /// The ShowMarkers texts name the marker choices; ShowMarkersText is the caption of their
        /// group.
        /// </summary>
        internal static string ShowMarkersAll { get { return "All markers"; } }
        internal static string ShowMarkersBase { get { return "Base markers"; } }
        internal static string ShowMarkersNone { get { return "No markers"; } }
        internal static string ShowMarkersText { get { return "Show markers"; } }
        internal static string ShowMarkersValue { get { return "Value markers"; } }
        internal static string Signal { get { return "Signal"; } }
        internal static string Signals { get { return "Signals"; } }
        internal static string StatusIndication { get { return "Status indication"; } }
        internal static string Stop { get { return "Stop"; } }
        internal static string Trigger { get { return "Trigger"; } }
        internal static string ValueAxes { get { return "Value axes"; } }
        internal static string ValueAxis { get { return "Value axis"; } }
        internal static string XYMode { get { return "XY mode"; } }
        internal static string ZoomClear { get { return "Clear zoom"; } }
        internal static string ZoomUndo { get { return "Undo zoom"; } }

        // strips: toolbar 19 images (modes at 7.., markers at 11.., slopes at 15..), small toolbar 12,
        // state animations 10, trigger slopes 4, trigger markers 8, channel types 2; zoom strips 4
        internal static Bitmap toolbar_large { get { return Blank(19 * 24, 24); } }
        /// <summary>
        /// Twelve 16-pixel squares side by side: cut into squares of the strip's height, 192 / 16
        /// gives 12 images.
        /// </summary>
        internal static Bitmap toolbar_small { get { return Blank(12 * 16, 16); } }
        /// <summary>
        /// Ten animation frames of 16 pixels, 160 wide; the scan and auto strips below have the
        /// same shape.
        /// </summary>
        internal static Bitmap state_trig { get { return Blank(10 * 16, 16); } }
        internal static Bitmap state_scan { get { return Blank(10 * 16, 16); } }
        internal static Bitmap state_auto { get { return Blank(10 * 16, 16); } }
        /// <summary>
        /// Four slope images 11 pixels square, 44 wide.
        /// </summary>
        internal static Bitmap trigger_slopes { get { return Blank(4 * 11, 11); } }
        /// <summary>
        /// Eight marker images 11 pixels square, 88 wide.
        /// </summary>
        internal static Bitmap trigger_markers { get { return Blank(8 * 11, 11); } }
        /// <summary>
        /// Two channel-type images, 32 wide by 16 high.
        /// </summary>
        internal static Bitmap channel_types { get { return Blank(2 * 16, 16); } }
        /// <summary>
        /// Single 9-pixel image, not a strip.
        /// </summary>
        internal static Bitmap overview_trig { get { return Blank(9, 9); } }
        /// <summary>
        /// Single images for small 16-pixel and large 32-pixel uses follow.
        /// </summary>
        internal static Bitmap scope_small { get { return Blank(16, 16); } }
        internal static Bitmap scope_large { get { return Blank(32, 32); } }
        internal static Bitmap signals_small { get { return Blank(16, 16); } }
        internal static Bitmap trigger_small { get { return Blank(16, 16); } }
        internal static Bitmap x_axis { get { return Blank(16, 16); } }
        internal static Bitmap y_axis { get { return Blank(16, 16); } }
        internal static Bitmap properties_small { get { return Blank(16, 16); } }
        internal static Bitmap remove_small { get { return Blank(16, 16); } }
        internal static Bitmap error_small { get { return Blank(16, 16); } }
        internal static Bitmap autoscale_small { get { return Blank(16, 16); } }
        /// <summary>
        /// Each zoom strip holds four 9-pixel images, 36 wide; the five zoom strips share this
        /// shape.
        /// </summary>
        internal static Bitmap zoom_ar_hor { get { return Blank(4 * 9, 9); } }
        internal static Bitmap zoom_ar_ver { get { return Blank(4 * 9, 9); } }
        internal static Bitmap zoom_center { get { return Blank(4 * 9, 9); } }
        internal static Bitmap zoom_x2_hor { get { return Blank(4 * 9, 9); } }
        internal static Bitmap zoom_x2_ver { get { return Blank(4 * 9, 9); } }
    }
}
