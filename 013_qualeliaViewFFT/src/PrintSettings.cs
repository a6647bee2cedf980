/*
 * Provides the printing color scheme: five colors plus a transparency flag, kept both in the user
 * profile under the Printing section and in XML documents. The colors live in the inherited
 * printColors list in a fixed order: background, foreground, chart, grid, marker. The color
 * properties, the XML loader and the savers all address them by that index. The constructor first
 * fills every instance from the profile. Profile loading sets the defaults flag, while XML loading
 * overrides entries and clears it.
 */
using System.Drawing;
using System.Xml;
using String = qualelia.View.FFT.Properties.Resources;
using qualelia.View.Utility;
namespace qualelia.View.FFT
{
    class PrintSettings : PrintColorSettings
    {
        private const string section = "Printing";

        public PrintSettings()
            : base()
        {
            this.LoadFromRegistry();
        }

        /// <summary>
        /// Replaces the whole list rather than updating it, so after each call indices 0 to 4 map
        /// to Background, Foreground, Chart, Grid and Marker. Adding or reordering entries here
        /// means changing every index below. Each color falls back to its given default when the
        /// profile has no value, e.g. Grid to LightGray.
        /// </summary>
        public void LoadFromRegistry()
        {
            defaults = true;
            printColors = new System.Collections.Generic.List<qualelia.Client.View.PrintColor>();
            Profiler profiler = qualelia.View.FFT.ViewPlugin.Profiler;
            printColors.Add(new qualelia.Client.View.PrintColor(String.Background, qualelia.Client.View.ColorPurpose.Background, profiler.ReadProfileColor(section, "Background", Color.White)));
            printColors.Add(new qualelia.Client.View.PrintColor(String.Foreground, qualelia.Client.View.ColorPurpose.Foreground, profiler.ReadProfileColor(section, "Foreground", Color.Black)));
            printColors.Add(new qualelia.Client.View.PrintColor(String.Chart, qualelia.Client.View.ColorPurpose.ChartArea, profiler.ReadProfileColor(section, "Chart", Color.White)));
            printColors.Add(new qualelia.Client.View.PrintColor(String.Grid, qualelia.Client.View.ColorPurpose.Grid, profiler.ReadProfileColor(section, "Grid", Color.LightGray)));
            printColors.Add(new qualelia.Client.View.PrintColor(String.Marker, qualelia.Client.View.ColorPurpose.Marker, profiler.ReadProfileColor(section, "Marker", Color.FromArgb(200, 0, 0))));

            // The key is spelled transparancy in both the profile and XML. Renaming it in one
            // place only would stop saved values from being read back.
            this.AllowTransparent = profiler.ReadProfileBool(section, "transparancy", false);
        }
        /// <summary>
        /// If the argument is null, xmlIn[section] throws and the empty catch returns the
        /// profile-loaded values. More generally, any exception is swallowed: colors assigned
        /// before the failure keep their XML values and the rest keep the profile values, while
        /// defaults stays false either way.
        /// </summary>
        public static PrintSettings LoadFromXml(XmlNode xmlIn)
        {
            PrintSettings s = new PrintSettings();
            s.defaults = false;

            try
            {
                xmlIn = xmlIn[section];

                s.printColors[0].Color = XmlHelper.LoadElementColor(xmlIn, "Background", s.printColors[0].Color);
                s.printColors[1].Color = XmlHelper.LoadElementColor(xmlIn, "Foreground", s.printColors[1].Color);
                s.printColors[2].Color = XmlHelper.LoadElementColor(xmlIn, "Chart", s.printColors[2].Color);
                s.printColors[3].Color = XmlHelper.LoadElementColor(xmlIn, "Grid", s.printColors[3].Color);
                s.printColors[4].Color = XmlHelper.LoadElementColor(xmlIn, "Marker", s.printColors[4].Color);
                s.AllowTransparent = XmlHelper.LoadElementBool(xmlIn, "transparancy", s.AllowTransparent);
            }
            catch { }

            return s;
        }
        public override void SaveToRegistry()
        {
            Profiler profiler = qualelia.View.FFT.ViewPlugin.Profiler;
            profiler.WriteProfileColor(section, "Background", this.BackColor);
            profiler.WriteProfileColor(section, "Foreground", this.ForeColor);
            profiler.WriteProfileColor(section, "Chart", this.ChartColor);
            profiler.WriteProfileColor(section, "Grid", this.GridColor);
            profiler.WriteProfileColor(section, "Marker", this.MarkerColor);
            profiler.WriteProfileBool(section, "transparancy", this.AllowTransparent);
        }
        public void SaveToXml(XmlTextWriter xmlOut)
        {
            xmlOut.WriteStartElement(section); //"Printing"

            XmlHelper.AddElement(xmlOut, "Background", this.BackColor);
            XmlHelper.AddElement(xmlOut, "Foreground", this.ForeColor);
            XmlHelper.AddElement(xmlOut, "Chart", this.ChartColor);
            XmlHelper.AddElement(xmlOut, "Grid", this.GridColor);
            XmlHelper.AddElement(xmlOut, "Marker", this.MarkerColor);
            XmlHelper.AddElement(xmlOut, "transparancy", this.AllowTransparent);

            xmlOut.WriteEndElement();
        }
        public Color BackColor { get { return printColors[0].Color; } }
        public Color ForeColor { get { return printColors[1].Color; } }
        public Color ChartColor { get { return printColors[2].Color; } }
        public Color GridColor { get { return printColors[3].Color; } }

        public Color MarkerColor { get { return printColors[4].Color; } }

        public override bool SupportTransparency { get { return true; } }

        /// <summary>
        /// Clearing and re-adding builds new PrintColor objects, so editing colors on the copy
        /// leaves this instance's list untouched. The profile read done by the constructor is
        /// discarded.
        /// </summary>
        public PrintSettings Clone()
        {
            PrintSettings p = new PrintSettings();
            p.defaults = this.defaults;
            p.allowTransparent = this.allowTransparent;

            p.printColors.Clear();
            foreach (qualelia.Client.View.PrintColor printcolor in this.printColors)
                p.printColors.Add(new qualelia.Client.View.PrintColor(printcolor.Description, printcolor.Purpose, printcolor.Color));
            return p;
        }
    }
}
