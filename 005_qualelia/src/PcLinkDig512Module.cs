/*
 * Provides a module with no analog signals and 512 digital signals, built in runs of 16, plus 32
 * connector objects that share that same digital array. Connector names round-trip through XML as
 * ConnectorName0 to ConnectorName31. The SME part is handled after the base and the names.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using qualelia;
using qualelia.Utility;
using qualelia.IoConfiguration;

[Serializable]
public class PcLinkDig512Module : PcLinkModuleBase, IDig512ConnectorProvider
{
    protected CPcLinkDig512Connector[] connectors;

    public PcLinkDig512Module(IoConfig ct, DeviceType t)
        : base(ct, t)
    {
        // links[0].Digital must already be filled when this body runs, because every connector
        // receives that array.
        connectors = new CPcLinkDig512Connector[32];

        for (int i = 0; i < connectors.Length; i++)
            connectors[i] = new CPcLinkDig512Connector(i, links[0].Digital);
    }

    public virtual CDig512Connector[] GetConnectors()
    {
        return connectors;
    }

    public override ColumnDescriptor[] GetAnalogColumns(LinkDirection ct)
    {
        // An empty column set, matching the empty analog array.
        return new ColumnDescriptor[0];
    }

    public override ColumnDescriptor[] GetDigitalColumns(LinkDirection ct)
    {
        ColumnDescriptor[] arr = null;
        arr = new ColumnDescriptor[3];
        arr[0] = new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.84f);
        arr[1] = new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.08f);
        arr[2] = new ColumnDescriptor("CurrentValue", "CurrentValue", EditorKind.ReadOnlyTextEdit, 0.08f);
        return arr;
    }

    public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
    {
        return base.GetProperties(attributes);
    }

    protected override void CreateLinks()
    {
        links = new SignalLink[1];
        links[0] = new SignalLink(this, string.Empty, LinkDirection.Primary);
        links[0].Analog = new DropRegisterSignal[0];
        links[0].Digital = new ConnectorSubSignal[512];
        for (int i = 0; i < 512; ++i)
            links[0].Digital[i] = new ConnectorSubSignal(links[0], i, 1, i / 16, i % 16);
    }

    protected override XmlElement SaveToXml(XmlDocument doc, bool export, bool grouping)
    {
        XmlElement n = null;
        // The base writes without grouping, so the SME part follows the connector names.
        n = base.SaveToXml(doc, export, false);
        for (int i = 0; i < connectors.Length; ++i)
        {
            int x = i;
            XmlHelper.AddElement(n, string.Concat("ConnectorName", x.ToString()), connectors[i].Name);
        }
        if (grouping)
            AppendSME(doc, export, n);
        return n;
    }

    protected override void LoadFromXml(XmlNode node, int dataversion, bool import, bool grouping)
    {
        // The base always loads with import false. ReadSME runs afterwards, and only when
        // importing.
        base.LoadFromXml(node, dataversion, false, grouping);
        
        for (int i = 0; i < connectors.Length; ++i)
        {
            int x = i;
            // A missing name element loads as an empty string.
            connectors[i].Name = XmlHelper.LoadElementString(node, string.Concat("ConnectorName", x.ToString()), String.Empty);				
        }
        if (import)
            ReadSME(node, dataversion, grouping);
    }

}
