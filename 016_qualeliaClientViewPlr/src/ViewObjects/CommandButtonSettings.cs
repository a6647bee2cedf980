/*
 * Holds every configurable property of a command button view object and moves them between two
 * stores: per-user defaults in the registry through PlrViewPlugin.Profiler, and per-layout XML.
 * The constructor loads the registry defaults first, and LoadFromXml then passes each current
 * value to XmlHelper as the fallback, so values from the layout are layered over the defaults.
 * Registry entries all sit in the "CommandButton" section. CommandButtonViewObject reads these
 * fields to style its button, choose the action run on a click, and pick the channels it watches
 * or writes.
 */
namespace qualelia.Client.View.Plr.ViewObjects
{
    #region Namespaces

    using System.Drawing;
    using System.Windows.Forms;
    using System.Xml;
    using qualelia.View.Utility;
    using qualelia.Client.Data;

    #endregion

    class CommandButtonSettings
    {
         #region Public Members

        public string Text;
        public Font Font;
        public ContentAlignment TextAlign;
        public bool Visible;
        
        /// <summary>
        /// The registry never supplies an image; only XML carries one.
        /// </summary>
        public Image Image;
        public ContentAlignment ImageAlign;
        public TextImageRelation TextImageRelation;
        /// <summary>
        /// Chooses which branch CommandButtonViewObject.button_Click runs.
        /// </summary>
        public CommandButtonType CommandType;

        /// <summary>
        /// Channel whose rise from 0 to 1 clicks the button automatically; an empty string means no
        /// channel is watched.
        /// </summary>
        public string ChannelID;
        public string Layout;
        public string CmdLine;
        public string Application;
        public bool ShowPrintSetup;
        public string PrintTitle;

        /// <summary>
        /// Channel that the pulse command sets to 1 and then back to 0.
        /// </summary>
        public string PulseDigChannelID;

        public CommandButtonSettings()
        {
            // Loading here means a new instance starts from the stored defaults, or from the
            // hard-coded fallbacks when nothing is stored.
            LoadFromRegistry();
        }

        #endregion

        #region Implementation

        public void LoadFromRegistry()
        {
            Profiler prof = PlrViewPlugin.Profiler;

            Text = prof.ReadProfileString("CommandButton", "Text", Properties.Resources.Close);
            Font = prof.ReadProfileFont("CommandButton", "Font", Control.DefaultFont);
            // Enums are stored as ints and cast back with no range check, so any stored int
            // becomes an enum value even if no member has it.
            TextAlign = (ContentAlignment)prof.ReadProfileInt("CommandButton", "TextAlign",
                (int)ContentAlignment.MiddleCenter);
            Visible = prof.ReadProfileBool("CommandButton", "Visible", true);

            // Always reset, so registry defaults never include an image.
            Image = null;
            ImageAlign = (ContentAlignment)prof.ReadProfileInt("CommandButton", "ImageAlign",
                (int)ContentAlignment.MiddleCenter);
            TextImageRelation = (TextImageRelation)prof.ReadProfileInt("CommandButton", "TextImageRelation",
                (int)TextImageRelation.Overlay);

            // With nothing stored, CommandType is the enum value 0.
            CommandType = (CommandButtonType)prof.ReadProfileInt("CommandButton", "CommandType", 0);

            // Empty default means a new button watches no channel; ApplySettings in the view
            // object then releases any channel reference.
            ChannelID = prof.ReadProfileString("CommandButton", "ChannelID", "");
            Layout = prof.ReadProfileString("CommandButton", "Layout", "");
            CmdLine = prof.ReadProfileString("CommandButton", "CmdLine", "");
            Application = prof.ReadProfileString("CommandButton", "Application", "");
            ShowPrintSetup = prof.ReadProfileBool("CommandButton", "ShowPrintSetup", false);
            PrintTitle = prof.ReadProfileString("CommandButton", "PrintTitle", "");

            PulseDigChannelID = prof.ReadProfileString("CommandButton", "PulseDigChannelID", "");
        }

