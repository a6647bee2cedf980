/*
 * Defines the analog and digital signal types of HPCi modules, which add a symbol, a logical
 * address, an error code and a data-interface index to their base signal classes. Setting the
 * symbol turns the signal on when the symbol is non-empty and off when it is empty, and renames
 * the signal while its name still matches the previous symbol. LoadFromSignal and
 * LoadDigitalFromSignal copy the symbol, the address and the comments from a CHPCiSignal, and also
 * copy scaling or lite-signal offset and bit data when the source has them. Both types save and
 * load the base element first and the HPCi fields after it, and SerializeSettings exchanges slots
 * 111 and 116 before handing off to the base.
 */
using System;
using System.Xml;


using qualelia;
using qualelia.Utility;
using qualelia.IoConfiguration;

[Serializable]
public class HPCiAnalogSignal : ScaledSignal, IHpciSignal
{
    /// <summary>
    /// Stored directly by LoadXml, which bypasses the HPCiSymbol setter, so loading from XML
    /// changes neither the name nor Active.
    /// </summary>
    protected string hpciSymbol;
    protected int errorCode;
    protected int dataItfIndex;
    /// <summary>
    /// Set only from a reference signal or from XML; no public setter exists.
    /// </summary>
    protected uint logicalAddress;

    public HPCiAnalogSignal(SignalLink pSL, int pNum) : base(pSL, pNum)
    {
        hpciSymbol = string.Empty;
        logicalAddress = 0;
        errorCode = 0;
        // A fresh signal has no symbol, so it starts inactive. The setter applies the same rule
        // later.
        Active = false;
    }

    public virtual string HPCiSymbol
    {
        get
        {
            return hpciSymbol;
        }
        set
        {
            // The name follows the symbol only while it equals the old symbol or is empty.
            // Example: name "A.B" with old symbol "A.B", set to "A.C", gives the name "A.C". A
            // name the user typed, such as "Pump", is kept.
            string oldVal = hpciSymbol;
            // A null value becomes empty, so the symbol is never null and its Length check below
            // is always valid.
            hpciSymbol = value ?? string.Empty; //null test
            if (String.Compare(name, oldVal) == 0 || name.Length == 0)
                name = hpciSymbol;
            Active = hpciSymbol.Length > 0 ? true : false;
        }
    }

    public virtual uint LogicalAddress
    {
        get
        {
            return logicalAddress;
        }
    }

    public int TimeClass { get; }

    public virtual int HPCiErrorCode
    {
        get
        {
            return errorCode;
        }
        set
        {
            errorCode = value;
        }
    }

    public virtual int HPCiDataItfIndex
    {
        get
        {
            return dataItfIndex;
        }
        set
        {
            dataItfIndex = value;
        }
    }

    public virtual void LoadFromSignal(CHPCiSignal ReferenceSignal, bool bComment, bool bHPCiSymbol)
    {
        if (ReferenceSignal == null)
        {
            // Going through the setter deactivates the signal, and it also clears the name if the
            // name still mirrored the symbol.
            HPCiSymbol = string.Empty;
            type = IoDataType.Double;
        }
        else
        {
            // Assigned through the setter first so the name can follow the symbol. The Comment1
            // branch below may then overwrite that name.
            HPCiSymbol = ReferenceSignal.GetFullSymbolName();
            logicalAddress = ReferenceSignal.GetRequestAddress();
            this.type = ReferenceSignal.Type;
            if (bComment)
            {
                // With bHPCiSymbol set and a non-empty source comment, name and comment swap
                // roles: the source comment becomes the name, and the full symbol name is kept in
                // Comment1.
                if (bHPCiSymbol && ReferenceSignal.Comment1.Length > 0)
                {
                    this.name = ReferenceSignal.Comment1;
                    this.Comment1 = ReferenceSignal.GetFullSymbolName();
                }
                else
                    this.Comment1 = ReferenceSignal.Comment1;
                this.Comment2 = ReferenceSignal.Comment2;
            }

            // Unit, gain and offset are copied only when the source defines them. Otherwise the
            // current scaling stays.
            if (ReferenceSignal.AreOptionalParametersDefined)
            {
                string s = ReferenceSignal.Unit;
                this.unit = s;
                this.ScaleGain = ReferenceSignal.ScaleGain;
                this.ScaleOffset = ReferenceSignal.ScaleOffset;
            }

            if (ReferenceSignal.IsLiteSignal)
                offset = ReferenceSignal.cc100Offset;
            
        }
    }

    public override System.Xml.XmlElement CreateXmlElement(System.Xml.XmlDocument doc, bool bFullConfig)
    {
        XmlElement node = base.CreateXmlElement(doc, bFullConfig);
        XmlHelper.AddElement(node, "HPCiSymbol", HPCiSymbol);
        uint la = logicalAddress;
        XmlHelper.AddElement(node, "LogicalAddress", la.ToString());
        if (bFullConfig) XmlHelper.AddElement(node, "HPCiErrorCode", errorCode);
        return node;
    }

    public override void LoadXml(System.Xml.XmlNode node, int iVersion, bool bChecking)
    {
        base.LoadXml(node, iVersion, bChecking);
        // A missing element yields an empty symbol.
        hpciSymbol = XmlHelper.LoadElementString(node, "HPCiSymbol", string.Empty);
        try
        {
            // A missing element parses as "0". Text that cannot be parsed leaves the current
            // address, because the exception is caught.
            logicalAddress = uint.Parse(XmlHelper.LoadElementString(node, "LogicalAddress", "0"));
        }
        catch (Exception)
        {
        }
        // The error code is read only when checking, which matches CreateXmlElement writing it
        // only for a full config.
        if (bChecking)
        {
            errorCode = XmlHelper.LoadElementInt(node, "HPCiErrorCode", errorCode);
        }
    }

