/*
 * Declares zones and their settings objects. A zone is an ordered value range with a colour, a
 * channel id and a numeric id. It can update from a time reference, clone its settings under a new
 * id, and apply new settings. Settings can be loaded from and saved to XML.
 */
using System;
using System.Xml;
using System.Drawing;
using qualelia.View.Utility;

namespace qualelia.View.FFT
{
    interface IZone : IComparable<IZone>
    {
        int Id { get; }
        double Min { get; }
        double Max { get; }
        Color Color { get; }
        string ChannelId { get; }

        void Update(long timeRef);
        IZoneSettings SettingsClone(int id);
        void Dispose(DelayProvider provider);
        void ApplySettings(IZoneSettings newSettings, DelayProvider provider);
    }

    interface IZoneSettings
    {
        int Id { get; set; }
        Color Color { get; }
        qualelia.View.Utility.DynValueSettings DynSettings { get; set; }

        void LoadFromXml(XmlNode node);
        void SaveToXml(XmlTextWriter xmlOut);
        IZoneSettings Clone();
    }
}
