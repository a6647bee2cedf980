/*
 * Defines a module with one primary link whose analog and digital signal arrays start at fixed
 * addresses, can be resized through the signal-count properties, and are re-addressed after an
 * edit. Resizing keeps the existing signals and removes dropped ones from every signal group. New
 * signals get addresses that continue after the last existing one. The assembly instance and the
 * header flag raise OnChannelsChanged when they change, are shown in the property grid with the
 * lock state, and are carried through XML and the settings serializer.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.ComponentModel;

using qualelia.Utility;
using qualelia;

[Serializable]
public class EthernetIpModule : ModuleBase, IConfigurable, ISignalModule
{
    public EthernetIpModule(IoConfig cfg)
        : base(cfg, DeviceType.Eip)
    {
        // The defaults are set on the fields directly, so constructing the module raises no
        // OnChannelsChanged.
        assemblyInstance = 1;
        bIncludeHeaders = false;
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
            // Counts outside 0 to 1000 are ignored without error and leave the array unchanged.
            if (value < 0 || value > 1000)
                return; //invalid input, block it and return

            if (value == links[0].Analog.Length)
                return;

            //copy old array to new one
            AnalogSignal4[] tmps = new AnalogSignal4[value];
            // Copies the first min(old, new) signals, so shrinking from 32 to 20 keeps indices 0
            // to 19, and growing leaves the new tail null until the loop below fills it.
            Array.Copy(links[0].Analog, tmps, Math.Min(value, links[0].Analog.Length));

            int address, difference;
            // A positive difference means shrinking. Going from 32 to 20 gives 12, so every group
            // drops the 12 signals that start at index 20 of the old array before it is replaced.
            difference = links[0].Analog.Length - value;
            if (difference > 0)
            {
                for (int i = 0; i < config.Groups.Count; ++i)
                    ((SignalGroup)config.Groups[i]).RemoveSignalRange(links[0].Analog, value, difference);
            }
            else
            {
                address = 0;
                // With an empty array the first new signal starts at address 0. Otherwise it
                // starts at the last signal's address plus the width SignalBase.Incr gives for
                // that signal's type.
                if (links[0].Analog.Length > 0)
                {
                    AnalogSignal4 current = (AnalogSignal4)links[0].Analog[links[0].Analog.Length - 1];
                    address = current.Address + SignalBase.Incr[(int)current.Type];
                }

                // New signals are RmDouble and spaced 4 apart from that start. For example, with
                // the last old signal at 124 and an Incr of 4 for its type, three new signals land
                // at 128, 132 and 136.
                for (int i = links[0].Analog.Length; i < tmps.Length; ++i)
                {
                    tmps[i] = new AnalogSignal4(links[0], i, address + (i - links[0].Analog.Length) * 4, IoDataType.RmDouble);
                }
            }

            // The array is swapped only after the groups are updated and the new signals are
            // built, so the link never holds a partly filled array.
            links[0].Analog = tmps;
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
            if (value < 0 || value > 1000)
                return;	//wrong input -> return

            if (value == links[0].Digital.Length)
                return;

            //copy old array to new one
            DigitalSignal2[] tmps = new DigitalSignal2[value];
            Array.Copy(links[0].Digital, tmps, Math.Min(value, links[0].Digital.Length));

            int difference = links[0].Digital.Length - value;
            int address = 0;
            int bitnr = 0;
            DigitalSignal2 d;

            // As with analog signals, shrinking first removes the trailing signals from every
            // group.
            if (difference > 0)
            {
                for (int i = 0; i < config.Groups.Count; ++i)
                    ((SignalGroup)config.Groups[i]).RemoveSignalRange(links[0].Digital, value, difference);
            }
            else
            {
                address = 0;
                bitnr = 0;

                // The first new bit follows the last existing one and wraps from bit 31 to bit 0
                // of the next 4-byte word. An empty array starts at address 0, bit 0.
                if (links[0].Digital.Length > 0)
                {
                    d = (DigitalSignal2)links[0].Digital[links[0].Digital.Length - 1];
                    address = d.Address;
                    bitnr = d.BitNr;

                    if (bitnr == 31)
                    {
                        address += 4;
                        bitnr = 0;
                    }
                    else
                        ++bitnr;
                }

                for (int i = links[0].Digital.Length; i < tmps.Length; ++i)
                {
                    // j counts the new signals from 0. With a start of 0x80 bit 30, j = 0 gives
                    // 0x80 bit 30, and j = 2 gives (30 + 2) / 32 = 1 word later, which is 0x84 bit
                    // 0.
                    int j = i - links[0].Digital.Length;
                    tmps[i] = new DigitalSignal2(links[0], i, address + ((bitnr + j) / 32) * 4, (bitnr + j) % 32);
                }
            }
            links[0].Digital = tmps;
        }
    }

    [ValueName("EthernetIp.AssemblyInstance")]
    public int AssemblyInstance
    {
        get { return assemblyInstance; }
        set
        {
            // Clamped to 1..64, so 0 becomes 1 and 100 becomes 64. OnChannelsChanged fires only
            // when the clamped value differs from the stored one.
            int val = Math.Max(1, Math.Min(64, value));
            if (val == assemblyInstance)
                return;
            assemblyInstance = val;
            OnChannelsChanged();
        }
    }

    [ValueName("EthernetIp.IncludeHeaders")]
    public bool IncludeHeaders
    {
        get { return bIncludeHeaders; }
        set 
        {
            // Only a real change raises OnChannelsChanged.
            if (bIncludeHeaders == value)
                return;
            bIncludeHeaders = value;
            OnChannelsChanged();
        }
    }

    /// <summary>
    /// Static and public, so one value is shared by all instances.
    /// </summary>
    static public bool ShowIncludeHeadersOption = true;

    /// <summary>
    /// Builds a new array of eight analog columns on each call and ignores the direction argument.
    /// The trailing numbers sum to 1.0: 0.38 + 3 × 0.08 + 0.12 + 0.1 + 0.06 + 0.1.
    /// </summary>
    public override ColumnDescriptor[] GetAnalogColumns(LinkDirection ct)
    {
        ColumnDescriptor[] arr = null;

        arr = new ColumnDescriptor[8];
        arr[0] = new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.38f);
        arr[1] = new ColumnDescriptor("Unit", "Unit", EditorKind.TextEdit, 0.08f);
        arr[2] = new ColumnDescriptor("ScaleGain", "Gain", EditorKind.GainOffsetEdit, 0.08f);
        arr[3] = new ColumnDescriptor("ScaleOffset", "Offset", EditorKind.GainOffsetEdit, 0.08f);
        arr[4] = new ColumnDescriptor("Address", "Address", EditorKind.HexEdit, 0.12f);
        arr[5] = new ColumnDescriptor("RawDataTypeString", "DataType", EditorKind.ComboRawDataTypeEdit, 0.1f);
        arr[6] = new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f);
        arr[7] = new ColumnDescriptor("CurrentValue", "CurrentValue", EditorKind.ReadOnlyTextEdit, 0.1f);
        return arr;
    }

    /// <summary>
    /// Five digital columns, whose trailing numbers also sum to 1.0. BitNr is edited with a spin
    /// editor.
    /// </summary>
    public override ColumnDescriptor[] GetDigitalColumns(LinkDirection ct)
    {
        ColumnDescriptor[] arr = null;

        arr = new ColumnDescriptor[5];
        arr[0] = new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.66f);
        arr[1] = new ColumnDescriptor("Address", "Address", EditorKind.HexEdit, 0.12f);
        arr[2] = new ColumnDescriptor("BitNr", "BitNr", EditorKind.SpinEdit_0_31_1, 0.08f);
        arr[3] = new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f);
        arr[4] = new ColumnDescriptor("CurrentValue", "CurrentValue", EditorKind.ReadOnlyTextEdit, 0.08f);
        return arr;
    }

    public virtual bool IsAddressOrBitNr(string property)
    {
        // The comparison ignores case, so "address" and "BITNR" both match.
        return ( (string.Compare(property, "Address", true) == 0) || 
                (String.Compare(property, "BitNr", true) == 0) );
    }

    /// <summary>
    /// After one signal's address or bit changes, renumbers every later signal in the same array so
    /// they stay packed behind it. Earlier signals are left as they are, and a null signal or one
    /// not found in this link's arrays is ignored.
    /// </summary>
    public virtual void RecalculateAddresses(string property, SignalBase sig)
    {
        if (sig == null)
            return;								//no signal

        if (sig.Digital)
        {
            DigitalSignal2[] digs;
            DigitalSignal2 digital = null;
            digs = (DigitalSignal2[])links[0].Digital;
            int index = Array.IndexOf(digs, sig);
            if (index < 0)
                return;

            digital = digs[index];
            int bitnr = digital.BitNr;
            int address = digital.Address;

            // Each later bit is one past the previous and wraps at 32. Editing a signal to 0x80
            // bit 30 moves the next two signals to 0x80 bit 31 and then 0x84 bit 0.
            for (int i = index + 1; i < digs.Length; ++i)
            {
                ++bitnr;
                if (bitnr >= 32)
                {
                    bitnr = 0;
                    address += 4;
                }
                digs[i].BitNr = bitnr;
                digs[i].Address = address;
            }
        }
        else
        {
            AnalogSignal4[] sigs;
            AnalogSignal4 s = null;

            sigs = (AnalogSignal4[])links[0].Analog;
            int index = Array.IndexOf(sigs, sig);
            if (index < 0)
                return;
            s = sigs[index];
            int address = s.Address;

            for (int i = index + 1; i < sigs.Length; ++i)
            {
                // The step uses the type of the preceding signal, so each address is the previous
                // address plus that signal's width from SignalBase.Incr.
                address += SignalBase.Incr[(int)s.Type];
                sigs[i].Address = address;
                s = sigs[i];
            }
        }
    }

    public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
    {
        PropertyDescriptorCollection col = null;
        PropertyDescriptorCollection extraCol = null;
        PropertyDescriptor prop = null;

        // The true flag skips this class's custom type descriptor, so this lookup does not call
        // back into GetProperties. It is used only to find the two descriptors by name.
        col = TypeDescriptor.GetProperties(this, attributes, true);
        extraCol = base.GetProperties(attributes);

        prop = col["AssemblyInstance"];
        // Both extra properties are wrapped with the current bLocked state and appended to the
        // base collection.
        extraCol.Add(new LockedPropertyDescriptor(prop, bLocked));

        prop = col["IncludeHeaders"];
        extraCol.Add(new LockedPropertyDescriptor(prop, bLocked));            

        return extraCol;
    }

    internal override void SerializeSettings(bool import, SettingsSerializer inputIEHeader)
    {
        base.SerializeSettings(import, inputIEHeader);
        // Ids 41 and 42 tag the two settings. The fields are exchanged by ref, so an import
        // bypasses the property setters and raises no OnChannelsChanged.
        inputIEHeader.Exchange(import, 41, ref this.assemblyInstance, this.assemblyInstance, 1, 0x7FFFFFFF);
        inputIEHeader.Exchange(import, 42, ref this.bIncludeHeaders, this.bIncludeHeaders);
    }

    protected override void CreateLinks()
    {
        // Replaces any existing link with one primary link of 32 analog and 32 digital signals.
        links = new NamedModule[1];
        links[0] = new NamedModule(this, String.Empty, LinkDirection.Primary);

        links[0].Analog = new AnalogSignal4[32];
        links[0].Digital = new DigitalSignal2[32];

        for (int i = 0; i < 32; ++i)
        {
            // The analog defaults are RmDouble at 0, 4, ... 124. All 32 digital signals share
            // address 0x80, with bits 0 to 31.
            links[0].Analog[i] = new AnalogSignal4(links[0], i, i * 4, IoDataType.RmDouble);
            links[0].Digital[i] = new DigitalSignal2(links[0], i, 0x80, i);
        }
    }

    protected override XmlElement SaveToXml(XmlDocument doc, bool export, bool grouping)
    {
        XmlElement n = null;
        // The base writes its elements without grouping, so the SME part, when requested, is
        // appended after AssemblyInstance and IncludeHeaders.
        n = base.SaveToXml(doc, export, false);
        {
            int instance = assemblyInstance;
            XmlHelper.AddElement(n, "AssemblyInstance", instance);
        }
        {
            bool incHeaders = bIncludeHeaders;
            XmlHelper.AddElement(n, "IncludeHeaders", incHeaders);
        }
        if (grouping)
            AppendSME(doc, export, n);
        return n;
    }

    protected override void LoadFromXml(XmlNode node, int dataversion, bool import, bool grouping)
    {
        {
            int instance = assemblyInstance;
            // The current value is the fallback when the element is missing. Assigning through the
            // property applies the 1..64 clamp and raises OnChannelsChanged if the value changes.
            AssemblyInstance = XmlHelper.LoadElementInt(node, "AssemblyInstance", instance);
        }
        {
            bool incHeaders = bIncludeHeaders;
            IncludeHeaders = XmlHelper.LoadElementBool(node, "IncludeHeaders", incHeaders);
        }
        
        base.LoadFromXml(node, dataversion, import, grouping);
    }

    /// <summary>
    /// Backing fields, also exchanged directly by SerializeSettings.
    /// </summary>
    protected int assemblyInstance;
    protected bool bIncludeHeaders;
}
