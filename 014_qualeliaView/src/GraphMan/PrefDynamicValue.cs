/*
 * A value that is either a static number (DefaultValue) or read from a channel (ChannelId). A
 * channel id of Util.InvalidId marks the static case. Stored in the registry and in layout XML;
 * in XML the channel is written with Util.SaveChannel, so the plug-in's GetChannels finds it.
 */
using System;
using System.Xml;
using qualelia.Utility;
using qualelia.View.Utility;

namespace qualelia.View.GraphMan
{
    [Serializable]
    public class PrefDynamicValue
    {
        public double DefaultValue;
        public string ChannelId;

        public PrefDynamicValue(double defaultValue)
        {
            DefaultValue = defaultValue;
            ChannelId = Util.InvalidId;
        }

        public bool IsStatic
        {
            get { return string.IsNullOrEmpty(ChannelId) || ChannelId == Util.InvalidId; }
        }

        public PrefDynamicValue Clone()
        {
            return (PrefDynamicValue)MemberwiseClone();
        }

        public void LoadFromRegistry(string section)
        {
            Profiler prof = Util.Profiler;
            DefaultValue = prof.ReadProfileDouble(section, "DefaultValue", DefaultValue);
            ChannelId = prof.ReadProfileString(section, "ChannelId", ChannelId);
        }

        public void SaveToRegistry(string section)
        {
            Profiler prof = Util.Profiler;
            prof.WriteProfileDouble(section, "DefaultValue", DefaultValue);
            prof.WriteProfileString(section, "ChannelId", ChannelId);
        }

        public void SaveToXml(XmlTextWriter xmlOut, string name, bool bInUse)
        {
            xmlOut.WriteStartElement(name);
            XmlHelper.AddElement(xmlOut, "DefaultValue", DefaultValue);
            Util.SaveChannel(xmlOut, "Source", ChannelId, bInUse && !IsStatic);
            xmlOut.WriteEndElement();
        }

        public void LoadFromXml(XmlNode node, string name)
        {
            XmlNode valueNode = node[name];
            if (valueNode == null) return;
            DefaultValue = XmlHelper.LoadElementDouble(valueNode, "DefaultValue", DefaultValue);
            string id = Util.InvalidId;
            bool bInUse = false;
            Util.LoadChannel(valueNode, "Source", ref id, ref bInUse);
            ChannelId = id;
        }
    }
}
