/*
 * A module with an optional data link, a 64 + 64 set of Pact variables, and grid columns for
 * symbol, resource and update time. It adds a DataLink entry to the property grid and picks its
 * image by whether a link is set. Reservation flags come from getProd's ReservedChannels list.
 * Loading resolves the stored link number through the configuration before the base loads its
 * links.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using qualelia.Utility;

[Serializable]
public partial class SignalModule : ModuleBase
{
    protected LinkBase dataLink;

    public SignalModule(IoConfig config, DeviceType type) : base(config, type)
    {
        dataLink = null;
        showGainOffset = false;
    }

    [RefreshProperties(RefreshProperties.All)]
    public LinkBase DataLink
    {
        get { return dataLink; }
        set { dataLink = value; }
    }

    public override int ImageIndex
    {
        get
        {
            // The image depends only on whether a data link is set.
            return dataLink != null ? 96 : 99;
        }
    }

    public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
    {
        PropertyDescriptorCollection pdc = null;
        pdc = TypeDescriptor.GetProperties(this, attributes, true);
        
        pdc = base.GetProperties(attributes);
        // The DataLink descriptor is added to the collection that the base returns.
        pdc.Add(new DataLinkDescriptor(this));


        return pdc;
    }

    //module columns
    public override ColumnDescriptor[] GetAnalogColumns(LinkDirection deviceType)
    {
        ColumnDescriptor[] columns = null;
        columns = new ColumnDescriptor[8];
        // The width fractions of these eight columns add up to 1.0.
        columns[0] = new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.28f);
        columns[1] = new ColumnDescriptor("Unit", "Unit", EditorKind.TextEdit, 0.05f);
        columns[2] = new ColumnDescriptor("ScaleGain", "Gain", EditorKind.GainOffsetEdit, 0.06f);
        columns[3] = new ColumnDescriptor("ScaleOffset", "Offset", EditorKind.GainOffsetEdit, 0.06f);
        columns[4] = new ColumnDescriptor("Symbol", "Symbol", EditorKind.XPactSymbolEdit, 0.33f);
        columns[5] = new ColumnDescriptor("Resource", "Resource", EditorKind.XPactResourceEdit, 0.08f);
        columns[6] = new ColumnDescriptor("UpdateTime", "UpdateTime", EditorKind.SpinEdit_1_10000_1, 0.08f);
        columns[7] = new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f);
        return columns;
    }

    public override ColumnDescriptor[] GetDigitalColumns(LinkDirection deviceType)
    {
        ColumnDescriptor[] columns = null;
        columns = new ColumnDescriptor[5];
        columns[0] = new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.37f);
        columns[1] = new ColumnDescriptor("Symbol", "Symbol", EditorKind.XPactSymbolEdit, 0.37f);
        columns[2] = new ColumnDescriptor("Resource", "Resource", EditorKind.XPactResourceEdit, 0.08f);
        columns[3] = new ColumnDescriptor("UpdateTime", "UpdateTime", EditorKind.SpinEdit_1_10000_1, 0.08f);
        columns[4] = new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f);
        return columns;
    }

    public List<string> GetResources()
    {
        ModuleLink5 prod = getProd();
        // When getProd finds nothing, this returns null rather than an empty list.
        if(prod != null)
            return prod.Board.Configuration.Resources;
        return null;
    }

    public void ReserveChannels()
    {
        int index;
        ModuleLink5 prod = null;
        // Only XPact modules reserve channels. Every other type returns without changing any flag.
        switch (modType)
        {
            case DeviceType.XPact:
                break;
            default:
                return;
        }


        // All flags are cleared first, so channels that are no longer listed stop being reserved.
        for (int i = 0; i < 64; i++)
        {
            (links[0].Analog[i] as PactIoVariable).Reserved = false;
            (links[0].Digital[i] as PactSymbolVariable).Reserved = false;
        }

        prod = getProd();
        if (prod == null)
            return;
        for (int i = 0; i < prod.ReservedChannels.Count; i++)
        {
            index = prod.ReservedChannels[i];

            // Reserved indices 0..63 are analog and 64..127 are digital. For example, 70 marks
            // digital 6.
            if (index >= 64)
            {
                index -= 64;
                (links[0].Digital[index] as PactSymbolVariable).Reserved = true;                    
            }
            else
            {
                (links[0].Analog[index] as PactIoVariable).Reserved = true;
            }                     
        }
    }

    protected override void CreateLinks()
    {
        SignalLink item = null;
        item = new SignalLink(this, String.Empty, LinkDirection.Primary);
        ScaledSignal[] analogs = null;
        SignalBase[] digitals = null;

        // The arrays are created with the derived element types, so storing any other signal type
        // in them later throws ArrayTypeMismatchException.
        analogs = new PactIoVariable[64];
        for (int i = 0; i < analogs.Length; i++)
        {
            analogs[i] = new PactIoVariable(item, i);
        }
        item.Analog = analogs;

        digitals = new PactSymbolVariable[64];
        for (int i = 0; i < digitals.Length; i++)
        {
            digitals[i] = new PactSymbolVariable(item, i);
        }
        item.Digital = digitals;

        links = new SignalLink[1];
        links[0] = item;
    }

    protected override void LoadFromXml(XmlNode node, int level, bool import, bool option)
    {
        // A value of 0 means no link. In that case dataLink keeps whatever it held before.
        int linkId = XmlHelper.LoadElementInt(node, "DataLink", 0);
        if (linkId != 0)
        {
            ModuleHost host = new ModuleHost((uint)linkId);
            dataLink = config.FindLink(host);
        }
        base.LoadFromXml(node, level, import, option);
    }
}
