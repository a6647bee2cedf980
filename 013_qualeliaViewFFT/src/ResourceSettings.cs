/*
 * Holds the display resources for the view: background, foreground, chart, grid and marker colors,
 * a pool of series colors, three fonts and a transparency flag, plus a shared toolbar image list.
 * Instances come only from LoadFromRegistry, LoadFromXml or Clone, since the constructor is
 * private. Whether the host is a plr host decides both the profile section and a dark or light set
 * of defaults. XML loading uses an existing instance as the fallback for every missing value, and
 * ApplyPrintSettings swaps the colors for the print scheme. Each instance releases its fonts in
 * Dispose.
 */
using System;
using System.Collections.Generic;
using BaseColors = System.Drawing.SystemColors;
using String = qualelia.View.FFT.Properties.Resources;
using Size = System.Drawing.Size;
using Color = System.Drawing.Color;
using Font = System.Drawing.Font;
using FontStyle = System.Drawing.FontStyle;
using qualelia.View.Utility;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.Globalization;

namespace qualelia.View.FFT
{
    class ResourceSettings : IDisposable
    {
        private const string SECTION = "Resources";
        public static ImageList ToolbarImages;
        private string section;

        public Color backColor;
        public Color foreColor;
        public Color chartColor;
        public Color gridColor;
        public Color markerColor;
        public Color[] colorPool;

        public Font fontAxis;
        public Font fontLegend;
        public Font fontLabel;
        public bool allowTransparant;

        /// <summary>
        /// Splits the toolbar_large strip into square images as tall as the strip. A strip 16
        /// pixels high and 320 wide yields 20 images of 16 by 16. Magenta pixels become
        /// transparent.
        /// </summary>
        static ResourceSettings()
        {
            ToolbarImages = new ImageList();
            ToolbarImages.TransparentColor = Color.Magenta;
            ToolbarImages.ColorDepth = ColorDepth.Depth24Bit;
            ToolbarImages.ImageSize = new Size(String.toolbar_large.Height, String.toolbar_large.Height);
            ToolbarImages.Images.AddStrip(String.toolbar_large);
        }
        /// <summary>
        /// Transparency starts enabled and neither loader reads it, so only ApplyPrintSettings
        /// changes it.
        /// </summary>
        private ResourceSettings()
        {
            this.allowTransparant = true;
        }
        /// <summary>
        /// Copies the pool array, whose Color elements are values, and builds new Font objects. The
        /// copy can then be disposed or edited without affecting this instance.
        /// </summary>
        public ResourceSettings Clone()
        {
            ResourceSettings destination = new ResourceSettings();
            destination.section = this.section;
            destination.backColor = this.backColor;
            destination.foreColor = this.foreColor;
            destination.chartColor = this.chartColor;
            destination.gridColor = this.gridColor;
            destination.markerColor = this.markerColor;
            destination.colorPool = (Color[])this.colorPool.Clone();
            destination.fontAxis = new Font(this.fontAxis, this.fontAxis.Style);
            destination.fontLegend = new Font(this.fontLegend, this.fontLegend.Style);
            destination.fontLabel = new Font(this.fontLabel, this.fontLabel.Style);
            destination.allowTransparant = this.allowTransparant;
            return destination;
        }
        /// <summary>
        /// Changes this instance in place, adjusting each pool color with
        /// PrintHelper.EnsureVisibility against the new background. Apply it to a Clone when the
        /// screen colors must survive. Fonts are left as they are.
        /// </summary>
        public void ApplyPrintSettings(PrintSettings s)
        {
            this.backColor = s.BackColor;
            this.foreColor = s.ForeColor;
            this.chartColor = s.ChartColor;
            this.gridColor = s.GridColor;
            this.markerColor = s.MarkerColor;
            for (int i = 0; i < colorPool.Length; i++)
                colorPool[i] = PrintHelper.EnsureVisibility(colorPool[i], this.backColor);
            this.allowTransparant = s.AllowTransparent;
        }
        public void Dispose()
        {
            this.fontAxis.Dispose();
            this.fontLegend.Dispose();
            this.fontLabel.Dispose();
        }
        /// <summary>
        /// Fonts and the transparency flag are not compared. The loop runs over this pool's length,
        /// so s must have at least as many pool colors. Once a pair differs, &amp;&amp; skips the
        /// remaining comparisons.
        /// </summary>
        public bool ColorsEqual(ResourceSettings s)
        {
            bool result = true;
            result = result && backColor == s.backColor;
            result = result && foreColor == s.foreColor;
            result = result && chartColor == s.chartColor;
            result = result && gridColor == s.gridColor;
            result = result && markerColor == s.markerColor;
            for (int i = 0; i < colorPool.Length; i++)
                result = result && colorPool[i] == s.colorPool[i];
            return result;
        }

