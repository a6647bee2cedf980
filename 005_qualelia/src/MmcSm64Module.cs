/*
 * Provides a module whose primary link holds 64 analog and 64 digital request entries, each of
 * which can be pointed at a memory card signal. TryAllocateSignal places a signal into the first
 * free entry of a requested slot range. It writes the resulting byte offset back onto that signal,
 * and for digital signals the bit mask as well. Digital entries are grouped eight to a slot, and
 * each slot is claimed by an owner ID in occupiedDigSlots, so a slot held by another owner is
 * skipped. The request entry classes show the bound signal's symbol, ID and current value or error
 * text, and save the bound ID to XML.
 */
using System;
using System.Xml;

using qualelia;
using qualelia.Utility;
using qualelia.IoConfiguration;

#region MmcSm64Module

/// <summary>
/// module with 64 analog and 64 digital request slots filled from memorycard symbols
/// </summary>
[Serializable]
public class MmcSm64Module : ModuleBase
{
    /// <summary>
    /// Owner ID for each group of eight digital entries: 8 groups cover the 64 digital entries, and
    /// 0 marks a group as free. A digital entry index is group * 8 + bit.
    /// </summary>
    protected int[] occupiedDigSlots;

    public MmcSm64Module(IoConfig config) :
        base(config, DeviceType.MmcSm64Data)
    {
        occupiedDigSlots = new int[8];
    }

    public override bool IsDeletable
    {
        get
        {
            return true;
        }
    }

    public override ColumnDescriptor[] GetAnalogColumns(LinkDirection direction)
    {
        // The three width fractions add up to 1.0 (0.06 + 0.54 + 0.4); keep that sum when changing
        // a width. Every column is read-only because entries are filled by allocation, not by
        // editing.
        ColumnDescriptor[] columns = new ColumnDescriptor[3];
        columns[0] = new ColumnDescriptor("RequestSignalId", "ID", EditorKind.ReadOnlyTextEdit, 0.06f);
        columns[1] = new ColumnDescriptor("Symbol", "Symbol", EditorKind.ReadOnlyTextEdit, 0.54f);
        columns[2] = new ColumnDescriptor("DataValue", "CurrentValue", EditorKind.ReadOnlyTextEdit, 0.4f);
        return columns;
    }

    public override ColumnDescriptor[] GetDigitalColumns(LinkDirection direction)
    {
        // Same columns as the analog layout with the symbol and value widths shifted (0.56 +
        // 0.38), still summing to 1.0 together with the ID column.
        ColumnDescriptor[] columns = new ColumnDescriptor[3];
        columns[0] = new ColumnDescriptor("RequestSignalId", "ID", EditorKind.ReadOnlyTextEdit, 0.06f);
        columns[1] = new ColumnDescriptor("Symbol", "Symbol", EditorKind.ReadOnlyTextEdit, 0.56f);
        columns[2] = new ColumnDescriptor("DataValue", "CurrentValue", EditorKind.ReadOnlyTextEdit, 0.38f);
        return columns;
    }

