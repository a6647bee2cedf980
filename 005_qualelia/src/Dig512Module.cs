/*
 * Models a module with one primary link that carries 512 digital sub-signals and no analog
 * signals. Over that link it keeps 32 named connectors, and each connector is handed the link's
 * shared digital array. The constructor body reads links[0], so the base constructor must already
 * have run CreateLinks. XML save and load add one name element per connector to the base module's
 * content.
 */
using System;
using qualelia.Utility;
using System.Xml;
using qualelia.IoConfiguration;
using System.Drawing.Design;

[Serializable]
public class Dig512Module : IoModule, IDig512ConnectorProvider
{
	public Dig512Module(IoConfig id) : base(id, DeviceType.L2BDig512)
	{
		// Each connector gets its array index and the same 512-entry digital array, so the
		// connectors are views over links[0] and hold no signals of their own.
		connectors = new CDig512Connector[32];
		for (int i = 0; i < connectors.Length; i++)
		{
			connectors[i] = new CDig512Connector(i, links[0].Digital);
		}
	}

	#region IDig512ConnectorProvider Members

	public virtual CDig512Connector[] GetConnectors()
	{
		return connectors;
	}

    #endregion
	
	#region implementing abstract methods

	public override ColumnDescriptor[] GetAnalogColumns(LinkDirection d)
	{
		return new ColumnDescriptor[0];
	}
	
	public override ColumnDescriptor[] GetDigitalColumns(LinkDirection d)
	{
		ColumnDescriptor[] headersSummary = null;
		headersSummary = new ColumnDescriptor[3];
		// The three column widths add up to 1 (0.84 + 0.08 + 0.08).
		headersSummary[0] = new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.84f);
		headersSummary[1] = new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.08f);
        headersSummary[2] = new ColumnDescriptor("CurrentValue", "CurrentValue", EditorKind.ReadOnlyTextEdit, 0.08f);
		return headersSummary;
	}
	
    protected override void CreateLinks()
    {
        links = new SignalLink[1];
        links[0] = new ModuleLink4(this, string.Empty, LinkDirection.Primary);

        // The analog array is empty, which matches GetAnalogColumns returning no columns.
        links[0].Analog = new ScaledSignal[0];
        
        // The channel index of each SubSignal equals its position, 0 to 511, in the digital array.
        links[0].Digital = new SubSignal[512];
        for (int channelIndex = 0; channelIndex < 512; channelIndex++)
            links[0].Digital[channelIndex] = new SubSignal(links[0], channelIndex);
    } 
	
	protected override XmlElement SaveToXml(XmlDocument doc, bool bHeaderOnly, bool bWDsOnly)
	{
		XmlElement outer = null;
		outer = base.SaveToXml(doc, bHeaderOnly, false);			
        // The names are stored as ConnectorName0 through ConnectorName31, keyed by array index,
        // and LoadFromXml reads back the same keys.
        for (int i = 0; i < connectors.Length; i++)
        {
            int connectorNumber = i;
            XmlHelper.AddElement(outer, "ConnectorName" + connectorNumber.ToString(), connectors[i].Name);
        }
		if(bWDsOnly)
			AppendSME(doc, bHeaderOnly, outer);
		return outer;
	}
	
	protected override void LoadFromXml(XmlNode node, int iUseChannelNumbers, bool bNoWatchDefinitions, bool bNoName)
	{			
		base.LoadFromXml(node, iUseChannelNumbers, false, bNoName);
        for (int i = 0; i < connectors.Length; i++)
		{
			int connectorNumber = i;
            // If an element is missing the name loads as an empty string, so a file without
            // connector names still loads.
            connectors[i].Name = XmlHelper.LoadElementString(node, "ConnectorName" + connectorNumber.ToString(), string.Empty);
		}
		if(bNoWatchDefinitions)
			ReadSME(node, iUseChannelNumbers, bNoName);
	}
	#endregion
	
	#region private data
    /// <summary>
    /// Holds 32 entries, filled in the constructor after the links exist.
    /// </summary>
    protected CDig512Connector[] connectors;
	#endregion
}
