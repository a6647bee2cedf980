using System.Xml;

namespace qualelia.View.Utility
{
    /// <summary>
    /// Configuration of a value that either follows a channel (ChannelId set) or is static
    /// (DefaultValue); a static NaN value means the feature is disabled.
    /// </summary>
    public class DynValueSettings
    {
        private string channelId;
        private double defaultValue;

        public DynValueSettings(double defaultValue)
        {
            this.channelId = "";
            this.defaultValue = defaultValue;
        }

        public string ChannelId
        {
            get { return channelId; }
            set { channelId = value ?? ""; }
        }

        public double DefaultValue
        {
            get { return defaultValue; }
            set { defaultValue = value; }
        }

        public void SetStatic(double value)
        {
            channelId = "";
            defaultValue = value;
        }

        public bool IsStatic()
        {
            return string.IsNullOrEmpty(channelId);
        }

        public bool IsDisabled()
        {
            return IsStatic() && double.IsNaN(defaultValue);
        }

        public DynValueSettings Clone()
        {
            DynValueSettings s = new DynValueSettings(defaultValue);
            s.channelId = channelId;
            return s;
        }

        /// <summary>Reads the ChannelID and Default elements below the given node.</summary>
        public void LoadFromXml(XmlNode xmlIn)
        {
            ChannelId = XmlHelper.LoadElementString(xmlIn, "ChannelID", channelId);
            defaultValue = XmlHelper.LoadElementDouble(xmlIn, "Default", defaultValue);
        }

        /// <summary>Writes the ChannelID and Default elements into the current element.</summary>
        public void SaveToXml(XmlTextWriter xmlOut)
        {
            XmlHelper.AddElement(xmlOut, "ChannelID", channelId);
            XmlHelper.AddElement(xmlOut, "Default", defaultValue);
        }
    }
}