    internal override void SerializeSettings(bool bWriting, SignalSerializer helper)
    {
        // Slot 111 carries the symbol, passed with 1000. Slot 116 is exchanged with a local zero
        // bounded 0..31 that is dropped afterwards, so the analog signal occupies the same slots
        // as the digital one.
        helper.Exchange(bWriting, 111, ref hpciSymbol, hpciSymbol, 1000);
        int i = 0;
        helper.Exchange(bWriting, 116, ref i, i, 0, 31);
        base.SerializeSettings(bWriting, helper);
    }
}

[Serializable]
public class HPCiDigitalSignal : SignalBase, IHpciSignal
{
    /// <summary>
    /// Same HPCi fields and symbol rules as the analog type, on a base signal that has no scaling.
    /// </summary>
    protected string hpciSymbol;
    protected int errorCode;
    protected int dataItfIndex;
    protected uint logicalAddress;

    public HPCiDigitalSignal(SignalLink pSL, int pNum) : base(pSL, pNum)
    {
        hpciSymbol = string.Empty;
        logicalAddress = 0;
        errorCode = 0;
        Active = false;
    }

    public virtual string HPCiSymbol
    {
        get
        {
            return hpciSymbol;
        }
        set
        {
            string oldVal = hpciSymbol;
            hpciSymbol = value ?? string.Empty; //null test
            if (String.Compare(name, oldVal) == 0 || name.Length == 0)
                name = hpciSymbol;
            Active = hpciSymbol.Length > 0 ? true : false;
        }
    }

    public virtual uint LogicalAddress
    {
        get
        {
            return logicalAddress;
        }
    }

    public int TimeClass { get; }

    public virtual int HPCiErrorCode
    {
        get
        {
            return errorCode;
        }
        set
        {
            errorCode = value;
        }
    }

    public virtual int HPCiDataItfIndex
    {
        get
        {
            return dataItfIndex;
        }
        set
        {
            dataItfIndex = value;
        }
    }

	/// <summary>
	/// The bit number is derived from mask, and setting it replaces mask with a single bit: 3 gives
	/// 8. C# keeps only the low five bits of an int shift count, so 32 gives 1.
	/// </summary>
	public int BitNr
    {
        get
        {
            return this.FindLowestBitIndex();
        }
        set
        {
            mask = 1 << value;
        }
    }
    
    public virtual void LoadDigitalFromSignal(CHPCiSignal ReferenceSignal, bool bComment, bool bHPCiSymbol)
    {
        if (ReferenceSignal == null)
        {
            // The type is not reset here, unlike the analog version.
            HPCiSymbol = string.Empty;
        }
        else
        {
            HPCiSymbol = ReferenceSignal.GetFullSymbolName();
            logicalAddress = ReferenceSignal.GetRequestAddress();
            if (bComment)
            {
                if (bHPCiSymbol && ReferenceSignal.Comment1.Length > 0)
                {
                    this.name = ReferenceSignal.Comment1;
                    this.Comment1 = ReferenceSignal.GetFullSymbolName();
                }
                else
                    this.Comment1 = ReferenceSignal.Comment1;
                this.Comment2 = ReferenceSignal.Comment2;
            }
            if (ReferenceSignal.IsLiteSignal)
            {
                offset = ReferenceSignal.cc100Offset;
                // For an unsigned lite source, the bit selected by cc100BitNr replaces the mask,
                // for example bit 5 gives mask 32.
                if (ReferenceSignal.Type == IoDataType.UnsignedInteger)
                    mask = (1 << ReferenceSignal.cc100BitNr);
            }
        }
    }

    public override System.Xml.XmlElement CreateXmlElement(System.Xml.XmlDocument doc, bool bFullConfig)
    {
        XmlElement node = base.CreateXmlElement(doc, bFullConfig);
        XmlHelper.AddElement(node, "HPCiSymbol", hpciSymbol);
        uint la = logicalAddress;
        XmlHelper.AddElement(node, "LogicalAddress", la.ToString());
        if (bFullConfig) XmlHelper.AddElement(node, "HPCiErrorCode", errorCode);
        return node;
    }

    public override void LoadXml(System.Xml.XmlNode node, int iVersion, bool bChecking)
    {
        base.LoadXml(node, iVersion, bChecking);
        // Same loading rules as the analog type: a missing symbol becomes empty, a bad address is
        // ignored, and the error code is read only while checking.
        hpciSymbol = XmlHelper.LoadElementString(node, "HPCiSymbol", string.Empty);
        try
        {
            logicalAddress = uint.Parse(XmlHelper.LoadElementString(node, "LogicalAddress", "0"));
        }
        catch (Exception)
        {
        }
        if (bChecking)
        {
            errorCode = XmlHelper.LoadElementInt(node, "HPCiErrorCode", errorCode);
        }
    }

    internal override void SerializeSettings(bool bWriting, SignalSerializer helper)
    {
        helper.Exchange(bWriting, 111, ref hpciSymbol, hpciSymbol, 1000);
        // The current bit number goes out through slot 116, with 0..31 passed as its range.
        int i = this.BitNr;
        helper.Exchange(bWriting, 116, ref i, i, 0, 31);
        if (bWriting) this.BitNr = i;
        base.SerializeSettings(bWriting, helper);
    }
}
