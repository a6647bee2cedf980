/*
 * Models a digital module whose 32 connectors are all built over the first link's digital signals.
 * It stores each connector's name in XML alongside the base module settings and shows only digital
 * grid columns. Save and load call the base with false for all, and handle the SME section
 * themselves only when all is set.
 */
using System;
using System.Xml;

using qualelia.IoConfiguration;
using qualelia.Utility;

[Serializable()]
public class Dig512ConnectorModule : DigitalModuleBase, IDig512ConnectorProvider
{
	#region global variables
	protected CDig512Connector[] connectors;
	#endregion

    public Dig512ConnectorModule(IoConfig ioConfig) : base(ioConfig, DeviceType.Modbus_Dig512)
	{
		// Runs after the base constructor, so links[0] already exists; every connector gets its
		// index and links[0].Digital.
		connectors = new CDig512Connector[32];
		for (int i = 0; i < connectors.Length; ++i)
			connectors[i] = new CDig512Connector(i, links[0].Digital);
	}

	public virtual CDig512Connector[] GetConnectors()
	{
		return connectors;
	}

    public override ColumnDescriptor[] GetAnalogColumns(LinkDirection direction)
	{
		return new ColumnDescriptor[0];
	}

	public override ColumnDescriptor[] GetDigitalColumns(LinkDirection direction)
	{
        ColumnDescriptor[] res = null;

		res = new ColumnDescriptor[3];
		// The three column widths add up to 1.
		res[0] = new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.84f);
		res[1] = new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.08f);
		res[2] = new ColumnDescriptor("CurrentValue", "CurrentValue", EditorKind.ReadOnlyTextEdit, 0.08f);

		return res;
	}

	protected override XmlElement SaveToXml(XmlDocument doc, bool complete, bool all)
	{
		XmlElement node = base.SaveToXml(doc, complete, false);
		// Names are written as ConnectorName0 to ConnectorName31; LoadFromXml reads the same keys
		// with String.Empty as the default.
		for (int i = 0; i < connectors.Length; ++i)
			XmlHelper.AddElement(node, "ConnectorName" + i.ToString(), connectors[i].Name);

        if (all)
            AppendSME(doc, complete, node);

		return node;
	}

	protected override void LoadFromXml(XmlNode node, int indent, bool all, bool complete)
	{
		base.LoadFromXml(node, indent, false, complete);
		for (int i = 0; i < connectors.Length; ++i)
			connectors[i].Name = XmlHelper.LoadElementString(node, "ConnectorName" + i.ToString(), String.Empty);

        if (all)
            ReadSME(node, indent, complete); 
	}
}