        /// <summary>
        /// plrHost picks the section, Resources_plr instead of Resources. It also picks a dark
        /// default scheme (black background, white text, a near-black chart, dark gray grid) in
        /// place of the system control color with black text and a white chart. The marker default
        /// is the same for both.
        /// </summary>
        public static ResourceSettings LoadFromRegistry(bool plrHost)
        {
            Profiler profiler = qualelia.View.FFT.ViewPlugin.Profiler;

            ResourceSettings rss = new ResourceSettings();
            rss.section = plrHost ? SECTION + "_plr" : SECTION;

            rss.backColor = profiler.ReadProfileColor(rss.section, "backColor", plrHost ? Color.Black : BaseColors.Control);
            rss.foreColor = profiler.ReadProfileColor(rss.section, "foreColor", plrHost ? Color.White : Color.Black);
            rss.chartColor = profiler.ReadProfileColor(rss.section, "chartColor", plrHost ? Color.FromArgb(38, 38, 38) : Color.White);
            rss.gridColor = profiler.ReadProfileColor(rss.section, "gridColor", plrHost ? Color.DarkGray : Color.LightGray);
            rss.markerColor = profiler.ReadProfileColor(rss.section, "markerColor", Color.FromArgb(235, 0, 0));
            rss.fontAxis = profiler.ReadProfileFont(rss.section, "font", new Font("Arial", 8));
            rss.fontLegend = profiler.ReadProfileFont(rss.section, "fontLegend", new Font("Arial", 9));
            rss.fontLabel = profiler.ReadProfileFont(rss.section, "fontLabel", new Font("Arial", 9, FontStyle.Bold));

            // The pool always has as many entries as DefaultColorPool, read from keys padded to
            // two digits: index 3 reads color_03.
            rss.colorPool = new Color[DefaultColorPool.Length];
            for (int i = 0; i < rss.colorPool.Length; i++)
                rss.colorPool[i] = profiler.ReadProfileColor(rss.section, "color_" + i.ToString("00"), DefaultColorPool[i]);
            return rss;
        }
        /// <summary>
        /// Writes to the section chosen at load time, so the plr and normal schemes stay apart. The
        /// transparency flag is not stored.
        /// </summary>
        public void SaveToRegistry()
        {
            Profiler profiler = qualelia.View.FFT.ViewPlugin.Profiler;
            profiler.WriteProfileInt(this.section, "version", 1);

            profiler.WriteProfileColor(this.section, "backColor", this.backColor);
            profiler.WriteProfileColor(this.section, "foreColor", this.foreColor);
            profiler.WriteProfileColor(this.section, "chartColor", this.chartColor);
            profiler.WriteProfileColor(this.section, "gridColor", this.gridColor);
            profiler.WriteProfileColor(this.section, "markerColor", this.markerColor);
            profiler.WriteProfileFont(this.section, "font", this.fontAxis);
            profiler.WriteProfileFont(this.section, "fontLegend", this.fontLegend);
            profiler.WriteProfileFont(this.section, "fontLabel", this.fontLabel);
            for (int i = 0; i < colorPool.Length; i++)
                profiler.WriteProfileColor(this.section, "color_" + i.ToString("00"), this.colorPool[i]);
        }
        /// <summary>
        /// Fallback series colors as ARGB integers. Their count fixes the pool size for profile
        /// loading, and they are the source for padding short XML pools.
        /// </summary>
        private static Color[] DefaultColorPool = new Color[]
            {
                Color.FromArgb(-011184641),
                Color.FromArgb(-000043691),
                Color.FromArgb(-011141291),
                Color.FromArgb(-005614336),
                Color.FromArgb(-016777046),
                Color.FromArgb(-016733696),
                Color.FromArgb(-016733526),
                Color.FromArgb(-005636096),
                Color.FromArgb(-005635926),
                Color.FromArgb(-009404272),
                Color.FromArgb(-011141121),
                Color.FromArgb(-000043521),
                Color.FromArgb(-000018751),
                Color.FromArgb(-002450656),
                Color.FromArgb(-007667573),
                Color.FromArgb(-000000171)
            };

