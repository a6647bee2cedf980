/*
 * Keeps the four colours used when printing a chart, along with the AllowTransparent switch. The
 * colours are stored as an ordered printColors list inherited from PrintColorSettings and are read
 * back through four position-based properties. The constructor loads from the profile store, which
 * builds the list; LoadFromXml only overwrites the colours of existing entries, so it needs that
 * list to exist first. Settings are saved either to the profile section or to a Printing XML
 * element under the same key names, and Clone builds a separate list of new PrintColor entries.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Drawing;
using qualelia.Utility;
using qualelia.View.Utility;
using qualelia.Client.View;

namespace qualelia.View.GraphMan
{
    public class PrefPrint : PrintColorSettings
    {
        protected string section;

        /// <summary>
        /// Each colour property reads a fixed index, so the order of the Add calls in
        /// LoadFromRegistry (Background, Chart, GridLines, Axis) must stay as it is.
        /// </summary>
        public Color BackColor
        {
            get { return printColors[0].Color; }
        }

        public Color ChartColor
        {
            get { return printColors[1].Color; }
        }

        public Color GridLinesColor
        {
            get { return printColors[2].Color; }
        }

        public Color AxisColor
        {
            get { return printColors[3].Color; }
        }

        public override bool SupportTransparency
        {
            get { return true; }
        }

        public PrefPrint(string section)
        {
            this.section = section;
            LoadFromRegistry();
        }

        public void LoadFromRegistry()
        {
            // Marks the settings as coming from the profile store and rebuilds the list from
            // scratch, dropping any earlier entries. A missing key falls back to white, white,
            // light gray or black respectively.
            defaults = true;
            printColors = new List<PrintColor>(4);
            Profiler prof = Util.Profiler;
            printColors.Add(new PrintColor(Properties.Resources.Background, ColorPurpose.BackAxis,
                prof.ReadProfileColor(section, "Background", Color.White)));
            printColors.Add(new PrintColor(Properties.Resources.Chart, ColorPurpose.BackChart,
                prof.ReadProfileColor(section, "Chart", Color.White)));
            printColors.Add(new PrintColor(Properties.Resources.GridLines, ColorPurpose.GridAxis,
                prof.ReadProfileColor(section, "GridLines", Color.LightGray)));
            printColors.Add(new PrintColor(Properties.Resources.Axis, ColorPurpose.LineAxis,
                prof.ReadProfileColor(section, "Axis", Color.Black)));
            AllowTransparent = prof.ReadProfileBool(section, "AllowTransparent", AllowTransparent);
        }

        public void LoadFromXml(XmlNode xmlIn)
        {
            // defaults is cleared before the Printing child is looked up, so it becomes false even
            // when that element is absent and nothing else changes.
            defaults = false;
            XmlNode child = xmlIn["Printing"];
            if (child == null) return;
            // Missing elements fall back to the fixed colours, not to the colours loaded from the
            // registry.
            printColors[0].Color = XmlHelper.LoadElementColor(child, "Background", Color.White);
            printColors[1].Color = XmlHelper.LoadElementColor(child, "Chart", Color.White);
            printColors[2].Color = XmlHelper.LoadElementColor(child, "GridLines", Color.LightGray);
            printColors[3].Color = XmlHelper.LoadElementColor(child, "Axis", Color.Black);
            AllowTransparent = XmlHelper.LoadElementBool(child, "AllowTransparent", AllowTransparent);
        }

        public override void SaveToRegistry()
        {
            Profiler prof = Util.Profiler;
            prof.WriteProfileColor(section, "Background", BackColor);
            prof.WriteProfileColor(section, "Chart", ChartColor);
            prof.WriteProfileColor(section, "GridLines", GridLinesColor);
            prof.WriteProfileColor(section, "Axis", AxisColor);
            prof.WriteProfileBool(section, "AllowTransparent", AllowTransparent);
        }

        public void SaveToXml(XmlTextWriter xmlOut)
        {
            xmlOut.WriteStartElement("Printing");
            XmlHelper.AddElement(xmlOut, "Background", BackColor);
            XmlHelper.AddElement(xmlOut, "Chart", ChartColor);
            XmlHelper.AddElement(xmlOut, "GridLines", GridLinesColor);
            XmlHelper.AddElement(xmlOut, "Axis", AxisColor);
            XmlHelper.AddElement(xmlOut, "AllowTransparent", AllowTransparent);
            xmlOut.WriteEndElement();
        }

        /// <summary>
        /// Each entry is copied into a new PrintColor, so colour changes made on the clone do not
        /// reach the original's list.
        /// </summary>
        protected PrefPrint(PrefPrint org)
        {
            section = org.section;
            printColors = new List<PrintColor>(org.printColors.Count);
            foreach (PrintColor pc in org.printColors)
                printColors.Add(new PrintColor(pc.Description, pc.Purpose, pc.Color));
            AllowTransparent = org.AllowTransparent;
        }

        public PrefPrint Clone()
        {
            return new PrefPrint(this);
        }
    }
}
