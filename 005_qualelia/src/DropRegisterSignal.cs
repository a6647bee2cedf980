/*
 * A ranged signal addressed by a drop number and a register number. Both are clamped to fixed
 * ranges whenever they are set. They are saved to XML by name and exchanged through the numbered
 * settings serializer.
 */
using System;
using System.Xml;
using qualelia.Utility;
using System.Runtime.InteropServices;


[Serializable()]
public class DropRegisterSignal : RangedSignal {
    protected int dropNr;

    protected int regNr;

    public DropRegisterSignal(SignalLink link, int signalNr, int drop, int nr) : 
            base(link, signalNr) {
        this.DropNr = drop;
        this.RegisterNr = nr;
    }

    public int DropNr {
        get {
            return this.dropNr;
        }
        set {
            // Clamps into 0..55, e.g. 70 becomes 55 and -3 becomes 0.
            this.dropNr = Math.Max(0, Math.Min(value, 55));
        }
    }

    public int RegisterNr {
        get {
            return this.regNr;
        }
        set {
            // Clamps into 0..63, e.g. 64 becomes 63.
            this.regNr = Math.Max(0, Math.Min(value, 63));
        }
    }

    public override XmlElement CreateXmlElement(XmlDocument d, [MarshalAs(UnmanagedType.U1)] bool bCopy) {
        XmlElement node = null;
        node = base.CreateXmlElement(d, bCopy);
        XmlHelper.AddElement(node, "DropNr", this.dropNr);
        XmlHelper.AddElement(node, "RegisterNr", this.regNr);
        return node;
    }

    public override void LoadXml(XmlNode node, int version, [MarshalAs(UnmanagedType.U1)] bool bCopy) {
        base.LoadXml(node, version, bCopy);
        // Loading goes through the property setters, so out-of-range values in the file are
        // clamped as well.
        this.DropNr = XmlHelper.LoadElementInt(node, "DropNr", this.dropNr);
        this.RegisterNr = XmlHelper.LoadElementInt(node, "RegisterNr", this.regNr);
    }

    internal override void SerializeSettings(bool bRead, SignalSerializer serializer) {
        // Exchanges the backing fields directly, using keys 17 and 18 with the same bounds as the
        // setters.
        serializer.Exchange(bRead, 17, ref this.dropNr, this.dropNr, 0, 55);
        serializer.Exchange(bRead, 18, ref this.regNr, this.regNr, 0, 63);
        int nr = 0;
        serializer.Exchange(bRead, 19, ref nr, nr, 0, 15);
        base.SerializeSettings(bRead, serializer);
    }
}