        /// <summary>
        /// Without a Resources child, sOld itself is returned, not a copy. Otherwise a new instance
        /// takes each color and font from XML with sOld as fallback. The ColorPool child must
        /// exist: a missing one leaves xmlIn["ColorPool"] null, and SelectNodes then throws.
        /// </summary>
        public static ResourceSettings LoadFromXml(XmlNode xmlIn, ResourceSettings sOld)
        {
            xmlIn = xmlIn[SECTION];
            ResourceSettings s;
            if (xmlIn != null)
            {
                s = new ResourceSettings();
                s.backColor = XmlHelper.LoadElementColor(xmlIn, "backColor", sOld.backColor);
                s.foreColor = XmlHelper.LoadElementColor(xmlIn, "foreColor", sOld.foreColor);
                s.chartColor = XmlHelper.LoadElementColor(xmlIn, "chartColor", sOld.chartColor);
                s.gridColor = XmlHelper.LoadElementColor(xmlIn, "gridColor", sOld.gridColor);
                s.markerColor = XmlHelper.LoadElementColor(xmlIn, "markerColor", sOld.markerColor);
                s.fontAxis = XmlHelper.LoadElementFont(xmlIn, "font", sOld.fontAxis);
                s.fontLegend = XmlHelper.LoadElementFont(xmlIn, "fontLegend", sOld.fontLegend);
                s.fontLabel = XmlHelper.LoadElementFont(xmlIn, "fontLabel", sOld.fontLabel);
                List<Color> colors = new List<Color>();
                XmlNodeList colorlist = xmlIn["ColorPool"].SelectNodes("child::Color");
                foreach (XmlNode colorNode in colorlist)
                    colors.Add(Color.FromArgb(int.Parse(colorNode.InnerText, NumberStyles.HexNumber)));
                // Makes the pool exactly as long as sOld's. With 16 slots and 10 XML colors, slots
                // 10 to 15 come from DefaultColorPool; with 20 XML colors, only the first 16 are
                // kept. Padding indexes DefaultColorPool, so sOld's pool must not be longer than
                // it.
                for (int i = colors.Count; i < sOld.colorPool.Length; i++)
                    colors.Add(DefaultColorPool[i]);
                if (colors.Count > sOld.colorPool.Length)
                    colors = colors.GetRange(0, sOld.colorPool.Length);
                s.colorPool = colors.ToArray();
            }
            else
                s = sOld;
            return s;
        }
        /// <summary>
        /// Writes the same element names LoadFromXml reads, with the pool as Color children of
        /// ColorPool in pool order. The loader parses their text as hex, so both sides must stay in
        /// step. The transparency flag and the section are not written.
        /// </summary>
        public void SaveToXml(XmlTextWriter xmlOut)
        {
            xmlOut.WriteStartElement(SECTION);
            XmlHelper.AddElement(xmlOut, "backColor", this.backColor);
            XmlHelper.AddElement(xmlOut, "foreColor", this.foreColor);
            XmlHelper.AddElement(xmlOut, "chartColor", this.chartColor);
            XmlHelper.AddElement(xmlOut, "gridColor", this.gridColor);
            XmlHelper.AddElement(xmlOut, "markerColor", this.markerColor);
            XmlHelper.AddElement(xmlOut, "font", this.fontAxis);
            XmlHelper.AddElement(xmlOut, "fontLegend", this.fontLegend);
            XmlHelper.AddElement(xmlOut, "fontLabel", this.fontLabel);
            xmlOut.WriteStartElement("ColorPool");
            for (int i = 0; i < this.colorPool.Length; i++)
                XmlHelper.AddElement(xmlOut, "Color", this.colorPool[i]);
            xmlOut.WriteEndElement();
            xmlOut.WriteEndElement();
        }

    }
}
