/*
 * Models an I/O unit with one primary link of 512 digital sub-signals and no analog signals,
 * grouped behind 32 connectors. S7DigitalSubSignal maps sub-signal index i to signal i / 16 and
 * bit i % 16; for example, index 37 becomes signal 2, bit 5. The XML methods wrap the base save
 * and load, adding one name per connector before the comment data.
 */
using System;
using System.Xml;

using qualelia.IoConfiguration;
using qualelia.Utility;

/// <summary>
/// Class representing S7/DIG512 I/O unit.
/// </summary>
[Serializable]
public class S7Dig512Link : S7CpuModule, IDig512ConnectorProvider
{
    protected CS7Dig512Connector[] connectors;


    public S7Dig512Link(IoConfig parent)
        : base(parent, DeviceType.L2BS7ReqDig512)
    {
        // The connectors are built over links[0].Digital, so the links must already exist when the
        // base constructor returns.
        this.connectors = new CS7Dig512Connector[32];
        for (int i = 0; i < this.connectors.Length; i++)
        {
            this.connectors[i] = new CS7Dig512Connector(i, links[0].Digital);
        }
    }

    #region IDig512ConnectorProvider Members

    public virtual CDig512Connector[] GetConnectors()
    {
        return this.connectors;
    }

    #endregion

    #region S7CpuModule Members
    public override ColumnDescriptor[] GetAnalogColumns(LinkDirection direction)
    {
        ColumnDescriptor[] items = new ColumnDescriptor[0];

        return (items);
    }

    public override ColumnDescriptor[] GetDigitalColumns(LinkDirection direction)
    {
        ColumnDescriptor[] items = null;

        items = new ColumnDescriptor[2];
        // The two width values add up to 1.
        items[0] = new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.92f);
        items[1] = new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.08f);

        return (items);
    }
    #endregion

    protected override void CreateLinks()
    {
        this.links = new SignalLink[1];
        this.links[0] = new ModuleLink4(this, String.Empty, LinkDirection.Primary);

        this.links[0].Analog = new S7AnalogSignal[0];
        this.links[0].Digital = new S7DigitalSubSignal[512];
        for (int i = 0; i < 512; i++)
        {
            this.links[0].Digital[i] = new S7DigitalSubSignal(links[0], i);
        }
    }

    protected override XmlElement SaveToXml(XmlDocument xmlDoc, bool bStoreDefault, bool bStoreComments)
    {
        XmlElement xmlEle = null;
        // Comments are held back from the base call and appended after the connector names, so
        // that on load they are read in the same order.
        xmlEle = base.SaveToXml(xmlDoc, bStoreDefault, false);

        for (int i = 0; i < this.connectors.Length; i++)
        {
            XmlHelper.AddElement(xmlEle, "ConnectorName" + i, this.connectors[i].Name);
        }
        if (bStoreComments)
        {
            AppendSME(xmlDoc, bStoreDefault, xmlEle);
        }

        return xmlEle;
    }

    protected override void LoadFromXml(XmlNode nodeHW, int version, bool bLoadComments, bool bStoreComments)
    {
        base.LoadFromXml(nodeHW, version, false, bStoreComments);
        for (int i = 0; i < this.connectors.Length; i++)
        {
            // A missing ConnectorNameN element yields an empty name.
            this.connectors[i].Name = XmlHelper.LoadElementString(nodeHW, "ConnectorName" + i, String.Empty);
        }
        if (bLoadComments)
        {
            ReadSME(nodeHW, version, bStoreComments);
        }
    }
}
