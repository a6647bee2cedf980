/*
 * Analog signal that keeps its address as a relative offset in its own field. It adds that offset
 * to the XML element and reads it back after the base class has loaded its part. In the binary
 * settings it writes, after the base data, the offset under key 101, the raw data type string
 * under 102 and a placeholder bit number under 103, so the record carries the same keys as the
 * digital signals.
 */
using System;
using System.Xml;
using qualelia;
using qualelia.Utility;

[Serializable]
public class AnalogSignal4 : AnalogChannel2
{
	//Address of the signal, usually something like DB5.DBW4 (hard configuration) reprsented as offset 4
	protected int relOffset;

	//constructor
	public AnalogSignal4(SignalLink parent, int index, int offset_, IoDataType dataType_)
		: base(parent, index, offset_, dataType_)

	{
	}

    public AnalogSignal4(SignalLink parent, int index)
        : base(parent, index)
    {
    }

    #region access properties

    public override int Address
    {
        get { return relOffset; }
        set
        {
            //do not check more
            if (value < 0) value = 0;
            // A negative input is clamped, so setting -4 stores 0; no upper bound is checked here,
            // unlike the 0 to Int32.MaxValue range used when serializing.
            this.relOffset = value;
        }
    }
    #endregion

    public override System.Xml.XmlElement CreateXmlElement(XmlDocument doc, bool includeForwarding)
    {
        XmlElement elem = null;

        elem = base.CreateXmlElement(doc, includeForwarding);

        //append relative offset
        XmlHelper.AddElement(elem, "Address", this.Address);
        return elem;
    }

    //init data signal from xml node
    public override void LoadXml(XmlNode node, int defaultDataSize, bool includeForwarding)
    {
        // The base loads first; the Address lookup then falls back to the current Address, so a
        // missing element leaves the offset unchanged.
        base.LoadXml(node, defaultDataSize, includeForwarding);

        //offset
        this.Address = XmlHelper.LoadElementInt(node, "Address", Address);
    }

    internal override void SerializeSettings(bool read, SignalSerializer bs)
    {
        //by default serialize base first, then our own
        base.SerializeSettings(read, bs);

        //offset, max non-database range
        bs.Exchange(read, 101, ref relOffset, this.relOffset, 0, Int32.MaxValue);

        //datatype string
        string dType = this.RawDataTypeString;
        //dummy bitnr
        int bitNr = 0;
        bs.Exchange(read, 102, ref dType, RawDataTypeString, 100);
        // The data type is only assigned back on read; on write dType just carries the current
        // string out.
        if (read) this.RawDataTypeString = dType;
        // The bit value read here lands in a local and is dropped, and zero is always written.
        bs.Exchange(read, 103, ref bitNr, 0, 0, 31);
    }
}
