/*
 * A bit-register signal bound to a named symbol. Setting the symbol turns null into empty and
 * keeps the name in step when it still matched the old symbol. It also activates the signal only
 * when the symbol is non-empty. LoadFromPcLinkSymbol copies a symbol's name, description and
 * drop/register/bit address in one call, and the symbol is also persisted to XML and through the
 * settings serializer.
 */
using System;
using System.Xml;
using qualelia.Utility;
using System.Runtime.InteropServices;


[Serializable()]
public class PcLinkBitSignal : BitRegisterSignal, IBindingBase {
    
    protected string symbol;

    public PcLinkBitSignal(SignalLink link, int signalNr) : 
            base(link, signalNr, 0, 0, 0) {
        this.Symbol = string.Empty;
    }

    public virtual string Symbol {
        get {
            return this.symbol;
        }
        set {
            string oldsymbol = null;
            oldsymbol = this.symbol;
            if ((value == null)) {
                this.symbol = string.Empty;
            }
            else {
                this.symbol = value;
            }
            // If the name still equalled the previous symbol, it follows the new one. For example,
            // name "A" with symbol "A" changed to "B" becomes "B", but a name edited independently
            // is kept.
            if ((string.Compare(this.name, oldsymbol) == 0)) {
                string tmp = this.symbol;
                this.name = tmp;
            }
            // Active is true exactly when the symbol has at least one character.
            byte isActive = this.symbol.Length > 0 ? (byte)1 : (byte)0;
            this.Active = ((isActive
                        != 0) 
                        != false);
        }
    }

    public void LoadFromPcLinkSymbol(qualelia.IoConfiguration.CPcLinkSymbol symbol) {
        this.Symbol = symbol.Name;
        this.Comment1 = symbol.Description;
        this.DropNr = symbol.DropNr;
        this.RegisterNr = symbol.RegisterNr;
        this.BitNr = symbol.BitNr;
    }

    public override XmlElement CreateXmlElement(XmlDocument d, [MarshalAs(UnmanagedType.U1)] bool bCopy) {
        XmlElement res = null;
        res = base.CreateXmlElement(d, bCopy);
        XmlHelper.AddElement(res, "Symbol", this.Symbol);
        return res;
    }

    public override void LoadXml(XmlNode node, int version, [MarshalAs(UnmanagedType.U1)] bool bCopy) {
        // The symbol is read before the base state. Any fields the base load then restores
        // override what the Symbol setter just set.
        this.Symbol = XmlHelper.LoadElementString(node, "Symbol", this.Symbol);
        base.LoadXml(node, version, bCopy);
    }

    internal override void SerializeSettings(bool bRead, SignalSerializer serializer) {
        serializer.Exchange(bRead, 20, ref this.symbol, this.symbol, 1000);
        // The data type is exchanged as an int index into the listed type choices, and written
        // back to the enum only when reading.
        int iType = ((int)(this.type));
        serializer.Exchange(bRead, 102, ref iType, iType, "BOOL;INT;FLOAT;DWORD;BYTE;WORD;DINT");
        if (bRead) {
            this.type = ((IoDataType)(iType));
        }
        base.SerializeSettings(bRead, serializer);
    }
}
