/*
 * Keeps the analog and digital signals of a data request in two working lists, mirrors them into
 * one primary signal link, and describes the grid columns that show them. UpdateTimebase copies
 * the lists into the link arrays and sets the module timebase to the smallest timebase among
 * active signals. The RFM variant splits memory into disjoint ranges, where analog slots grow
 * upward from the start of a range and digital words grow downward from its end until the two
 * meet. The SM128 variant caps each list at 64 signals and numbers offsets by list position. XML
 * stores only the signal counts, and the link is resized to them before the base class loads the
 * rest.
 */
using System;
using System.Collections.Generic;
using System.Text;

using System.Windows.Forms;

using qualelia.IoConfiguration;
using System.Xml;
using qualelia.Utility;
using System.Diagnostics;
using qualelia.Logging;

[Serializable()]
public abstract class DataRequestBase : ModuleBase, IDataSource
{
    /// <summary>
    /// Working lists filled by TryAddSignal; links[0] sees their content only after UpdateTimebase
    /// copies them, so the link arrays lag behind until then.
    /// </summary>
    protected List<AnalogSignal7> analogList;
    protected List<DigitalSignal> digitalList;

    /// <summary>
    /// Implementations return false when the signal cannot be placed; the SM128 variant does so
    /// once the matching list already holds 64 entries.
    /// </summary>
    public abstract bool TryAddSignal(int channel, SignalBase s, int refreshTime, int displayAddress);
    public abstract void WriteSignals(StringBuilder sb);

    public DataRequestBase(IoConfig parent, DeviceType ID)
        : base(parent, ID)
    {
        analogList = new List<AnalogSignal7>();
        digitalList = new List<DigitalSignal>();
    }

    #region Interface IDataSource Members

    public override bool IsDataRequest
    {
        get
        {
            return true;
        }
    }

    /// <summary>
    /// The five width fractions add up to 1.0 (0.06 + 0.4 + 0.1 + 0.1 + 0.34).
    /// </summary>
    public override ColumnDescriptor[] GetAnalogColumns(LinkDirection direction)
    {
        ColumnDescriptor[] columns = null;

        columns = new ColumnDescriptor[5];
        columns[0] = new ColumnDescriptor("RequestSignalId", "ID", EditorKind.ReadOnlyTextEdit, 0.06f);
        columns[1] = new ColumnDescriptor("Symbol", "Symbol", EditorKind.ReadOnlyTextEdit, 0.4f);
        columns[2] = new ColumnDescriptor("Address", "Address", EditorKind.ReadOnlyTextEdit, 0.1f);
        columns[3] = new ColumnDescriptor("RefreshTime", "UpdateTime", EditorKind.ReadOnlyTextEdit, 0.1f);
        columns[4] = new ColumnDescriptor("DataValue", "CurrentValue", EditorKind.ReadOnlyTextEdit, 0.34f);

        return columns;
    }
    /// <summary>
    /// Adds a BitNr column; the six widths again add up to 1.0.
    /// </summary>
    public override ColumnDescriptor[] GetDigitalColumns(LinkDirection direction)
    {
        ColumnDescriptor[] columns = null;

        columns = new ColumnDescriptor[6];
        columns[0] = new ColumnDescriptor("RequestSignalId", "ID", EditorKind.ReadOnlyTextEdit, 0.06f);
        columns[1] = new ColumnDescriptor("Symbol", "Symbol", EditorKind.ReadOnlyTextEdit, 0.36f);
        columns[2] = new ColumnDescriptor("Address", "Address", EditorKind.ReadOnlyTextEdit, 0.1f);
        columns[3] = new ColumnDescriptor("BitNr", "BitNr", EditorKind.ReadOnlyTextEdit, 0.08f);
        columns[4] = new ColumnDescriptor("RefreshTime", "UpdateTime", EditorKind.ReadOnlyTextEdit, 0.1f);
        columns[5] = new ColumnDescriptor("DataValue", "CurrentValue", EditorKind.ReadOnlyTextEdit, 0.3f);

        return columns;
    }

