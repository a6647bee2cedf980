/*
 * The texts and images of the FFT view. The strings are plain texts; the images are blank
 * placeholders of the size the view expects (toolbar_large: a strip of 8 toolbar images).
 */
using System.Drawing;

namespace qualelia.View.FFT.Properties
{
    /// <summary>
    /// Every member is static. Each text getter returns a fixed English string, and each image
    /// getter builds a fresh blank bitmap of the size shown.
    /// </summary>
    internal class Resources
    {
        internal static string AutoColor { get { return "Auto color"; } }
        internal static string AutoScale { get { return "Autoscale"; } }
        internal static string AutoScaleAll { get { return "Autoscale all axes"; } }
        /// <summary>
        /// The popup variants append the key name in parentheses to the plain text; AutoScale,
        /// ZoomClear and ZoomUndo are the matching labels without it.
        /// </summary>
        internal static string AutoscalePopup { get { return "Autoscale (F5)"; } }
        internal static string AxisValue { get { return "Value axis"; } }
        internal static string Background { get { return "Background"; } }
        internal static string Bands { get { return "Bands"; } }
        internal static string BaseAxes { get { return "Base axes"; } }
        /// <summary>
        /// Top and Bottom, or Left and Right, fill the position list on the base axes page. Their
        /// order there gives the index that is saved as the axis position.
        /// </summary>
        internal static string Bottom { get { return "Bottom"; } }
        internal static string Chart { get { return "Chart"; } }
        /// <summary>
        /// Names of the spectrum components: amplitude, decibel and power.
        /// </summary>
        internal static string ComponentAmplitude { get { return "Amplitude"; } }
        internal static string ComponentDecibel { get { return "Decibel"; } }
        internal static string ComponentPower { get { return "Power"; } }
        internal static string FFTview { get { return "FFT view"; } }
        internal static string Foreground { get { return "Foreground"; } }
        internal static string Grid { get { return "Grid"; } }
        internal static string Hz { get { return "Hz"; } }
        internal static string Left { get { return "Left"; } }
        /// <summary>
        /// LengthDependant and SpeedDependant pair with LengthSource and SpeedSource as the labels
        /// for the two kinds of dependence.
        /// </summary>
        internal static string LengthDependant { get { return "Length dependent"; } }
        internal static string LengthSource { get { return "Length source"; } }
        internal static string Marker { get { return "Marker"; } }
        internal static string Pause { get { return "Pause"; } }
        internal static string Play { get { return "Play"; } }
        internal static string Properties { get { return "Properties"; } }
        internal static string RemoveAxis { get { return "Remove axis"; } }
        internal static string RemoveSignal { get { return "Remove signal"; } }
        internal static string RemoveZone { get { return "Remove zone"; } }
        internal static string Right { get { return "Right"; } }
        internal static string ShowLegend { get { return "Show legend"; } }
        internal static string ShowToolbar { get { return "Show toolbar"; } }
        internal static string Spectra { get { return "Spectra"; } }
        internal static string Spectrum { get { return "Spectrum"; } }
        internal static string SpeedDependant { get { return "Speed dependent"; } }
        internal static string SpeedSource { get { return "Speed source"; } }
        internal static string ToggleIsometry { get { return "Toggle isometry"; } }
        internal static string ToggleMarkers { get { return "Toggle markers"; } }
        internal static string Top { get { return "Top"; } }
        internal static string ValueAxes { get { return "Value axes"; } }
        internal static string Visuals { get { return "Visuals"; } }
        internal static string ZoomClear { get { return "Clear zoom"; } }
        internal static string ZoomClearPopup { get { return "Clear zoom (F4)"; } }
        internal static string ZoomUndo { get { return "Undo zoom"; } }
        internal static string ZoomUndoPopup { get { return "Undo zoom (F3)"; } }

        /// <summary>
        /// Each read creates a new Bitmap, so callers own it and must dispose it; two reads never
        /// return the same object.
        /// </summary>
        internal static Bitmap autoscale_small { get { return new Bitmap(16, 16); } }
        /// <summary>
        /// Unlike the other small images, this one is 12 by 12 pixels.
        /// </summary>
        internal static Bitmap error_smaller { get { return new Bitmap(12, 12); } }
        /// <summary>
        /// The large view image is 32 by 32, and fft_small gives the same view at 16 by 16.
        /// </summary>
        internal static Bitmap fft_large { get { return new Bitmap(32, 32); } }
        internal static Bitmap fft_small { get { return new Bitmap(16, 16); } }
        internal static Bitmap img_zones { get { return new Bitmap(16, 16); } }
        internal static Bitmap palette { get { return new Bitmap(16, 16); } }
        internal static Bitmap prop { get { return new Bitmap(16, 16); } }
        internal static Bitmap remove_small { get { return new Bitmap(16, 16); } }
        internal static Bitmap signal_mag { get { return new Bitmap(16, 16); } }
        internal static Bitmap signal_trans { get { return new Bitmap(16, 16); } }
        /// <summary>
        /// 192 pixels wide split into 8 images gives 24 by 24 pixels for each toolbar image.
        /// </summary>
        internal static Bitmap toolbar_large { get { return new Bitmap(192, 24); } }
        internal static Bitmap x_axis { get { return new Bitmap(16, 16); } }
        internal static Bitmap y_axis { get { return new Bitmap(16, 16); } }
        internal static Bitmap zoom_ar_hor { get { return new Bitmap(16, 16); } }
        internal static Bitmap zoom_ar_ver { get { return new Bitmap(16, 16); } }
        internal static Bitmap zoom_center { get { return new Bitmap(16, 16); } }
        internal static Bitmap zoom_x2_hor { get { return new Bitmap(16, 16); } }
        internal static Bitmap zoom_x2_ver { get { return new Bitmap(16, 16); } }
    }
}