    /// <summary>
    /// tries to place the signal into a free request slot
    /// </summary>
    public bool TryAllocateSignal(int ownerId, SignalBase signal, int slot, int size)
    {
        // Digital signals are placed bit by bit into eight-entry groups, while analog signals take
        // one entry each. The method returns false when no free entry is found in the requested
        // range.
        if (signal.Digital)
        {
            MmcSymbolSignal digitalSignal = signal as MmcSymbolSignal;
            // Walks size / 8 groups starting at group slot; for example, slot 2 with size 16
            // checks groups 2 and 3. The index goes straight into occupiedDigSlots, so slot + size
            // / 8 must stay within 8.
            for (int slotIndex = slot; slotIndex < slot + size / 8; slotIndex++)
            {
                // A free group is claimed for this owner and a group already held by the same
                // owner is reused; a group held by another owner is skipped.
                if (occupiedDigSlots[slotIndex] == 0)
                {
                    occupiedDigSlots[slotIndex] = ownerId;
                    // For sizes over 8 the following group is claimed as well, unless the current
                    // group is the last one (7).
                    if (size > 8 && slotIndex < 7)
                        occupiedDigSlots[slotIndex + 1] = ownerId;
                }
                else if (occupiedDigSlots[slotIndex] != ownerId)
                {
                    continue;
                }

                // The cast relies on CreateLinks having filled links[0].Digital with
                // DigitalRequestSignal entries.
                DigitalRequestSignal[] digital = links[0].Digital as DigitalRequestSignal[];
                for (int bit = 0; bit < 8; bit++)
                {
                    int index = slotIndex * 8 + bit;
                    if (digital[index].RequestSignal == null)
                    {
                        digital[index].SetRequestSignal(digitalSignal);
                        // bitNr counts from the first entry of the requested range, not from the
                        // start of the module. Example: slot 2 with a free entry at group 3, bit 1
                        // gives index 25 and bitNr 9, so offset 9 / 16 * 2 + 256 = 256 and mask 1
                        // << 9 = 512. A bitNr of 17 would give offset 258 and mask 2, so every 16
                        // bits advance the offset by 2.
                        int bitNr = index - slot * 8;
                        digitalSignal.offset = bitNr / 16 * 2 + 256;
                        digitalSignal.mask = 1 << (bitNr % 16);
                        return true;
                    }
                }
            }
        }
        else
        {
            MmcSignal analogSignal = signal as MmcSignal;
            AnalogRequestSignal[] analog = links[0].Analog as AnalogRequestSignal[];
            // Analog entries use the same eight-per-slot numbering but scan size entries from slot
            // * 8, with no owner bookkeeping.
            for (int index = slot * 8; index < slot * 8 + size; index++)
            {
                if (analog[index].RequestSignal == null)
                {
                    analog[index].SetRequestSignal(analogSignal);
                    // The offset grows by 4 per entry from the start of the range: slot 1 with its
                    // first free entry at index 10 gives (10 - 8) * 4 = 8.
                    analogSignal.offset = (index - slot * 8) * 4;
                    return true;
                }
            }
        }
        // Reached when every entry checked was taken, or every group in the range belonged to
        // another owner.
        return false;
    }

    public void Reinitialize()
    {
        ClearState();
    }

    protected override void CreateLinks()
    {
        // Creates exactly one primary link in Real mode; TryAllocateSignal and the XML methods all
        // address links[0]. Each entry receives its index i, which matches the index arithmetic in
        // TryAllocateSignal.
        links = new FobLinkModule[1];
        FobLinkModule link = new FobLinkModule(this, String.Empty, LinkDirection.Primary);
        link.linkMode = FobLinkModeEnum.Real;
        link.Analog = new AnalogRequestSignal[64];
        link.Digital = new DigitalRequestSignal[64];
        for (int i = 0; i < 64; i++)
        {
            link.Analog[i] = new AnalogRequestSignal(link, i);
            link.Digital[i] = new DigitalRequestSignal(link, i);
        }
        links[0] = link;
    }

    protected override XmlElement SaveToXml(XmlDocument doc, bool forExport, bool withLinks)
    {
        // The base is told not to write links so that the signal counts come first; the link data
        // is appended afterwards, and only when withLinks is set.
        XmlElement module = base.SaveToXml(doc, forExport, false);
        XmlHelper.AddElement(module, "NrAnalogSignals", links[0].Analog.Length);
        XmlHelper.AddElement(module, "NrDigitalSignals", links[0].Digital.Length);
        if (withLinks)
            AppendSME(doc, forExport, module);
        return module;
    }

    protected override void LoadFromXml(XmlNode node, int version, bool forExport, bool withLinks)
    {
        // Counts are read and the arrays resized before the base load, so the link entries in the
        // node meet arrays of the stored size. The current length is passed as the default.
        int nrAnalog = XmlHelper.LoadElementInt(node, "NrAnalogSignals", links[0].Analog.Length);
        ResizeAnalogSignals(0, nrAnalog);
        int nrDigital = XmlHelper.LoadElementInt(node, "NrDigitalSignals", links[0].Digital.Length);
        ResizeDigitalSignals(0, nrDigital);
        base.LoadFromXml(node, version, forExport, withLinks);
    }
}
#endregion

#region AnalogRequestSignal

