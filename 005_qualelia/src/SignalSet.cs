/*
 * Manages one primary signal link holding analog signals addressed by drop and register and
 * digital signals addressed by drop, register and bit. Changing either count resizes the link's
 * array: surviving signals are kept, removed indices are taken out of every signal group first,
 * and added signals get addresses that follow the last existing one. The editor grid, property
 * grid, settings serializer and XML load/save all reach the counts through the two count
 * properties. The XML load sets the counts before the base load runs, so the arrays already have
 * their saved length at that point.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using qualelia.Utility;

[Serializable()]
public partial class SignalSet : ModuleBase, IConfigurable
{
    public SignalSet(IoConfig config, DeviceType type)
      : base(config, type)
    {
    }

    #region Public interface

    #region properties for scripting
    /// <summary>
    /// Values outside 0..1000 and unchanged values are ignored, so the array is rebuilt only on a
    /// real change.
    /// </summary>
    public virtual int NrAnalogSignals
    {
        get { return links[0].Analog.Length; }
        set
        {
            if (value < 0 || value > 1000)
                return;
            if (value == links[0].Analog.Length)
                return;

            DropRegisterSignal[] TempAS = new DropRegisterSignal[value];
            // Keeps the first min(new, old) signals, so shrinking always drops the highest
            // indices.
            Array.Copy(links[0].Analog, TempAS, Math.Min(value, links[0].Analog.Length));

            int diff = links[0].Analog.Length - value;
            if (diff > 0)//eliminate channels: remove groups
            {
                // Runs before the array is replaced, so the groups still see the old signals. For
                // example, going from 40 to 32 removes indices 32..39, a range starting at 32 of
                // length 8.
                for (int i = 0; i < config.Groups.Count; i++)
                    ((SignalGroup)config.Groups[i]).RemoveSignalRange(links[0].Analog, value, diff);
            }
            //add channels
            else
            {
                int column = 1, reg = 0;
                // An empty list leaves the start at drop 1, register 0. Otherwise new signals
                // continue from the last signal's drop and the register after it.
                if (links[0].Analog.Length > 0)
                {
                    DropRegisterSignal last = (DropRegisterSignal)links[0].Analog[links[0].Analog.Length - 1];
                    column = last.DropNr;
                    reg = last.RegisterNr + 1;
                }
                for (int i = links[0].Analog.Length; i < TempAS.Length; i++, reg++)
                {
                    TempAS[i] = new DropRegisterSignal(links[0], i, column + reg / 64, reg % 64);
                }
            }
            links[0].Analog = TempAS;
        }
    }

    public virtual int NrDigitalSignals
    {
        get { return links[0].Digital.Length; }
        set
        {
            if (value < 0 || value > 1000)
                return;
            if (value == links[0].Digital.Length)
                return;

            // Resizes like the analog count, but each digital address also carries a bit number.
            BitRegisterSignal[] TempDS = new BitRegisterSignal[value];
            Array.Copy(links[0].Digital, TempDS, Math.Min(value, links[0].Digital.Length));

            int diff = links[0].Digital.Length - value;
            if (diff > 0)//eliminate channels: remove groups
            {
                for (int i = 0; i < config.Groups.Count; i++)
                    ((SignalGroup)config.Groups[i]).RemoveSignalRange(links[0].Digital, value, diff);
            }
            //add channels
            else
            {
                int reg = 0, bit = -1, column = 1;
                if (links[0].Digital.Length > 0)
                {
                    BitRegisterSignal d = (BitRegisterSignal)links[0].Digital[links[0].Digital.Length - 1];
                    column = d.DropNr;
                    reg = d.RegisterNr;
                    bit = d.BitNr;
                }
                // Each new signal takes the next bit. The bit wraps after 15 to the next register,
                // and the register wraps after 63 to the next drop. For example, drop 1, register
                // 63, bit 15 is followed by drop 2, register 0, bit 0.
                for (int i = links[0].Digital.Length; i < TempDS.Length; i++)
                {
                    bit++;
                    if (bit > 15)
                    {
                        bit = 0;
                        reg++;
                        if (reg >= 64)
                        {
                            reg = 0;
                            column++;
                        }
                    }

                    TempDS[i] = new BitRegisterSignal(links[0], i, column, reg, bit);
                }
            }
            links[0].Digital = TempDS;
        }
    }
    #endregion
    #region DataGridView stuff
    /// <summary>
    /// The width fractions add up to 1.0. The spin editors limit drops to 0..55 and registers to
    /// 0..63.
    /// </summary>
    public override ColumnDescriptor[] GetAnalogColumns(LinkDirection link)
    {
        ColumnDescriptor[] Desc = new ColumnDescriptor[8];
        Desc[0] = new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.44f);
        Desc[1] = new ColumnDescriptor("Unit", "Unit", EditorKind.TextEdit, 0.08f);
        Desc[2] = new ColumnDescriptor("Min", "Min", EditorKind.MinMaxEdit, 0.08f);
        Desc[3] = new ColumnDescriptor("Max", "Max", EditorKind.MinMaxEdit, 0.08f);
        Desc[4] = new ColumnDescriptor("DropNr", "DropNr", EditorKind.SpinEdit_0_55_1, 0.08f);
        Desc[5] = new ColumnDescriptor("RegisterNr", "Register", EditorKind.SpinEdit_0_63_1, 0.08f);
        Desc[6] = new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f);
        Desc[7] = new ColumnDescriptor("CurrentValue", "CurrentValue", EditorKind.ReadOnlyTextEdit, 0.1f);

        return Desc;
    }

    public override ColumnDescriptor[] GetDigitalColumns(LinkDirection link)
    {
        // The widths again add up to 1.0. The bit column is limited to 0..15.
        ColumnDescriptor[] Desc = new ColumnDescriptor[6];
        Desc[0] = new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.62f);
        Desc[1] = new ColumnDescriptor("DropNr", "DropNr", EditorKind.SpinEdit_0_55_1, 0.08f);
        Desc[2] = new ColumnDescriptor("RegisterNr", "Register", EditorKind.SpinEdit_0_63_1, 0.08f);
        Desc[3] = new ColumnDescriptor("BitNr", "BitNr", EditorKind.SpinEdit_0_15_1, 0.08f);
        Desc[4] = new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f);
        Desc[5] = new ColumnDescriptor("CurrentValue", "CurrentValue", EditorKind.ReadOnlyTextEdit, 0.08f);

        return Desc;
    }

    /// <summary>
    /// Case-insensitive match against the three columns that hold a signal's address.
    /// </summary>
    public virtual bool IsAddressColumn(string columnName)
    {
        return string.Compare(columnName, "RegisterNr", true) == 0
            || string.Compare(columnName, "BitNr", true) == 0
            || string.Compare(columnName, "DropNr", true) == 0;
    }

    /// <summary>
    /// Renumbers every signal after the given one so the addresses run on from its address. The
    /// wrap rules are the same as when signals are added. A signal that is not in the list leaves
    /// everything unchanged.
    /// </summary>
    public virtual void ShiftSignalAddresses(string columnName, SignalBase signal)
    {
        if (signal == null)
            return;

        if (signal.Digital)
        {
            BitRegisterSignal[] digital = (BitRegisterSignal[])links[0].Digital;
            int index = Array.IndexOf(digital, signal);
            if (index < 0)
                return;

            BitRegisterSignal start = digital[index];
            int bit = start.BitNr;
            int reg = start.RegisterNr;
            int column = start.DropNr;
            for (int i = index + 1; i < digital.Length; i++)
            {
                bit++;
                // For example, a start at drop 3, register 63, bit 15 gives the next signal drop
                // 4, register 0, bit 0.
                if (bit >= 16)
                {
                    bit = 0;
                    reg++;
                    if (reg >= 64)
                    {
                        column++;
                        reg = 0;
                    }
                }
                digital[i].DropNr = column;
                digital[i].RegisterNr = reg;
                digital[i].BitNr = bit;
            }
        }
        else
        {
            DropRegisterSignal[] analog = (DropRegisterSignal[])links[0].Analog;
            int index = Array.IndexOf(analog, signal);
            if (index < 0)
                return;

            DropRegisterSignal start = analog[index];
            int reg = start.RegisterNr;
            int column = start.DropNr;
            for (int i = index + 1; i < analog.Length; i++)
            {
                // Analog signals step one register at a time. Register 63 at drop 1 is followed by
                // register 0 at drop 2.
                reg++;
                if (reg >= 64)
                {
                    column++;
                    reg = 0;
                }
                analog[i].DropNr = column;
                analog[i].RegisterNr = reg;
            }
        }
    }

    /// <summary>
    /// Adds the two count properties to the base set, wrapped so that bLocked can make them
    /// read-only in the property grid.
    /// </summary>
    public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
    {
        PropertyDescriptorCollection orgPDC = TypeDescriptor.GetProperties(
            this, attributes, true);
        PropertyDescriptorCollection newPDC = base.GetProperties(attributes);

        PropertyDescriptor pd = orgPDC["NrAnalogSignals"];
        newPDC.Add(new LockedPropertyDescriptor(pd, bLocked));
        pd = orgPDC["NrDigitalSignals"];
        newPDC.Add(new LockedPropertyDescriptor(pd, bLocked));

        newPDC.Add(ConfigTypePropertyDescriptor(orgPDC));

        return newPDC;
    }
    #endregion
    #region settings
    /// <summary>
    /// When applying, the current counts are passed by reference under keys 4 and 5 and the results
    /// go through the setters. The setters still ignore values above 1000 even though the
    /// serializer allows up to int.MaxValue.
    /// </summary>
    internal override void SerializeSettings(bool apply, SettingsSerializer serializer)
    {
        base.SerializeSettings(apply, serializer);
        if (apply)
        {
            int nrAnalog = links[0].Analog.Length;
            serializer.Exchange(true, 4, ref nrAnalog, nrAnalog, 0, int.MaxValue);
            NrAnalogSignals = nrAnalog;
            int nrDigital = links[0].Digital.Length;
            serializer.Exchange(true, 5, ref nrDigital, nrDigital, 0, int.MaxValue);
            NrDigitalSignals = nrDigital;
        }
    }

    /// <summary>
    /// The defaults are 32 analog signals at drop 1, registers 0..31, and 32 digital signals at
    /// drop 1 in registers 0..1. For example, digital index 20 gets register 20/16 = 1 and bit
    /// 20%16 = 4.
    /// </summary>
    protected override void CreateLinks()
    {
        links = new SignalLink[1];
        links[0] = new SignalLink(this, string.Empty, LinkDirection.Primary);
        links[0].Analog = new DropRegisterSignal[32];
        links[0].Digital = new BitRegisterSignal[32];
        for (int i = 0; i < 32; i++)
        {
            links[0].Analog[i] = new DropRegisterSignal(links[0], i, 1, i);
            links[0].Digital[i] = new BitRegisterSignal(links[0], i, 1, i / 16, i % 16);
        }
    }
    #endregion
    #region xml load/save
    /// <summary>
    /// The base is called without working data so that the count elements are written before the
    /// working data.
    /// </summary>
    protected override XmlElement SaveToXml(XmlDocument doc, bool fP, bool fW)
    {
        XmlElement el = base.SaveToXml(doc, fP, false);

        XmlHelper.AddElement(el, "NrAnalogSignals", NrAnalogSignals);
        XmlHelper.AddElement(el, "NrDigitalSignals", NrDigitalSignals);

        if (fW)
        {
            AppendSME(doc, fP, el);
        }

        return el;
    }

    /// <summary>
    /// Missing elements fall back to the current counts, which the setters treat as no change. The
    /// counts are applied before the base load so the arrays are already sized.
    /// </summary>
    protected override void LoadFromXml(XmlNode dropNode, int version, bool inclPrim, bool inclWorking)
    {
        NrAnalogSignals = XmlHelper.LoadElementInt(dropNode, "NrAnalogSignals", NrAnalogSignals);
        NrDigitalSignals = XmlHelper.LoadElementInt(dropNode, "NrDigitalSignals", NrDigitalSignals);

        base.LoadFromXml(dropNode, version, inclPrim, inclWorking);
    }
    #endregion
    #endregion

    /// <summary>
    /// Returns true when bit i of the mask is set. Otherwise it returns false and logs a warning
    /// the first time a drop number is seen, using listOfInactive to avoid repeated warnings.
    /// </summary>
    protected bool CheckDropActive(int i, long inactiveDrops, ValidationContext logger, List<int> listOfInactive)
    {
        if ((inactiveDrops & 1L << i) != 0)
            return true;
        if (!listOfInactive.Contains(i))
        {
            listOfInactive.Add(i);
            int ii = i;
            logger.AddMessage(qualelia.qualeliaMessageType.Warning, Localizer.GetString("WarningInactiveDrop", ii.ToString()));
        }
        return false;
    }

}
