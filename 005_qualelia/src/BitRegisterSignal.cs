/*
 * Defines signals addressed by drop, register and bit, and a PC-link signal addressed by a symbol
 * name. Each address part is clamped in its setter: drop 0–55, register 0–63, bit 0–15.
 * BitRegisterSignal derives its bit mask from the bit number. Both signal classes save their
 * address to XML and load it back, and also exchange it through SignalSerializer.Exchange in
 * SerializeSettings, each time together with the base class. ConnectorSubSignal splits a flat
 * signal number into a base number and a sub-signal index, sixteen per base.
 */
using System;
using System.Xml;
using qualelia.Utility;
using System.Runtime.InteropServices;


[Serializable()]
public class BitRegisterSignal : SignalBase {
    protected int dropNr;

    protected int regNr;

    protected int bitNr;

    /// <summary>
    /// Assigning through the properties clamps the arguments, so drop 60 becomes 55, and bitNr -3
    /// becomes 0 with mask 1.
    /// </summary>
    public BitRegisterSignal(SignalLink link, int signalNr, int drop, int nr, int bitNr) : 
            base(link, signalNr) {
        this.DropNr = drop;
        this.RegisterNr = nr;
        this.BitNr = bitNr;
    }

    public virtual int DropNr {
        get {
            return this.dropNr;
        }
        set {
            this.dropNr = Math.Max(0, Math.Min(value, 55));
        }
    }

    public virtual int RegisterNr {
        get {
            return this.regNr;
        }
        set {
            this.regNr = Math.Max(0, Math.Min(value, 63));
        }
    }

    public int BitNr {
        get {
            return this.bitNr;
        }
        set {
            this.bitNr = Math.Max(0, Math.Min(value, 15));
            // Keeps mask in step with the clamped bit, so bit 15 gives 0x8000.
            this.mask = (1 << this.bitNr);
        }
    }

    public override XmlElement CreateXmlElement(XmlDocument d, [MarshalAs(UnmanagedType.U1)] bool bCopy) {
        XmlElement res = null;
        res = base.CreateXmlElement(d, bCopy);
        XmlHelper.AddElement(res, "DropNr", this.DropNr);
        XmlHelper.AddElement(res, "RegisterNr", this.RegisterNr);
        XmlHelper.AddElement(res, "BitNr", this.bitNr);
        return res;
    }

    public override void LoadXml(XmlNode node, int version, [MarshalAs(UnmanagedType.U1)] bool bCopy) {
        base.LoadXml(node, version, bCopy);
        this.DropNr = XmlHelper.LoadElementInt(node, "DropNr", this.DropNr);
        this.RegisterNr = XmlHelper.LoadElementInt(node, "RegisterNr", this.RegisterNr);
        // The current bit number is the default, so a missing BitNr element keeps it, and the
        // setter still refreshes mask.
        int bNr = this.bitNr;
        this.BitNr = XmlHelper.LoadElementInt(node, "BitNr", bNr);
    }

    internal override void SerializeSettings(bool bRead, SignalSerializer serializer) {
        serializer.Exchange(bRead, 17, ref this.dropNr, this.dropNr, 0, 55);
        serializer.Exchange(bRead, 18, ref this.regNr, this.regNr, 0, 63);
        serializer.Exchange(bRead, 19, ref this.bitNr, this.bitNr, 0, 15);
        // Exchange fills bitNr directly without the BitNr setter, so mask is rebuilt here.
        this.mask = 1 << this.bitNr;
        base.SerializeSettings(bRead, serializer);
    }
}

[Serializable()]
public class ConnectorSubSignal : BitRegisterSignal, ILabeled
{
	/// <summary>
	/// A signalNr of 37 goes to the base as 2 (37 / 16) and is kept as sub-signal 5 (37 % 16).
	/// </summary>
	public ConnectorSubSignal(SignalLink link, int signalNr, int drop, int nr, int bitNr) : 
			base(link, signalNr / 16, drop, nr, bitNr)
	{
		this.signalId.IsSubSignal = true;
		this.signalId.SubSignalNr = (uint)(signalNr % 16);
	}

	public virtual string ConnectorName
	{
		get;
	}

