/*
 * The texts, images and style presets of the gauge panel. The strings are plain texts, the image
 * a blank placeholder; the nine style presets are gauge templates (container XML of the gauge
 * serializer) embedded from Properties/Styles.
 */
using System.Drawing;
using System.IO;

namespace qualelia.Views.Gauges.Properties
{
    /// <summary>
    /// Every member builds its value on each access; nothing is cached.
    /// </summary>
    internal class Resources
    {
        internal static string GaugePanel { get { return "Gauge panel"; } }
        internal static string Properties { get { return "Properties"; } }
        internal static string Style { get { return "Style"; } }
        internal static string Needle { get { return "Needle"; } }
        internal static string Marker { get { return "Marker"; } }
        internal static string Bar { get { return "Bar"; } }
        internal static string Thermometer { get { return "Thermometer"; } }

        /// <summary>
        /// A new bitmap is created on every read, so each caller owns and disposes its own copy.
        /// </summary>
        internal static Bitmap prop_small { get { return new Bitmap(16, 16); } }

        internal static string StyleModern { get { return Template("StyleModern"); } }
        internal static string StyleGray { get { return Template("StyleGray"); } }
        internal static string StyleGolden { get { return Template("StyleGolden"); } }
        internal static string StyleBlue { get { return Template("StyleBlue"); } }
        internal static string StylePaleBlue { get { return Template("StylePaleBlue"); } }
        internal static string StyleSteelBlue { get { return Template("StyleSteelBlue"); } }
        internal static string StyleDark { get { return Template("StyleDark"); } }
        internal static string StyleBlackOnWhite { get { return Template("StyleBlackOnWhite"); } }
        internal static string StyleWhiteOnBlack { get { return Template("StyleWhiteOnBlack"); } }

        /// <summary>
        /// Reads the embedded resource built from the preset name, e.g. StyleDark opens
        /// "qualelia.Views.Gauges.Properties.Styles.StyleDark.xml". The stream is read again on
        /// every access. If no such resource exists, GetManifestResourceStream returns null and the
        /// StreamReader constructor throws.
        /// </summary>
        private static string Template(string name)
        {
            using (Stream s = typeof(Resources).Assembly.GetManifestResourceStream("qualelia.Views.Gauges.Properties.Styles." + name + ".xml"))
            using (StreamReader r = new StreamReader(s))
                return r.ReadToEnd();
        }
    }
}
