/*
 * Configures a PLC module reached at an IP address, with one primary link of Plc5Tag analog and
 * Plc5DataTag digital signals. Both are edited through an Address column using an operand editor.
 * Signal counts are resized through ResizeAnalogSignals and ResizeDigitalSignals. The address is
 * kept non-empty, exposed as a lockable property, and persisted both in XML and through the
 * settings serializer. Byte swapping is set to 16-bit swap at construction and again after each
 * XML load.
 */
using System;

[Serializable]
public partial class Plc5Module : ModuleBase, ISignalModule, IConfigurable
{
    protected string ipAddress;

    /// <summary>
    /// Starts with a fixed default address and 16-bit byte swapping.
    /// </summary>
    public Plc5Module(IoConfig ioConfig) : base(ioConfig, DeviceType.Plc5)
    {
        ipAddress = "192.168.123.5";
        swapMode = ByteSwapMode.Swap16Bit;
    }



    [ValueName("Plc5Module.IpAddress")]
    public string IpAddress
    {
        get
        {
            return ipAddress;
        }
        set
        {
            // Null or empty values are ignored and the previous address is kept; XML loading goes
            // through this setter too, so a missing or empty stored address leaves the current
            // one.
            if (string.IsNullOrEmpty(value)) return;
            ipAddress = value;
        }
    }


    [ValueName("ReflMemModule.NrAnalogSignals")]
    public virtual int NrAnalogSignals
    {
        get
        {
            return links[0].Analog.Length;
        }
        set
        {
            ResizeAnalogSignals(0, value);
        }
    }


    [ValueName("ReflMemModule.NrDigitalSignals")]
    public virtual int NrDigitalSignals
    {
        get
        {
            return links[0].Digital.Length;
        }
        set
        {
            ResizeDigitalSignals(0, value);
        }
    }




    /// <summary>
    /// Case-insensitive, so "address" and "ADDRESS" match; any other name, including null, gives
    /// false.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public virtual bool IsAddressField(string field)
    {
        int isAddress;
        if (string.Compare(field, "Address", true) != 0)
        {
            isAddress = 0;
        }
        else
        {
            isAddress = 1;
        }
        bool val = isAddress != 0;
        return val;
    }




    /// <summary>
    /// Appends IpAddress to the base properties through a LockedPropertyDescriptor carrying the
    /// lock flag; passing true to TypeDescriptor.GetProperties keeps the lookup from calling back
    /// into this override.
    /// </summary>
    public override System.ComponentModel.PropertyDescriptorCollection GetProperties(System.Attribute[] attributes)
    {
        System.ComponentModel.PropertyDescriptorCollection properties;
        System.ComponentModel.PropertyDescriptor descriptor;
        System.ComponentModel.PropertyDescriptorCollection own = null;
        properties = null;
        descriptor = null;
        own = System.ComponentModel.TypeDescriptor.GetProperties(this, attributes, true);
        properties = base.GetProperties(attributes);
        descriptor = own["IpAddress"];
        properties.Add(new LockedPropertyDescriptor(descriptor, bLocked));
        return properties;
    }




    /// <summary>
    /// Columns in index order are Name, Unit, Gain, Offset, Address, Active; the float arguments
    /// sum to 1.0 (0.42 + 0.06 + 2 × 0.08 + 0.3 + 0.06).
    /// </summary>
    public override ColumnDescriptor[] GetAnalogColumns(LinkDirection direction)
    {
        ColumnDescriptor[] columns = null; 
            columns = new ColumnDescriptor[6];
            columns[0] = new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.42f);
            columns[1] = new ColumnDescriptor("Unit", "Unit", EditorKind.TextEdit, 0.06f);
            columns[2] = new ColumnDescriptor("ScaleGain", "Gain", EditorKind.GainOffsetEdit, 0.08f);
            columns[3] = new ColumnDescriptor("ScaleOffset", "Offset", EditorKind.GainOffsetEdit, 0.08f);
            columns[4] = new ColumnDescriptor("Address", "Address", EditorKind.Plc5OperandEdit, 0.3f);
            columns[5] = new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f);
        return columns;

    }

    public override ColumnDescriptor[] GetDigitalColumns(LinkDirection direction)
    {
        ColumnDescriptor[] columns = null;
            columns = new ColumnDescriptor[3];
            columns[0] = new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.64f);
            columns[1] = new ColumnDescriptor("Address", "Address", EditorKind.Plc5OperandEdit, 0.3f);
            columns[2] = new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f);
        return columns;

    }




    /// <summary>
    /// Fills the link's 32 analog and 32 digital tags first and only then stores it in links, so
    /// links is replaced once the link is complete.
    /// </summary>
    protected override void CreateLinks()
    {
        SignalLink link = null;
        int j;
        ScaledSignal[] analog = null;
        SignalBase[] digital;
        digital = null;
        link = new SignalLink(this, string.Empty, LinkDirection.Primary);
        analog = new Plc5Tag[32];
        for (j = 0; j < analog.Length; j++)
        {
            analog[j] = new Plc5Tag(link, j);
        }
        link.Analog = analog;
        digital = new Plc5DataTag[32];
        for (j = 0; j < digital.Length; j++)
        {
            digital[j] = new Plc5DataTag(link, j);
        }
        link.Digital = digital;
        links = new SignalLink[1];
        links[0] = link;
    }







    protected override System.Xml.XmlElement SaveToXml(System.Xml.XmlDocument doc, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool full, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool includeSignals)
    {
        System.Xml.XmlElement val = null;
        // The base is asked for no signals so that the IpAddress element is added before any
        // signal content; AppendSME is then called only when includeSignals is set.
        val = base.SaveToXml(doc, full, false);
        qualelia.Utility.XmlHelper.AddElement(val, "IpAddress", ipAddress);
        if (includeSignals)
        {
            AppendSME(doc, full, val);
        }
        return val;
    }



    protected override void LoadFromXml(System.Xml.XmlNode node, int version, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool importing, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool includeSignals)
    {
        // The address is read before the base content. swapMode is set again afterwards, so 16-bit
        // swapping replaces whatever the base load assigned.
        IpAddress = qualelia.Utility.XmlHelper.LoadElementString(node, "IpAddress", ipAddress);
        base.LoadFromXml(node, version, importing, includeSignals);
        swapMode = ByteSwapMode.Swap16Bit;
    }



    internal override void SerializeSettings([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool load, SettingsSerializer serializer)
    {
        // Unlike AnxModule, this class exchanges its own value before the base settings.
        serializer.Exchange(load, 56, ref ipAddress, ipAddress, 1000);
        base.SerializeSettings(load, serializer);
    }
}