/// <summary>
/// Analog request entry that stays inactive until a memory card signal is assigned. Once assigned,
/// it reports that signal's symbol, ID and value, and takes on its data type and scaling.
/// </summary>
[Serializable]
public class AnalogRequestSignal : ScaledSignal, IRequestSignal
{
    protected MmcSignal requestSignal;

    public AnalogRequestSignal(SignalLink parent, int i) :
        base(parent, i)
    {
        Active = false;
    }

    public string Symbol
    {
        get
        {
            return (requestSignal != null) ? requestSignal.Symbol : "";
        }
    }

    public virtual string DataValue
    {
        get
        {
            if (requestSignal == null)
                return "";
            // An ErrorCode of 0 means the value is shown; any other code is turned into text by
            // MmcSignalModule.GetErrorText.
            if (requestSignal.ErrorCode == 0)
            {
                float value = rawValue;
                // The g5 format keeps five significant digits, so 3.14159 is shown as 3.1416.
                return value.ToString("g5");
            }
            return MmcSignalModule.GetErrorText(requestSignal.ErrorCode);
        }
    }

    public virtual string RequestSignalId
    {
        get
        {
            if (requestSignal != null)
            {
                SignalId id = requestSignal.signalId;
                return id.ToString();
            }
            return "";
        }
    }

    public virtual SignalBase RequestSignal
    {
        get
        {
            return requestSignal;
        }
    }

    /// <summary>
    /// With a request signal assigned, the data ID is that signal's ID; otherwise it is this
    /// entry's own ID.
    /// </summary>
    public override SignalId DataId
    {
        get
        {
            return (requestSignal != null) ? requestSignal.signalId : signalId;
        }
    }

    /// <summary>
    /// Type and scale values are taken from the signal at the moment of assignment, and the entry
    /// is then activated. A null signal throws at signal.Type.
    /// </summary>
    public void SetRequestSignal(MmcSignal signal)
    {
        requestSignal = signal;
        IoDataType type = signal.Type;
        Type = type;
        scaleOffset = signal.ScaleOffset;
        scaleGain = signal.ScaleGain;
        Active = true;
    }

    public override XmlElement CreateXmlElement(XmlDocument doc, bool forExport)
    {
        XmlElement module = base.CreateXmlElement(doc, forExport);
        // Writes the bound signal's ID, or an empty string when none is set.
        XmlHelper.AddElement(module, "RequestSignal", RequestSignalId);
        return module;
    }
}
#endregion

#region DigitalRequestSignal

/// <summary>
/// Digital counterpart of AnalogRequestSignal, bound to an MmcSymbolSignal; it has no type or
/// scaling of its own.
/// </summary>
[Serializable]
public class DigitalRequestSignal : SignalBase, IRequestSignal
{
    protected MmcSymbolSignal requestSignal;

    public DigitalRequestSignal(SignalLink parent, int i) :
        base(parent, i)
    {
        Active = false;
    }

    public string Symbol
    {
        get
        {
            return (requestSignal != null) ? requestSignal.Symbol : "";
        }
    }

    public virtual string DataValue
    {
        get
        {
            if (requestSignal == null)
                return "";
            if (requestSignal.ErrorCode == 0)
            {
                float value = rawValue;
                // Unlike the analog entry, the value uses default float formatting.
                return value.ToString();
            }
            return MmcSignalModule.GetErrorText(requestSignal.ErrorCode);
        }
    }

    public virtual string RequestSignalId
    {
        get
        {
            if (requestSignal != null)
            {
                SignalId id = requestSignal.signalId;
                return id.ToString();
            }
            return "";
        }
    }

    public virtual SignalBase RequestSignal
    {
        get
        {
            return requestSignal;
        }
    }

    public override SignalId DataId
    {
        get
        {
            return (requestSignal != null) ? requestSignal.signalId : signalId;
        }
    }

    public void SetRequestSignal(MmcSymbolSignal signal)
    {
        requestSignal = signal;
        Active = true;
    }

    public override XmlElement CreateXmlElement(XmlDocument doc, bool forExport)
    {
        XmlElement module = base.CreateXmlElement(doc, forExport);
        XmlHelper.AddElement(module, "RequestSignal", RequestSignalId);
        return module;
    }
}
#endregion
