/*
 * Holds three print colors for background, foreground and selection, read from the profiler when
 * constructed. They can be written back to the profiler, or saved to and loaded from XML, under
 * the name "Printing". Indexes 0, 1 and 2 of printColors back BackColor, ForeColor and
 * SelectionColor, an order fixed by the Add calls in LoadFromRegistry.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using qualelia.View.Utility;
using qualelia.View.velveNor.Properties;
using qualelia.Client.View;
using System.Xml;



namespace qualelia.View.velveNor
{
    public class PrintSettings : PrintColorSettings
    {
        public PrintSettings() : base()
        {
            LoadFromRegistry();
        }

        public System.Drawing.Color BackColor { get { return printColors[0].Color; } }
        public System.Drawing.Color ForeColor { get { return printColors[1].Color; } }
        public System.Drawing.Color SelectionColor { get { return printColors[2].Color; } }

        /// <summary>
        /// Hides the base constant, so every profiler key and XML element in this class uses
        /// "Printing".
        /// </summary>
        new private const string section = "Printing";

        /// <summary>
        /// Replaces the whole list on each call; the capacity of 2 is only a starting size, and the
        /// list grows to three entries. Each color falls back to its default when the profiler
        /// holds no value.
        /// </summary>
        public void LoadFromRegistry()
        {
            defaults = true;
            printColors = new List<PrintColor>(2);
            Profiler p = CamViewPlugin.Profiler;
            printColors.Add(
                new PrintColor( 
                    Resources.Background,  //name for display of color to user
                    ColorPurpose.Background, //purpose of color used when drawing controls
                    p.ReadProfileColor( //load registry value if saved there
                        section,
						"Background",
                        System.Drawing.Color.White //default color
                    )
                )
            );
            printColors.Add(
                new PrintColor(
                    Resources.Foreground,
                    ColorPurpose.Foreground,
                    p.ReadProfileColor(
						section,
						"Foreground",
                        System.Drawing.Color.Black
                    )
                )
            );

            printColors.Add(
                new PrintColor(
                    Resources.Selection,
                    ColorPurpose.Selection,
                    p.ReadProfileColor(
						section,
						"Selection",
                        System.Drawing.Color.Gold
                    )

                )
            );
        }

        public override void SaveToRegistry()
        {
            Profiler p = CamViewPlugin.Profiler;
            p.WriteProfileColor(section, "Background", BackColor);
            p.WriteProfileColor(section, "Foreground", ForeColor);
            p.WriteProfileColor(section, "Selection", SelectionColor);
        }


        /// <summary>
        /// Any NullReferenceException in the block is swallowed, including when xmlIn is null.
        /// Colors already assigned keep their new values, the rest keep their previous ones, and
        /// defaults stays false.
        /// </summary>
        public void LoadFromXml(XmlNode xmlIn)
        {
            defaults = false;
            try
            {
				xmlIn = xmlIn[section];
				printColors[0].Color = XmlHelper.LoadElementColor(xmlIn, "Background", Color.White);
				printColors[1].Color = XmlHelper.LoadElementColor(xmlIn, "Foreground", Color.Black);
				printColors[2].Color = XmlHelper.LoadElementColor(xmlIn, "Selection", Color.Gold);
            }
            catch (NullReferenceException)
            {
            }
        }
        /// <summary>
        /// Writes the same element and child names that LoadFromXml reads.
        /// </summary>
        public void SaveToXml(XmlTextWriter xmlOut)
        {
			xmlOut.WriteStartElement(section);
            XmlHelper.AddElement(xmlOut, "Background", BackColor);
            XmlHelper.AddElement(xmlOut, "Foreground", ForeColor);
            XmlHelper.AddElement(xmlOut, "Selection", SelectionColor);
			xmlOut.WriteEndElement();
        }

    
    }
}
