/*
 * Holds the colors and transparency flag used for printing a chart, stored as four PrintColor
 * entries in fixed order: background, foreground, chart, grid. The values come from the profile
 * under the Printing section at construction and can be overridden from an XML Printing element.
 * They are written back to either place under the same keys. The index-based properties and
 * LoadFromXml depend on LoadFromRegistry having built the list in that order.
 */
using System;
using System.Xml;
using System.Drawing;
using System.Drawing.Printing;
using qualelia.Client.View;
using qualelia.View.Utility;
using System.Collections.Generic;


namespace qualelia.View.selleTro
{
	public class PrintSettings : PrintColorSettings
	{
        /// <summary>
        /// Used both as the profile section name and as the XML element name.
        /// </summary>
        private const string section = "Printing";


		public PrintSettings()
		{
            // Every instance, including each one made by Clone, starts out with the profile
            // values.
            LoadFromRegistry();
		}

        public PrintSettings Clone()
        {
            // The new instance has already read the profile; its flags and colors are then
            // overwritten with this one's, and each color is copied into a new PrintColor.
            PrintSettings retval = new PrintSettings();
            
            // public members
            retval.defaults = defaults;
            retval.allowTransparent = allowTransparent;
            retval.printColors.Clear();
            foreach (PrintColor c in printColors)
                retval.printColors.Add(new PrintColor(c.Description, c.Purpose, c.Color));

            return retval;
        }

		public void LoadFromRegistry()
		{
            // Marks the values as coming from the profile rather than from a document.
            defaults         = true;
            // Replaces the list object, so entries held elsewhere are not updated.
            printColors = new List<PrintColor>();
            Profiler profiler  = ScopeViewPlugin.Profiler;

            printColors.Add(new PrintColor(Properties.Resources.Background, ColorPurpose.Background,
                                           profiler.ReadProfileColor(section, "Background", Color.White)));
            printColors.Add(new PrintColor(Properties.Resources.Foreground, ColorPurpose.Foreground,
                                           profiler.ReadProfileColor(section, "Foreground", Color.Black)));
            printColors.Add(new PrintColor(Properties.Resources.Chart,      ColorPurpose.Background1,
                                           profiler.ReadProfileColor(section, "Chart", Color.White)));
            printColors.Add(new PrintColor(Properties.Resources.Grid,       ColorPurpose.Background2,
                                           profiler.ReadProfileColor(section, "Grid", Color.LightGray)));
            // The key spelling must match the one used by SaveToRegistry.
            AllowTransparent = profiler.ReadProfileBool(section, "transparancy", false);
		}

        public void LoadFromXml( XmlNode xmlIn)
		{
            // Reads into the existing entries, so the list built by LoadFromRegistry must be
            // present. Missing elements fall back to the listed default colors, and a missing
            // transparency element keeps the current flag.
            defaults          = false;

            try
            {
                // A NullReferenceException anywhere in this block is swallowed: entries set before
                // it keep their new values and the rest stay unchanged.
                xmlIn = xmlIn[section];

                printColors[0].Color = XmlHelper.LoadElementColor(xmlIn, "Background", Color.White);
                printColors[1].Color = XmlHelper.LoadElementColor(xmlIn, "Foreground", Color.Black);
                printColors[2].Color = XmlHelper.LoadElementColor(xmlIn, "Chart", Color.White);
                printColors[3].Color = XmlHelper.LoadElementColor(xmlIn, "Grid", Color.LightGray);

                AllowTransparent = XmlHelper.LoadElementBool(xmlIn, "transparancy", AllowTransparent);
            }
            catch (NullReferenceException)
            { 
            }
		}

        /// <summary>
        /// The indexes follow the order built in LoadFromRegistry.
        /// </summary>
        public Color BackColor  { get { return printColors[0].Color; } }
        public Color ForeColor  { get { return printColors[1].Color; } }
        public Color ChartColor { get { return printColors[2].Color; } }
        public Color GridColor  { get { return printColors[3].Color; } }

        public  override bool SupportTransparency
        {
            // Always reports that the transparency option is supported.
            get { return true; }
        }

        public override void SaveToRegistry()
        {
            // Writes the same keys that LoadFromRegistry reads.
            Profiler profiler  = ScopeViewPlugin.Profiler;
            profiler.WriteProfileColor(section, "Background",BackColor);
            profiler.WriteProfileColor(section, "Foreground",ForeColor);
            profiler.WriteProfileColor(section, "Chart",     ChartColor);
            profiler.WriteProfileColor(section, "Grid",      GridColor);
            profiler.WriteProfileBool (section, "transparancy", AllowTransparent);
        }

		public void SaveToXml( XmlTextWriter xmlOut )
		{
			xmlOut.WriteStartElement(section);
            XmlHelper.AddElement(xmlOut, "Background", BackColor);
            XmlHelper.AddElement(xmlOut, "Foreground", ForeColor);
            XmlHelper.AddElement(xmlOut, "Chart",      ChartColor);
            XmlHelper.AddElement(xmlOut, "Grid",       GridColor);
            XmlHelper.AddElement(xmlOut, "transparancy", AllowTransparent);
			xmlOut.WriteEndElement();
		}
	}

}