    /// <summary>
    /// The lists are copied into the link first, so the minimum search, the saved counts and
    /// subclass overrides all see the current signals. Inactive signals are ignored, and 10000000
    /// stays as the result when no signal is active. For example, active analog timebases 20 and 5
    /// plus an active digital 10 give Timebase 5.
    /// </summary>
    public virtual void UpdateTimebase()
    {
        links[0].Analog = analogList.ToArray();
        links[0].Digital = digitalList.ToArray();

        // min timebase for future connect analog
        int minTimebase = 10000000;

        SignalBase[] sigList = null;
        // Pass 0 scans the analog array and pass 1 the digital array, both through the common
        // SignalBase element type.
        for (int t = 0; t < 2; t++)
        {
            if (t == 0)
                sigList = links[0].Analog;
            else
                sigList = links[0].Digital;
            foreach (SignalBase cur in sigList)
            {
                if (cur.Active && cur.Timebase < minTimebase)
                    minTimebase = cur.Timebase;
            }
        }

        Timebase = minTimebase;
    }

    /// <summary>
    /// Returns the live list, not a copy; entries added here skip the capacity checks of
    /// TryAddSignal and reach the link only on the next UpdateTimebase.
    /// </summary>
    public virtual List<AnalogSignal7> AnalogList
    {
        get
        {
            return this.analogList;
        }
    }

    public virtual List<DigitalSignal> DigitalList
    {
        get
        {
            return this.digitalList;
        }
    }

    #endregion

    #region Overrides

    /// <summary>
    /// Starts with one primary link holding empty arrays, so the Length reads in SaveToXml and
    /// LoadFromXml work before any signal exists.
    /// </summary>
    protected override void CreateLinks()
    {
        this.links = new SignalLink[1];
        this.links[0] = new SignalLink(this, string.Empty, LinkDirection.Primary);
        this.links[0].Analog = new AnalogSignal7[0];
        this.links[0].Digital = new DigitalSignal[0];
    }

    #region Save/Load Modul Settings

    /// <summary>
    /// The base call always gets false for sensor calibration; when it is requested, this class
    /// appends the SME data itself after the two count elements.
    /// </summary>
    protected override XmlElement SaveToXml(XmlDocument xmlDoc, bool writeIDs, bool includesensorcalibration)
    {
        XmlElement retVal = null;

        retVal = base.SaveToXml(xmlDoc, writeIDs, false);

        // The counts are the link array lengths, which match the lists only as of the last
        // UpdateTimebase.
        XmlHelper.AddElement(retVal, "NrAnalogSignals", links[0].Analog.Length);
        XmlHelper.AddElement(retVal, "NrDigitalSignals", links[0].Digital.Length);

        if (includesensorcalibration)
            this.AppendSME(xmlDoc, writeIDs, retVal);

        return retVal;
    }

    /// <summary>
    /// Resizing comes before base.LoadFromXml, so the link arrays already have the stored sizes
    /// when the base loads the remaining settings; a missing count element keeps the current
    /// length.
    /// </summary>
    protected override void LoadFromXml(XmlNode node, int application, bool loadDisplay, bool readIDs)
    {
        int analogCount = XmlHelper.LoadElementInt(node, "NrAnalogSignals", links[0].Analog.Length);
        ResizeAnalogSignals(0, analogCount);

        int digitalCount = XmlHelper.LoadElementInt(node, "NrDigitalSignals", links[0].Digital.Length);
        ResizeDigitalSignals(0, digitalCount);

        base.LoadFromXml(node, application, loadDisplay, readIDs);
    }

    #endregion

    #endregion
}

[Serializable()]
public partial class RfmDataRequest : DataRequestBase
{
    /// <summary>
    /// One entry per distinct offset and size; FindRange keeps the entries from overlapping.
    /// </summary>
    protected List<DataRange> ranges; // for XPro Adv on RFM

    #region derived

    public RfmDataRequest(IoConfig parent)
        : base(parent, DeviceType.XPAdvRfmData)
    {
        ranges = new List<DataRange>();
    }

