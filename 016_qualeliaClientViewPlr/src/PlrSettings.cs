/*
 * Holds how a plr surface looks (panel size, background color and an optional background image)
 * and moves those values between the profile read through PlrViewPlugin.Profiler, a "Surface" XML
 * element and a Bitmap loaded from disk. The constructor seeds every value from the profile.
 * LoadFromXml then replaces them, passing the current values as the fallback argument, and it
 * falls back to image content stored inside the XML when the image file cannot be loaded. The
 * nested PrintSettings does the same for a single background print color, kept in its own profile
 * section and its own "Printing" element.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;
using System.IO;

using qualelia.View.Utility;
using qualelia.Client.View.Plr.Properties;

namespace qualelia.Client.View.Plr
{
    internal class PlrSettings
    {
        public Size Size;
        public Color BackColor;
        public string BackgroundImageFile;
        public bool UseBackgroundImage;
        /// <summary>
        /// Owned by this object: LoadFromXml and UpdateBackgroundImage dispose the previous bitmap
        /// before replacing it, while LoadFromRegistry only overwrites the reference with null.
        /// </summary>
        public Image BackgroundImage;

        public PlrSettings()
        {
            LoadFromRegistry();
        }

        public void LoadFromRegistry()
        {
            Profiler profiler = PlrViewPlugin.Profiler;
            // All four values are read from the "PlrView" profile section; the last argument is
            // the value passed in case nothing is stored, for example 640x480 and black.
            Size = profiler.ReadProfileSize("PlrView", "Size", new Size(640, 480));
            BackColor = profiler.ReadProfileColor("PlrView", "BackColor", Color.Black);
            BackgroundImageFile = profiler.ReadProfileString("PlrView", "BackgroundImage", "");
            UseBackgroundImage = profiler.ReadProfileBool("PlrView", "UseBackgroundImage", false);
            
            // Cleared before any load is tried, so an empty path, a missing file or a bitmap that
            // fails to load leaves no image; such failures are swallowed.
            BackgroundImage = null;
            // Backwards compatibiltiy: Back Ground image is now stored in xml with plr file.
            if (!String.IsNullOrEmpty(BackgroundImageFile) && File.Exists(BackgroundImageFile))
                try
                {
                    BackgroundImage = new Bitmap(BackgroundImageFile);
                }
                catch { }
        }

        public void SaveToRegistry()
        {
            Profiler profiler = PlrViewPlugin.Profiler;
            profiler.WriteProfileSize("PlrView", "Size", Size);
            profiler.WriteProfileColor("PlrView", "BackColor", BackColor);
            profiler.WriteProfileString("PlrView", "BackgroundImage", BackgroundImageFile);
            profiler.WriteProfileBool("PlrView", "UseBackgroundImage", UseBackgroundImage);
        }

        // Save/Load Settings
        public void LoadFromXml(XmlElement parentNode)
        {
            XmlElement xmlIn = parentNode["Surface"];
            Size = XmlHelper.LoadElementSize(xmlIn, "Size", Size);
            BackColor = XmlHelper.LoadElementColor(xmlIn, "BackColor", BackColor);
            BackgroundImageFile = XmlHelper.LoadElementString(xmlIn, "BackgroundImage", BackgroundImageFile);
            UseBackgroundImage = XmlHelper.LoadElementBool(xmlIn, "UseBackgroundImage", UseBackgroundImage);

            // The old bitmap is disposed here, so the panel must be given the new image
            // afterwards; PlrSurface.LoadFromXml calls ApplySettings straight after this method
            // for that reason.
            if (BackgroundImage != null)
                BackgroundImage.Dispose();
            BackgroundImage = null;
            if (!String.IsNullOrEmpty(BackgroundImageFile) && File.Exists(BackgroundImageFile))
                try
                {
                    BackgroundImage = new Bitmap(BackgroundImageFile);
                }
                catch (Exception)
                { }
            // A readable file on disk wins over the embedded copy, so the embedded
            // "BackgroundImageContent" is read only when the file path is empty, missing or
            // unloadable.
            if (BackgroundImage == null)
                BackgroundImage = XmlHelper.LoadElementImage(xmlIn, "BackgroundImageContent", null);
        }

        public void SaveToXml(XmlTextWriter xmlOut)
        {
            xmlOut.WriteStartElement("Surface");
            XmlHelper.AddElement(xmlOut, "Size", Size);
            XmlHelper.AddElement(xmlOut, "BackColor", BackColor);
            XmlHelper.AddElement(xmlOut, "BackgroundImage", BackgroundImageFile);
            XmlHelper.AddElement(xmlOut, "UseBackgroundImage", UseBackgroundImage);
            // Image content is written only while UseBackgroundImage is true; otherwise null is
            // passed, so a disabled image is not embedded.
            XmlHelper.AddElement(xmlOut, "BackgroundImageContent", UseBackgroundImage? BackgroundImage : null);

            xmlOut.WriteEndElement();
        }

        /// <summary>
        /// Compares case-insensitively, so "C:\A.png" against "c:\a.png" keeps the current bitmap.
        /// A different path that does not exist leaves BackgroundImage null while
        /// BackgroundImageFile still takes the new path.
        /// </summary>
        public void UpdateBackgroundImage(String imagePath)
        {
            // if not modified, no need to update.
            if (String.Compare(BackgroundImageFile, imagePath, true) == 0)
                return;

            if (BackgroundImage != null)
            {
                BackgroundImage.Dispose();
                BackgroundImage = null;
            }

            BackgroundImageFile = imagePath;

            if (File.Exists(BackgroundImageFile))
            {
                try
                {
                    BackgroundImage = new Bitmap(BackgroundImageFile);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Print color settings holding exactly one entry, the background color, stored under the
        /// "PlrView\Printing" profile section.
        /// </summary>
        internal class PrintSettings : PrintColorSettings
        {
            private const string section = @"PlrView\Printing";

            public PrintSettings()
            {
                LoadFromRegistry();
            }

            public Color BackColor
            {
                // Index 0 exists because the constructor always runs LoadFromRegistry, which
                // builds the list with that single entry.
                get { return printColors[0].Color; }
            }

            public void LoadFromRegistry()
            {
                // Loading from the profile sets defaults to true; LoadFromXml sets it to false.
                defaults = true;

                printColors = new List<PrintColor>(1);
                printColors.Add(new PrintColor(Resources.Background, ColorPurpose.Background,
                    PlrViewPlugin.Profiler.ReadProfileColor(section, ColorPurpose.Background.ToString(), Color.White)));
            }

            public override void SaveToRegistry()
            {
                foreach (PrintColor pc in printColors)
                {
                    PlrViewPlugin.Profiler.WriteProfileColor(section, pc.Purpose.ToString(), pc.Color);
                }
            }

            public void LoadFromXml(XmlNode xmlIn)
            {
                defaults = false;
                // If no "Printing" child exists, xmlIn becomes null, and a NullReferenceException
                // raised while reading is swallowed; the color then keeps its profile value, but
                // defaults stays false.
                try
                {
                    xmlIn = xmlIn["Printing"];
                    printColors[0].Color = XmlHelper.LoadElementColor(xmlIn, ColorPurpose.Background.ToString(), Color.White);
                }
                catch (NullReferenceException)
                { }
            }

            /// <summary>
            /// Writes the same element name, ColorPurpose.Background.ToString(), that LoadFromXml
            /// reads inside "Printing".
            /// </summary>
            public void SaveToXml(XmlTextWriter xmlOut)
            {
                xmlOut.WriteStartElement("Printing");
                qualelia.View.Utility.XmlHelper.AddElement(xmlOut, ColorPurpose.Background.ToString(), BackColor);
                xmlOut.WriteEndElement();
            }
        }
    }
}
