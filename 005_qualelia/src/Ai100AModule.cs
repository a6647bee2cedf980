/*
 * Describes an analog input module whose single signal link carries three current channels, or
 * twelve when ShowExtraSignals is on. The setter rebuilds the link's channel array. It keeps the
 * first three channels and creates or drops the other nine. XML load and the settings exchange
 * both go through that setter. The flag is shown in the property grid with the module's lock state
 * and is saved to both XML and settings.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using qualelia.Utility;

[Serializable]
public class Ai100AModule : AnalogModuleBase
{
    protected bool bShowExtraSignals;

    public Ai100AModule(IoConfig info)
        : base(info, DeviceType.qualeliaMS_3_AI_100A)
    {
    }

    [ValueName("CPaduSit3AI100Module.ShowDebugSignals")]
    [DefaultValue(false)]
    public bool ShowExtraSignals
    {
        get { return this.bShowExtraSignals; }
        set
        {
            // Assigning the current value does nothing, so channels 3 to 11 are only rebuilt on a
            // real change. links[0] must hold at least three channels, or Array.Copy throws.
            if (this.bShowExtraSignals != value)
            {
                SignalLink modulelink = links[0];

                this.bShowExtraSignals = value;

                if (this.bShowExtraSignals)
                {
                    AnalogInputChannel[] analog = new AnalogInputChannel[12];
                    double[] values = new double[] { 6.25, 100, 100, 0, 6.25, 0, 1.56, 0 };

                    // create A2
                    Array.Copy(modulelink.Analog, analog, 3);
                    for (int i = 3; i < analog.Length; ++i)
                    {
                        var al = new AnalogInputChannel(modulelink, i);

                        al.Unit = "A";
                        al.PhysUnit = "A";
                        al.TerminalType = "qualeliaMS3xAI-1A-100A";
                        // Channels come in groups of three that share one pair from the table. For
                        // i 3–5 the index is 2, giving range 100 and second range 0. For i 6–8 it
                        // is 4, giving 6.25 and 0. For i 9–11 it is 6, giving 1.56 and 0.
                        int valuei = (i / 3) * 2;
                        al.PhysicalRange = values[valuei];
                        al.Max = values[valuei];
                        al.X1 = al.Max;
                        al.X2 = al.Min;
                        al.PhysicalRange2 = values[valuei + 1];

                        analog[i] = al;
                    }
                    modulelink.Analog = analog;
                }
                else
                {
                    // delete A2
                    AnalogInputChannel[] analog = new AnalogInputChannel[3];
                    Array.Copy(modulelink.Analog, analog, 3);
                    modulelink.Analog = analog;
                }
            }
        }
    }

    public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
    {
        PropertyDescriptorCollection pdc = null;
        PropertyDescriptor pd = null;

        // Reads this object's own properties with custom type description bypassed, only to pick
        // out the ShowExtraSignals descriptor.
        PropertyDescriptorCollection pdcFirst = TypeDescriptor.GetProperties(this, attributes, true);

        pdc = base.GetProperties(attributes);

        pd = pdcFirst["ShowExtraSignals"]; // fit in correct Property
        pdc.Add(new LockedPropertyDescriptor(pd, this.bLocked));

        return pdc;
    }

    public override void ConfigureModule(DeviceConfig writer)
    {
        this.ConfigureSignals(writer, true, false, true);
    }

    protected override XmlElement SaveToXml(XmlDocument doc, bool saveAll, bool attachOffsets)
    {
        XmlElement xmlModule = base.SaveToXml(doc, saveAll, attachOffsets);

        bool show = this.bShowExtraSignals;
        XmlHelper.AddElement(xmlModule, "ShowExtraSignals", show);

        return xmlModule;
    }

    protected override void LoadFromXml(XmlNode node, int version, bool isTemplate, bool loadDynamic)
    {
        // Applied before the base load so the channel array already has its final length of 3 or
        // 12. Setting it later would replace channels 3–11 with freshly built ones. When the
        // element is missing, the current value is kept.
        bool bDef = this.bShowExtraSignals;
        this.ShowExtraSignals = XmlHelper.LoadElementBool(node, "ShowExtraSignals", bDef);

        base.LoadFromXml(node, version, isTemplate, loadDynamic);
    }

    internal override void SerializeSettings(bool bWrite, SettingsSerializer info)
    {
        base.SerializeSettings(bWrite, info);

        bool m_bShowExtraSignals = this.bShowExtraSignals;
        info.Exchange(bWrite, InfoValueId.ScPadu3A1_00_ShowDebugSignals, ref m_bShowExtraSignals, m_bShowExtraSignals);

        // The exchanged value is applied back only when bWrite is true. It goes through the
        // property, so the channel set is rebuilt if it changed.
        if (bWrite)
            this.ShowExtraSignals = m_bShowExtraSignals;
    }
}