    /// <summary>
    /// An exact offset and size match returns the existing range, so its slot counters continue
    /// across calls. Any overlap throws: the three tests catch a start inside, an end inside, or a
    /// new block that encloses an old one. With a range at 100 of size 16, a request at 108 of size
    /// 8 throws, while one at 116 of size 8 becomes a new range.
    /// </summary>
    protected DataRange FindRange(int offset, int size)
    {
        DataRange curRange = null;
        DataRange newRange = null;

        // for XPro Adv data on RFM: find range to write to or make a new one
        for (int i = 0; i < ranges.Count; i++)
        {
            curRange = ranges[i];
            if (curRange.Offset == offset && curRange.Size == size)
                return curRange;
            else if ((offset >= curRange.Offset && offset < curRange.Offset + curRange.Size)
                || (offset + size > curRange.Offset && offset + size <= curRange.Offset + curRange.Size)
                || (offset <= curRange.Offset && offset + size >= curRange.Offset + curRange.Size)
                )
            {
                // overlapping
                // not supported for rfm
                qualeliaLogger.Log(Level.Debug, "Partially overlapping data ranges are not supported on reflective memory for X-Pact request");
                throw new ConfigException("XPAdvErrorRfmPartialOverlap");
            }
        }

        // no fitting range found - make a new one
        newRange = new DataRange(offset, size);
        ranges.Add(newRange);
        return newRange;
    }
    [Serializable()]
    protected class DataRange
    {
        public int Offset;
        public int Size;

        protected int curAnalogOffset;
        protected int curDigitalOffset;
        protected int curBitNr;
        protected int curCpuId;
        protected string curResName;

        /// <summary>
        /// The analog cursor starts at the range start and the digital cursor one past its end;
        /// curBitNr 31 forces the first digital request to claim a fresh word.
        /// </summary>
        public DataRange(int offset, int size)
        {
            this.Offset = offset;
            this.Size = size;

            curAnalogOffset = offset;
            curDigitalOffset = offset + size;
            curBitNr = 31;
            curCpuId = 0;
            curResName = String.Empty;
        }

        /// <summary>
        /// Hands out 4-byte slots upward and returns -1 once the analog cursor reaches the digital
        /// cursor. For a range at 100 of size 8 with no digitals, the calls return 100, 104, then
        /// -1.
        /// </summary>
        public int NextAnalogOffset()
        {
            int retVal; // analog Offset
            if (curAnalogOffset < curDigitalOffset)
            {
                // next offset
                curAnalogOffset += 4;
                retVal = curAnalogOffset - 4;
            }
            else
            {
                // no more free slots
                retVal = -1;
            }

            return retVal;
        }

        /// <summary>
        /// Packs up to 32 bits into one word while cpuId and driver match the previous call;
        /// otherwise the next word 4 bytes lower is taken, starting at bit 0. For a range at 100 of
        /// size 8, the first call gives 104 with bit 0, a repeat with the same CPU and driver gives
        /// 104 with bit 1, a new CPU gives 100 with bit 0, and a further new CPU gives -1.
        /// </summary>
        public int NextDigitalOffset(int cpuId, string driver, ref int bitNr)
        {
            int retVal;
            if (cpuId == curCpuId && driver == curResName && curBitNr < 31)
            {
                // count up bit
                curBitNr++;
                bitNr = curBitNr;
                retVal = curDigitalOffset; // digital Offset!
            }
            else
            {
                // next byte must be used
                curDigitalOffset -= 4;
                // Equality is allowed, because the word at the analog cursor has not been handed
                // out yet.
                if (curDigitalOffset >= curAnalogOffset)
                {
                    curBitNr = 0;
                    curCpuId = cpuId;
                    curResName = driver;
                    bitNr = 0;
                    retVal = curDigitalOffset; // digital Offset!
                }
                else
                {
                    // no more free slots
                    retVal = -1;
                }
            }

            return retVal;
        }
    }
    #endregion
}