	public string ConnectorNameColumn
	{
		get
		{
			string tmp;
			uint nr = this.signalId.SignalNr;
			// The number is padded to two digits and followed by the name, so 3 and "X1" give "03.
			// X1".
			tmp = string.Format("{0}. {1}", nr.ToString("d2"), this.ConnectorName);
			return tmp;
		}
	}
}

[Serializable()]
public class PcLinkSymbolSignal : ScaledSignal, IBindingBase {
    
    protected int dropNr;

    protected int regNr;

    protected string symbol;

    public PcLinkSymbolSignal(SignalLink link, int signalNr) : 
            base(link, signalNr) {
        this.Symbol = string.Empty;
        this.type = IoDataType.INT;
        this.dropNr = 1;
    }

    public virtual int DropNr {
        get {
            return this.dropNr;
        }
        set {
            this.dropNr = Math.Max(0, Math.Min(value, 55));
        }
    }

    public virtual int RegisterNr {
        get {
            return this.regNr;
        }
        set {
            this.regNr = Math.Max(0, Math.Min(value, 63));
        }
    }

    public virtual string Symbol {
        get {
            return this.symbol;
        }
        set {
            string oldsymbol = null;
            oldsymbol = this.symbol;
            // A null value is stored as an empty string, so the Length checks below never see
            // null.
            if ((value == null)) {
                this.symbol = string.Empty;
            }
            else {
                this.symbol = value;
            }
            // If the name still equals the old symbol, the name follows the new symbol; a name
            // changed to something else is left alone.
            if ((string.Compare(this.name, oldsymbol) == 0)) {
                string tmp = this.symbol;
                this.name = tmp;
            }
            // The signal is active only while it has a symbol, and clearing the symbol also clears
            // Comment1.
            byte isActive = this.symbol.Length > 0 ? (byte)1 : (byte)0;
            this.Active = ((isActive
                        != 0) 
                        != false);
            if ((this.symbol.Length == 0)) {
                this.Comment1 = string.Empty;
            }
        }
    }

    public void LoadFromPcLinkSymbol(qualelia.IoConfiguration.CPcLinkSymbol symboleTemp) {
        // Symbol is set first, so any clearing of Comment1 by its setter happens before the
        // description is copied in.
        this.Symbol = symboleTemp.Name;
        this.Comment1 = symboleTemp.Description;
        this.type = symboleTemp.DType;
        this.DropNr = symboleTemp.DropNr;
        this.RegisterNr = symboleTemp.RegisterNr;
    }

    public override XmlElement CreateXmlElement(XmlDocument d, [MarshalAs(UnmanagedType.U1)] bool bCopy) {
        XmlElement res = null;
        res = base.CreateXmlElement(d, bCopy);
        XmlHelper.AddElement(res, "DropNr", this.DropNr);
        XmlHelper.AddElement(res, "RegisterNr", this.RegisterNr);
        XmlHelper.AddElement(res, "Symbol", this.Symbol);
        return res;
    }

    public override void LoadXml(XmlNode node, int version, [MarshalAs(UnmanagedType.U1)] bool bCopy) {
        // Its own elements are read before base.LoadXml, the reverse of BitRegisterSignal, so the
        // base load runs after the Symbol setter's changes to name, Active and Comment1.
        this.DropNr = XmlHelper.LoadElementInt(node, "DropNr", this.DropNr);
        this.RegisterNr = XmlHelper.LoadElementInt(node, "RegisterNr", this.RegisterNr);
        this.Symbol = XmlHelper.LoadElementString(node, "Symbol", this.Symbol);
        base.LoadXml(node, version, bCopy);
    }

    internal override void SerializeSettings(bool bRead, SignalSerializer serializer) {
        serializer.Exchange(bRead, 20, ref this.symbol, this.symbol, 1000);
        serializer.Exchange(bRead, 17, ref this.dropNr, this.dropNr, 0, 55);
        serializer.Exchange(bRead, 18, ref this.regNr, this.regNr, 0, 63);
        int nr = 0;
        serializer.Exchange(bRead, 19, ref nr, nr, 0, 15);
        int iType = ((int)(this.type));
        // The type travels as an int index into this list and is cast back to IoDataType only when
        // reading.
        serializer.Exchange(bRead, 102, ref iType, iType, "BOOL;INT;FLOAT;DWORD;BYTE;WORD;DINT");
        if (bRead) {
            this.type = ((IoDataType)(iType));
        }
        base.SerializeSettings(bRead, serializer);
    }
}
