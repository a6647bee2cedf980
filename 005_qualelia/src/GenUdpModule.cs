/*
 * Defines a UDP signal module and a multicast variant of it, each holding a source address, a port
 * and, for the multicast variant, a group address. CreateLinks builds one primary link of float
 * analog signals and bit-packed digital signals, and the count setters and RecalculateAddresses
 * keep those addresses packed back to back as the layout changes. TryLockConnection asks the
 * shared key provider for a connection index, and UpdateSignalOffsets then shifts every signal
 * address by 4096 bytes per index. Settings travel through SerializeSettings and XML, and loaded
 * values pass through the same property setters that validate user edits.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;
using qualelia;
using qualelia.Utility;

/// <summary>
/// Every signal lives on links[0], so all layout code below reads and replaces that link's Analog
/// and Digital arrays.
/// </summary>
[Serializable]
public class GenUdpModule : ModuleBase, IConfigurable, ISignalModule
{
    protected UInt32 sourceAddr;
    protected UInt32 portNr;

    /// <summary>
    /// Set by TryLockConnection and read by UpdateSignalOffsets, so offsets only reflect a lock
    /// obtained before them.
    /// </summary>
    protected int connIndex;

    /// <summary>
    /// The defaults go through the property setters, so they get the same parsing and clamping as
    /// later edits.
    /// </summary>
    public GenUdpModule(IoConfig config, DeviceType type)
        : base(config, type)
    {
        this.SourceAddressAsString = "127.0.0.1";
        this.PortNr = 5010;

        this.connIndex = 0;
    }

    #region Properties

    [ValueName("ReflMemModule.NrAnalogSignals")]
    public virtual Int32 NrAnalogSignals
    {
        get
        {
            return this.links[0].Analog.Length;
        }
        set
        {
            // A count outside 0..1000 is dropped without any message, and the existing array stays
            // in place.
            if (value < 0 || value > 1000) return;
            if (value != this.links[0].Analog.Length)
            {
                ScaledSignal[] newAnalog = new AnalogSignal4[value];
                // Signals below the new count keep their objects and addresses, and only the tail
                // is removed or appended.
                Array.Copy(this.links[0].Analog, newAnalog, Math.Min(value, this.links[0].Analog.Length));

                int diff = this.links[0].Analog.Length - value;

                // when nr decreases, check groups
                if (diff > 0)
                {
                    // When shrinking, each group is told to drop the signals from index value
                    // onward, so no group keeps a reference to a discarded signal.
                    for (int i = 0; i < config.Groups.Count; i++)
                        ((SignalGroup)config.Groups[i]).RemoveSignalRange(this.links[0].Analog, value, diff);
                }
                else
                {
                    int address = 0;
                    if (this.links[0].Analog.Length > 0)
                    {
                        AnalogSignal4 lastSignal = (AnalogSignal4)this.links[0].Analog[this.links[0].Analog.Length - 1];
                        // New signals continue after the last existing one; if it sits at 8 and
                        // its type's increment is 4, the first new signal goes to 12.
                        address = lastSignal.Address + SignalBase.Incr[(int)lastSignal.Type];
                    }
                    int initial = this.links[0].Analog.Length;

                    // Appended signals are always Float and spaced 4 bytes apart, whatever type
                    // the last existing signal had.
                    for (int i = this.links[0].Analog.Length; i < newAnalog.Length; ++i)
                    {
                        newAnalog[i] = new AnalogSignal4(this.links[0], i,
                            address + (i - initial) * 4, IoDataType.Float);
                    }
                }
                this.links[0].Analog = newAnalog;
            }
        }
    }

    [ValueName("ReflMemModule.NrDigitalSignals")]
    public virtual Int32 NrDigitalSignals
    {
        get
        {
            return this.links[0].Digital.Length;
        }
        set
        {
            // Same 0..1000 limit as the analog count; values outside it are ignored.
            if (value < 0 || value > 1000) return;
            if (value != this.links[0].Digital.Length)
            {
                SignalBase[] newDigital = new DigitalSignal2[value];
                Array.Copy(this.links[0].Digital, newDigital, Math.Min(value, this.links[0].Digital.Length));

                int diff = this.links[0].Digital.Length - value;

                // when nr decreases, check groups
                if (diff > 0)
                {
                    for (int i = 0; i < config.Groups.Count; i++)
                        ((SignalGroup)config.Groups[i]).RemoveSignalRange(this.links[0].Digital, value, diff);
                }
                else
                {
                    int address = 0;
                    int bitNr = 0;
                    if (this.links[0].Digital.Length > 0)
                    {
                        DigitalSignal2 lastSignal = (DigitalSignal2)this.links[0].Digital[this.links[0].Digital.Length - 1];
                        address = lastSignal.Address;
                        bitNr = lastSignal.BitNr;
                        // The next free bit follows the last signal's bit, and after bit 31 it
                        // moves to bit 0 of the next 4-byte word.
                        if (bitNr == 31)
                        {
                            address += 4;
                            bitNr = 0;
                        }
                        else
                        {
                            bitNr += 1;
                        }
                    }
                    int initial = this.links[0].Digital.Length;

                    for (int i = this.links[0].Digital.Length; i < newDigital.Length; ++i)
                    {
                        int inc = i - initial;
                        // Bits are counted from the starting bit and folded into words; with a
                        // start at address 128 bit 31, the first new signal gets 128 bit 31 and
                        // the second gets (31+1)/32*4 = 132, bit 0.
                        newDigital[i] = new DigitalSignal2(this.links[0], i,
                            address + (bitNr + inc) / 32 * 4, (bitNr + inc) % 32);
                    }
                }

                this.links[0].Digital = newDigital;
            }
        }
    }

    [ValueName("GenUdp.SourceAddress")]
    public string SourceAddressAsString
    {
        get
        {
            // Prints the lowest byte first, which undoes the packing done by the setter.
            return (this.sourceAddr & 0xFF).ToString() + "." +
                ((this.sourceAddr >> 8) & 0xFF).ToString() + "." +
                ((this.sourceAddr >> 16) & 0xFF).ToString() + "." +
                ((this.sourceAddr >> 24) & 0xFF).ToString();
        }
        set
        {
            if (String.IsNullOrEmpty(value)) return;
            value = value.Trim();
            string[] split = value.Split('.');
            // Input with fewer than four dot-separated parts is ignored, and parts after the
            // fourth are never read.
            if (split.Length < 4) return;
            try
            {
                // Each part is masked to 8 bits, so "300" becomes 44; the field is written only
                // after all four parts parse, so a parse failure leaves the old address untouched.
                this.sourceAddr = ((UInt32.Parse(split[3]) & 0xFF) << 24) |
                    ((UInt32.Parse(split[2]) & 0xFF) << 16) |
                    ((UInt32.Parse(split[1]) & 0xFF) << 8) |
                    (UInt32.Parse(split[0]) & 0xFF);
            }
            catch (Exception) { }
        }
    }

    public UInt32 SourceAddress
    {
        get
        {
			return this.sourceAddr;
        }
		set
		{
			this.sourceAddr = value;
		}
    }

    [ValueName("GenUdp.PortNr")]
    public UInt32 PortNr
    {
        get
        {
            return this.portNr;
        }
        set
        {
            // Clamps to 1..65535, so 0 is stored as 1.
            this.portNr = Math.Max(1, Math.Min(65535, value));
        }
    }

    #endregion

    #region Methods

    public override ColumnDescriptor[] GetAnalogColumns(LinkDirection direction)
    {
        // The width fractions add up to 1.0; direction is not used, so both directions get the
        // same columns.
        return new ColumnDescriptor[]
        {
            new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.38f), 
            new ColumnDescriptor("Unit", "Unit", EditorKind.TextEdit, 0.08f), 
            new ColumnDescriptor("ScaleGain", "Gain", EditorKind.GainOffsetEdit, 0.08f),              
            new ColumnDescriptor("ScaleOffset", "Offset", EditorKind.GainOffsetEdit, 0.08f),     
            new ColumnDescriptor("Address", "Address", EditorKind.HexEdit, 0.12f),  
            new ColumnDescriptor("RawDataTypeString", "DataType", EditorKind.ComboRawDataTypeEdit, 0.1f),  
            new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f), 
            new ColumnDescriptor("CurrentValue", "CurrentValue", EditorKind.ReadOnlyTextEdit, 0.1f)
        };
    }

    public override ColumnDescriptor[] GetDigitalColumns(LinkDirection direction)
    {
        return new ColumnDescriptor[] 
        {
            new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.66f),
            new ColumnDescriptor("Address", "Address", EditorKind.HexEdit, 0.12f),
            new ColumnDescriptor("BitNr", "BitNr", EditorKind.SpinEdit_0_31_1, 0.08f),
            new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f),
            new ColumnDescriptor("CurrentValue", "CurrentValue", EditorKind.ReadOnlyTextEdit, 0.08f)
        };
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool IsAddressProperty(string propName)
    {
        // Matches case-insensitively on either "Address" or "BitNr".
        return (String.Compare(propName, "Address", true) == 0 || String.Compare(propName, "BitNr", true) == 0);
    }

    /// <summary>
    /// this is done to refresh addresses and bitNrs that are greyed when using this modules
    /// </summary>
    public virtual void RecalculateAddresses(string propName, SignalBase signal)
    {
        // After one signal's address or bit changes, every later signal in the same array is
        // renumbered so they follow it without gaps; nothing happens for a null signal or one not
        // found in links[0].
        if (signal == null) return;
        AnalogSignal4[] analogSignals = null;
        DigitalSignal2[] digitalSignals = null;
        if (signal.Digital)
        {
            // The cast depends on the array being a DigitalSignal2[], which CreateLinks and
            // NrDigitalSignals both create.
            digitalSignals = (DigitalSignal2[])this.links[0].Digital;
            int i = Array.IndexOf(digitalSignals, signal);
            if (i < 0) return;
            DigitalSignal2 changedSignal = digitalSignals[i];
            int curBitNr = changedSignal.BitNr;
            int curAddress = changedSignal.Address;
            // Each later digital signal takes the next bit, wrapping to bit 0 of the next 4-byte
            // word after bit 31.
            for (int j = i + 1; j < digitalSignals.Length; j++)
            {
                curBitNr += 1;
                if (curBitNr >= 32)
                {
                    curBitNr = 0;
                    curAddress += 4;
                }
                digitalSignals[j].BitNr = curBitNr;
                digitalSignals[j].Address = curAddress;
            }
        }
        else
        {
            analogSignals = (AnalogSignal4[])this.links[0].Analog;
            int i = Array.IndexOf(analogSignals, signal);
            if (i < 0) return;
            AnalogSignal4 changedSignal = analogSignals[i];
            int curAddress = changedSignal.Address;
            for (int j = i + 1; j < analogSignals.Length; j++)
            {
                // The step is the previous signal's type increment, so a wide signal pushes its
                // successor further; changedSignal advances to keep that true down the array.
                curAddress += SignalBase.Incr[(int)changedSignal.Type];
                analogSignals[j].Address = curAddress;
                changedSignal = analogSignals[j];
            }
        }
    }

    public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
    {
        PropertyDescriptorCollection pdc = null;
        PropertyDescriptorCollection basePDs = null;
        PropertyDescriptor pd = null;
        // Adds the module's own properties to the base collection, wrapped so that they honour the
        // base lock flag.
        pdc = TypeDescriptor.GetProperties(this, attributes, true);
        basePDs = base.GetProperties(attributes);

        pd = pdc["SwapMode"];
        basePDs.Add(new LockedPropertyDescriptor(pd, bLocked));
        pd = pdc["SwapDigitals"];
        basePDs.Add(new LockedPropertyDescriptor(pd, bLocked));

        pd = pdc["SourceAddressAsString"];
        basePDs.Add(new LockedPropertyDescriptor(pd, bLocked));
        pd = pdc["PortNr"];
        basePDs.Add(new LockedPropertyDescriptor(pd, bLocked));


        return basePDs;
    }

    public override void UpdateSignalOffsets()
    {
        this.links[0].region = 116;

        //calc offset for UDP connections
        this.connIndex = Math.Max(0, Math.Min(63, this.connIndex));
        // Each connection index owns a 4096-byte block; index 2 with a signal at address 8 gives
        // offset 8200.
        int connOffset = this.connIndex * 4096;

        // analog //

        Array sigArr = links[0].Analog;
        AnalogSignal4 sig;

        // Set signal offsets
        for (int i = 0; i < sigArr.Length; i++)
        {
            sig = (AnalogSignal4)sigArr.GetValue(i);
            // Only offset changes here, and Address keeps the module-relative value that the
            // layout code works with.
            sig.offset = connOffset + sig.Address;
        }


        // digital //

        Array digArr = links[0].Digital;
        DigitalSignal2 dSig;

        // Set signal offsets
        for (int i = 0; i < digArr.Length; i++)
        {
            dSig = (DigitalSignal2)digArr.GetValue(i);
            dSig.offset = connOffset + dSig.Address;
        }
    }

    internal override void SerializeSettings(bool load, SettingsSerializer calcReadWrite)
    {
        base.SerializeSettings(load, calcReadWrite);
        // The base settings are exchanged first, then this module's own values in a fixed order on
        // both save and load.
        calcReadWrite.Exchange(load, 61, ref bSwapDigitals, bSwapDigitals);
        string sourceAddressAsString = SourceAddressAsString;
        calcReadWrite.Exchange(load, 74, ref sourceAddressAsString, sourceAddressAsString, 100);
        uint portNr = this.portNr;
        calcReadWrite.Exchange(load, 73, ref portNr, portNr, 0u, UInt32.MaxValue);
        // deal with loading
        if (load)
        {
            // Loaded values go through the setters, so a bad address string is ignored and the
            // port is clamped.
            SourceAddressAsString = sourceAddressAsString;
            PortNr = portNr;
        }
    }

    protected override void CreateLinks()
    {

        links = new SignalLink[1];
        // Builds the default layout of 32 floats at addresses 0, 4, ..., 124.
        links[0] = new SignalLink(this, String.Empty, LinkDirection.Primary);

        links[0].Analog = new AnalogSignal4[32];

        links[0].Digital = new DigitalSignal2[32];

        for (int i = 0; i < 32; ++i)
        {
            links[0].Analog[i] = new AnalogSignal4(links[0], i,
                i * 4, IoDataType.Float);
            // All 32 default digital signals share address 128, directly after the analog block,
            // and use bits 0..31.
            links[0].Digital[i] = new DigitalSignal2(links[0], i,
                128, i);
        }
    }

    protected override XmlElement SaveToXml(XmlDocument document, bool bWriteData, bool bProtect)
    {
        XmlElement element = null;

        // The base is told not to protect, so any encryption happens once here, after this
        // module's elements are added.
        element = base.SaveToXml(document, bWriteData, false);

        XmlHelper.AddElement(element, "SourceAddress", this.SourceAddressAsString);
        UInt32 portNr = this.portNr;
        XmlHelper.AddElement(element, "PortNr", portNr);

        if (bProtect) EncryptSignals(document, bWriteData, element);

        return element;
    }

    protected override void LoadFromXml(XmlNode element, int version, bool bReadData, bool silent)
    {
        // The current value is passed as the default, so a missing element leaves the setting as
        // it was.
        this.SourceAddressAsString = XmlHelper.LoadElementString(element, "SourceAddress", this.SourceAddressAsString);
        UInt32 portNr = this.portNr;
        this.PortNr = XmlHelper.LoadElementUInt32(element, "PortNr", portNr);

        // The module's own values are read before the base data.
        base.LoadFromXml(element, version, bReadData, silent);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    protected virtual bool TryLockConnection(ValidationContext context)
    {
        // A negative index means the provider refused the lock.
        this.connIndex = IoConfig.SharedKeyProvider.LockUdpConnection(this.sourceAddr, this.portNr, 0, null);
        if (this.connIndex < 0)
        {
            context.WriteMessage(qualeliaMessageType.Error, Localizer.GetString("CannotLockGenUdp", this.SourceAddressAsString, this.portNr));
            // The index is reset to 0 so that UpdateSignalOffsets still gets a usable value after
            // a failure.
            this.connIndex = 0;
            return false;
        }
        return true;
    }

    #endregion
}


[Serializable]
public class GenUdpMulticastModule : GenUdpModule
{
    #region Variables

    /// <summary>
    /// Same byte order as sourceAddr, with the first octet in the lowest byte.
    /// </summary>
    protected UInt32 multicastAddr;

    #endregion

    #region Constructor

    public GenUdpMulticastModule(IoConfig config)
        : base(config, DeviceType.GenUdpMulti)
    {
        // Set through the setter, which accepts only a first octet of 224..239.
        this.MulticastAddressAsString = "239.0.0.1";
    }

    #endregion

    #region Properties

    [ValueName("GenUdp.MulticastAddress")]
    public string MulticastAddressAsString
    {
        get
        {
            return (this.multicastAddr & 0xFF).ToString() + "." +
                ((this.multicastAddr >> 8) & 0xFF).ToString() + "." +
                ((this.multicastAddr >> 16) & 0xFF).ToString() + "." +
                ((this.multicastAddr >> 24) & 0xFF).ToString();
        }
        set
        {
            if (String.IsNullOrEmpty(value)) return;
            value = value.Trim();
            string[] split = value.Split('.');
            if (split.Length < 4) return;
            try
            {
                uint highest = UInt32.Parse(split[0]);
                // A first octet outside 224..239 leaves the group address unchanged without any
                // message.
                if (highest < 224 || highest > 239) return;
                this.multicastAddr = ((UInt32.Parse(split[3]) & 0xFF) << 24) |
                    ((UInt32.Parse(split[2]) & 0xFF) << 16) |
                    ((UInt32.Parse(split[1]) & 0xFF) << 8) |
                    (UInt32.Parse(split[0]) & 0xFF);
            }
            catch (Exception) { }
        }
    }

    public UInt32 MulticastAddress
    {
        get
        {
			return this.multicastAddr;
        }
		set
		{
			this.multicastAddr = value;
		}
    }

    #endregion

    #region Methods

    public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
    {
        PropertyDescriptorCollection pdc = null;
        PropertyDescriptorCollection basePDs = null;
        PropertyDescriptor pd = null;
        pdc = TypeDescriptor.GetProperties(this, attributes, true);
        basePDs = base.GetProperties(attributes);

        // Only the group address is added here, because the base override already adds the source,
        // port and swap properties.
        pd = pdc["MulticastAddressAsString"];
        basePDs.Add(new LockedPropertyDescriptor(pd, bLocked));

        return basePDs;
    }

    internal override void SerializeSettings(bool load, SettingsSerializer calcReadWrite)
    {
        base.SerializeSettings(load, calcReadWrite);
        string multicastAddressAsString = MulticastAddressAsString;
        // Exchanged after everything the base module writes, so the order stays the same on save
        // and load.
        calcReadWrite.Exchange(load, 94, ref multicastAddressAsString, multicastAddressAsString, 100);
        // deal with loading
        if (load)
        {
            MulticastAddressAsString = multicastAddressAsString;
        }
    }

    protected override XmlElement SaveToXml(XmlDocument document, bool bWriteData, bool bProtect)
    {
        XmlElement element = null;

        // The base module is called with protect off, so the signals are encrypted only once,
        // after MulticastAddress is added.
        element = base.SaveToXml(document, bWriteData, false);

        XmlHelper.AddElement(element, "MulticastAddress", this.MulticastAddressAsString);

        if (bProtect) EncryptSignals(document, bWriteData, element);

        return element;
    }

    protected override void LoadFromXml(XmlNode element, int version, bool bReadData, bool silent)
    {
        // Read before the base loads its own values and signals.
        this.MulticastAddressAsString = XmlHelper.LoadElementString(element, "MulticastAddress", this.MulticastAddressAsString);

        base.LoadFromXml(element, version, bReadData, silent);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    protected override bool TryLockConnection(ValidationContext context)
    {

        #region Get local ip's

        // Stays empty, or only partly filled, if the host lookup fails, and the lock is still
        // attempted with whatever it holds.
        List<UInt32> localIps = new List<UInt32>();

        try
        {
            // get the ip adresses for this PC
            string hostName = Dns.GetHostName();
            IPHostEntry iPHostEntry = Dns.GetHostEntry(hostName);
            IPAddress[] ipAddresses = iPHostEntry.AddressList;

            for (int i = 0; i < ipAddresses.Length; ++i)
            {
                IPAddress ipAddress = ipAddresses[i];

                // add all ip adresses that are not loopback addresses
                if (!IPAddress.IsLoopback(ipAddress))
                {
                    Byte[] addrBytes = ipAddress.GetAddressBytes();

                    // Only the first four bytes of each address are read, in machine byte order.
                    UInt32 address = System.BitConverter.ToUInt32(addrBytes, 0);

                    localIps.Add(address);
                }
            }
        }
        catch (Exception ex)
        {
            // A lookup failure is reported but does not end validation.
            context.WriteMessage(qualeliaMessageType.Error, Localizer.GetString("ErrorRetrievingLocalIPs", ex.Message));
        }

        #endregion

        // Unlike the base module, this passes the group address and the local address list, so the
        // provider can tell the connection apart from plain UDP ones.
        this.connIndex = IoConfig.SharedKeyProvider.LockUdpConnection
            (this.sourceAddr, this.portNr, this.multicastAddr, localIps);
        if (this.connIndex < 0)
        {
            context.WriteMessage(qualeliaMessageType.Error, Localizer.GetString("CannotLockGenUdp", this.SourceAddressAsString, this.portNr));
            this.connIndex = 0;
            return false;
        }
        return true;
    }

    #endregion
}