[Serializable()]
public partial class Sm128DataRequest : DataRequestBase
{
    public Sm128DataRequest(IoConfig parent)
        : base(parent, DeviceType.XPAdvSM128Data)
    {
    }

    #region derived


    /// <summary>
    /// SM128 shows no Address or BitNr columns; the widths still add up to 1.0.
    /// </summary>
    public override ColumnDescriptor[] GetAnalogColumns(LinkDirection direction)
    {
        ColumnDescriptor[] columns = null;

        columns = new ColumnDescriptor[4];
        columns[0] = new ColumnDescriptor("RequestSignalId", "ID", EditorKind.ReadOnlyTextEdit, 0.06f);
        columns[1] = new ColumnDescriptor("Symbol", "Symbol", EditorKind.ReadOnlyTextEdit, 0.44f);
        columns[2] = new ColumnDescriptor("RefreshTime", "UpdateTime", EditorKind.ReadOnlyTextEdit, 0.1f);
        columns[3] = new ColumnDescriptor("DataValue", "CurrentValue", EditorKind.ReadOnlyTextEdit, 0.4f);

        return columns;
    }
    public override ColumnDescriptor[] GetDigitalColumns(LinkDirection direction)
    {
        ColumnDescriptor[] columns = null;

        columns = new ColumnDescriptor[4];
        columns[0] = new ColumnDescriptor("RequestSignalId", "ID", EditorKind.ReadOnlyTextEdit, 0.06f);
        columns[1] = new ColumnDescriptor("Symbol", "Symbol", EditorKind.ReadOnlyTextEdit, 0.46f);
        columns[2] = new ColumnDescriptor("RefreshTime", "UpdateTime", EditorKind.ReadOnlyTextEdit, 0.1f);
        columns[3] = new ColumnDescriptor("DataValue", "CurrentValue", EditorKind.ReadOnlyTextEdit, 0.38f);

        return columns;
    }
    /// <summary>
    /// The offset is the list count before the add, so signals are numbered 0 to 63 in the order
    /// they are added; digital signals always get mask 1.
    /// </summary>
    public override bool TryAddSignal(int channel, SignalBase s, int refreshTime, int displayAddress)
    {
        XPAdvDigitalSignal digitalSig = null;
        XPAdvAnalogSignal analogSig = null;
        bool retVal;
        DigitalSignal digSig = null;
        AnalogSignal7 anaSig = null;
        int offset;
        if (s.Digital)
        {
            digitalSig = s as XPAdvDigitalSignal;
            if (this.digitalList.Count >= 64)
                retVal = false; // no space in list
            else
            {
                offset = this.digitalList.Count;
                digitalSig.offset = offset;
                digitalSig.mask = 1;

                digSig = new DigitalSignal(this.links[0], offset, digitalSig);
                this.digitalList.Add(digSig);
                retVal = true;
            }
        }
        else
        {
            analogSig = s as XPAdvAnalogSignal;
            if (this.analogList.Count >= 64)
                retVal = false; // no space in list
            else
            {
                offset = this.analogList.Count;
                analogSig.offset = offset;

                anaSig = new AnalogSignal7(this.links[0], offset, analogSig);
                this.analogList.Add(anaSig);
                retVal = true;
            }
        }
        return retVal;
    }

    /// <summary>
    /// Offsets are recalculated only after the base has copied the lists into the link and set the
    /// timebase.
    /// </summary>
    public override void UpdateTimebase()
    {
        base.UpdateTimebase();
        //recalc the offsets
        this.RecalcOffsets();
    }

    #endregion
    #region Overrides

    /// <summary>
    /// Uses a FobLinkModule in Real mode as the single primary link, again with empty arrays at the
    /// start.
    /// </summary>
    protected override void CreateLinks()
    {
        this.links = new FobLinkModule[1];
        FobLinkModule link0 = new FobLinkModule(this, string.Empty, LinkDirection.Primary);

        link0.linkMode = FobLinkModeEnum.Real;
        this.links[0] = link0;
        this.links[0].Analog = new AnalogSignal7[0];
        this.links[0].Digital = new DigitalSignal[0];
    }
    #endregion
}