        /// <summary>
        /// Stores the current values as defaults, which every CommandButtonSettings created
        /// afterwards loads in its constructor.
        /// </summary>
        public void SaveToRegistry()
        {
            Profiler prof = PlrViewPlugin.Profiler;

            prof.WriteProfileString("CommandButton", "Text", Text);
            prof.WriteProfileFont("CommandButton", "Font", Font);
            prof.WriteProfileInt("CommandButton", "TextAlign", (int)TextAlign);
            prof.WriteProfileBool("CommandButton", "Visible", Visible);
       
            // Clears this instance's image as a side effect, and the image is not written to the
            // registry.
            Image = null;
            prof.WriteProfileInt("CommandButton", "ImageAlign", (int)ImageAlign);
            prof.WriteProfileInt("CommandButton", "TextImageRelation", (int)TextImageRelation);

            prof.WriteProfileInt("CommandButton", "CommandType", (int)CommandType);

            prof.WriteProfileString("CommandButton", "ChannelID", ChannelID);
            prof.WriteProfileString("CommandButton", "Layout", Layout);
            prof.WriteProfileString("CommandButton", "CmdLine", CmdLine);
            prof.WriteProfileString("CommandButton", "Application", Application);
            prof.WriteProfileBool("CommandButton", "ShowPrintSetup", ShowPrintSetup);
            prof.WriteProfileString("CommandButton", "PrintTitle", PrintTitle);

            prof.WriteProfileString("CommandButton", "PulseDigChannelID", PulseDigChannelID);
        }

        /// <summary>
        /// Expects xmlIn to contain the CommandButtonViewObject element that SaveToXml writes, and
        /// uses each field's current value as the default for its element.
        /// </summary>
        public void LoadFromXml(XmlNode xmlIn)
        {
            XmlNode objectNode = xmlIn["CommandButtonViewObject"];

            Text = XmlHelper.LoadElementString(objectNode, "Text", Text);
            Font = XmlHelper.LoadElementFont(objectNode, "Font", Font);
            TextAlign = (ContentAlignment)XmlHelper.LoadElementInt(objectNode, "TextAlign", (int)TextAlign);
            Visible = XmlHelper.LoadElementBool(objectNode, "Visible", Visible);

            Image = XmlHelper.LoadElementImage(objectNode, "Image", Image);
            ImageAlign = (ContentAlignment)XmlHelper.LoadElementInt(objectNode, "ImageAlign", (int)ImageAlign);
            TextImageRelation = (TextImageRelation)XmlHelper.LoadElementInt(objectNode, "TextImageRelation",
                (int)TextImageRelation);

            CommandType = (CommandButtonType)XmlHelper.LoadElementInt(objectNode, "CommandType", (int)CommandType);

            ChannelID = XmlHelper.LoadElementString(objectNode, "ChannelID", ChannelID);
            Layout = XmlHelper.LoadElementString(objectNode, "Layout", Layout);
            CmdLine = XmlHelper.LoadElementString(objectNode, "CmdLine", CmdLine);
            Application = XmlHelper.LoadElementString(objectNode, "Application", Application);
            ShowPrintSetup = XmlHelper.LoadElementBool(objectNode, "ShowPrintSetup", ShowPrintSetup);
            PrintTitle = XmlHelper.LoadElementString(objectNode, "PrintTitle", PrintTitle);

            PulseDigChannelID = XmlHelper.LoadElementString(objectNode, "PulseDigChannelID", PulseDigChannelID);
        }

        /// <summary>
        /// Writes one CommandButtonViewObject element whose children use the same names LoadFromXml
        /// reads, so a save followed by a load brings back the same values.
        /// </summary>
        public void SaveToXml(XmlTextWriter xmlOut)
        {
            xmlOut.WriteStartElement("CommandButtonViewObject");

            XmlHelper.AddElement(xmlOut, "Text", Text);
            XmlHelper.AddElement(xmlOut, "Font", Font);
            XmlHelper.AddElement(xmlOut, "TextAlign", (int)TextAlign);
            XmlHelper.AddElement(xmlOut, "Visible", Visible);

            XmlHelper.AddElement(xmlOut, "Image", Image);
            XmlHelper.AddElement(xmlOut, "ImageAlign", (int)ImageAlign);
            XmlHelper.AddElement(xmlOut, "TextImageRelation", (int)TextImageRelation);

            XmlHelper.AddElement(xmlOut, "CommandType", (int)CommandType);
            XmlHelper.AddElement(xmlOut, "ChannelID", ChannelID);
            XmlHelper.AddElement(xmlOut, "Layout", Layout);
            XmlHelper.AddElement(xmlOut, "CmdLine", CmdLine);
            XmlHelper.AddElement(xmlOut, "Application", Application);
            XmlHelper.AddElement(xmlOut, "ShowPrintSetup", ShowPrintSetup);
            XmlHelper.AddElement(xmlOut, "PrintTitle", PrintTitle);

            XmlHelper.AddElement(xmlOut, "PulseDigChannelID", PulseDigChannelID);

            xmlOut.WriteEndElement();
        }

        #endregion
    }
}
