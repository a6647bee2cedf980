/*
 * Models an S7 module with no analog signals and 512 digital sub-signals, plus 32 connectors built
 * over that digital array. Only connectors with Active above zero take part: they get consecutive
 * PLC offsets when signals are registered, and each yields one S7AnalogSignal for
 * GetValidAnalogSignals. The connector names are saved to XML as ConnectorName0 to
 * ConnectorName31.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using qualelia;
using qualelia.Utility;
using qualelia.IoConfiguration;

[Serializable]
public class S7Dig512Module : S7Module, IDig512ConnectorProvider
{
    protected CS7Dig512Connector[] connectors;

    public S7Dig512Module(IoConfig parent)
        : base(parent, DeviceType.DpmsS7ReqDig512)
    {
        // Reads links[0].Digital, so the links must already exist when this runs.
        connectors = new CS7Dig512Connector[32];
        for (int i = 0; i < connectors.Length; ++i)
            connectors[i] = new CS7Dig512Connector(i, links[0].Digital);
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
        return new ColumnDescriptor[]{
               new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.92f),
               new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.08f)};
    }

    public override void RegisterSignals(ConfigWriter info)
    {
        // Without a device nothing is registered, and the link region keeps its old value.
        if (device == null)
            return;

        links[0].region = info.MobyList;
        string mod = "(" + moduleNr.ToString() + ") " + Name;
        // PLC offsets start at 8 and step by 2 for each active connector only; with connectors 0,
        // 3 and 4 active they get 8, 10 and 12.
        int plcOffset = 8;
        foreach (CS7Dig512Connector conn in connectors)
        {
            if (conn.Active > 0)
            {
                info.AddConnectorMapping(mod, conn, busNr, slaveNr, 1, plcOffset, true);
                plcOffset += 2;
            }
        }
    }

    public override S7AnalogSignal[] GetValidAnalogSignals()
    {
        CS7Dig512Connector s7conn;
        // The capacity is 512/16 = 32, one slot per connector. Each active connector becomes a
        // signal indexed by its ConnectorIndex, and the symbol is copied only when it is
        // non-empty.
        List<S7AnalogSignal> onClient = new List<S7AnalogSignal>(links[0].Digital.Length / 16);
        for (int i = 0; i < connectors.Length; ++i)
        {
            s7conn = connectors[i];
            if (s7conn.Active > 0)
            {
                S7AnalogSignal s = new S7AnalogSignal(links[0], s7conn.ConnectorIndex);
                s.S7OperandName = s7conn.S7OperandName;
                if (!String.IsNullOrEmpty(s7conn.S7Symbol))
                    s.S7Symbol = s7conn.S7Symbol;
                onClient.Add(s);
            }
        }
        return onClient.ToArray();
    }

    protected override void CreateLinks()
    {
        // Fixes the layout at zero analog signals and 512 digital sub-signals, indexed 0..511.
        links = new CpuLink[1];
        links[0] = new CpuLink(this, "", LinkDirection.Primary);
        links[0].Analog = new S7AnalogSignal[0];
        links[0].Digital = new S7DigitalSubSignal[512];
        for (int i = 0; i < 512; ++i)
            links[0].Digital[i] = new S7DigitalSubSignal(links[0], i);
    }

    protected override XmlElement SaveToXml(XmlDocument xmldoc,
          bool full, bool extraData)
    {
        XmlElement xmlMod = base.SaveToXml(xmldoc, full, false);
        for (int i = 0; i < connectors.Length; i++)
            XmlHelper.AddElement(xmlMod, "ConnectorName" + i.ToString(), connectors[i].Name);
        if (extraData)
            AppendSME(xmldoc, full, xmlMod);
        return xmlMod;
    }

    protected override void LoadFromXml(XmlNode xmlMod, int bufVersion,
         bool extraData, bool lazy)
    {
        // The base load runs without extra data so the SME is read after the connector names,
        // matching the save order. A missing name element loads as an empty string.
        base.LoadFromXml(xmlMod, bufVersion, false, lazy);
        for (int i = 0; i < connectors.Length; i++)
            connectors[i].Name = XmlHelper.LoadElementString(xmlMod, "ConnectorName" + i.ToString(), String.Empty);
        if (extraData)
            ReadSME(xmlMod, bufVersion, lazy);
    }
}
