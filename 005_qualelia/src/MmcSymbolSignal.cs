/*
 * Holds a memory card symbol name together with the absolute address and size that Bind resolves
 * for it, plus the last error code. Setting the symbol activates the signal only when the name is
 * non-empty. The symbol is saved both to XML and to the settings serializer.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using System.Net.Sockets;

using qualelia.Utility;
using qualelia.IoConfiguration;

#region MmcSymbolSignal

/// <summary>
/// a symbol with memorycard data
/// </summary>
[Serializable]
public class MmcSymbolSignal : SignalBase, ISymbolBinder
{
    public MmcSymbolSignal(SignalLink parent, int i) :
        base(parent, i)
    {
        symbol = String.Empty;
        Active = false;
    }

    protected string symbol;
    public virtual string Symbol
    {
        get
        {
            return symbol;
        }
        set
        {
            string old = symbol;
            symbol = (value == null) ? String.Empty : value;

            // The signal name follows the symbol only while it still equals the previous symbol,
            // so a name the user has changed is kept.
            if (String.Compare(name, old) == 0)
                name = symbol;

            Active = (symbol.Length > 0);
        }
    }

    protected int mmcAddress;
    public virtual int MmcAddress
    {
        get
        {
            return mmcAddress;
        }
    }

    protected int mmcDataSize;
    public virtual int MmcDataSize
    {
        get
        {
            return mmcDataSize;
        }
    }

    protected int errorCode;
    public virtual int ErrorCode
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

    /// <summary>
    /// when changes - update
    /// </summary>
    /// <param name="s"></param>
    /// <param name="symb"></param>
    public virtual void Bind(MmcSymbol s, string symb)
    {
        // A null symbol clears the name, address and size. Otherwise Symbol is assigned through
        // its setter, so the name and Active are updated too.
        if (s == null)
        {
            Symbol = String.Empty;
            mmcAddress = 0;
            mmcDataSize = 0;
            return;
        }
        Symbol = symb;
        mmcAddress = s.GetAbsoluteAddress();
        mmcDataSize = s.Size;
    }


    public override XmlElement CreateXmlElement(XmlDocument doc, bool forExport)
    {
        XmlElement module;

        module = base.CreateXmlElement(doc, forExport);

        XmlHelper.AddElement(module, "Symbol", Symbol);
        // The error code is written and read only in export mode.
        if (forExport)
            XmlHelper.AddElement(module, "ErrorCode", errorCode);

        return module;
    }

    public override void LoadXml(XmlNode node, int version, bool forExport)
    {
        base.LoadXml(node, version, forExport);

        // Assigns the field directly, bypassing the setter, so the name and Active are not changed
        // here.
        symbol = XmlHelper.LoadElementString(node, "Symbol", String.Empty);
        if (forExport)
            errorCode = XmlHelper.LoadElementInt(node, "ErrorCode", errorCode);
    }

    internal override void SerializeSettings(bool serialize, SignalSerializer serializer)
    {
        // The symbol is exchanged before the base settings; reading and writing must keep this
        // order.
        serializer.Exchange(serialize, 111, ref symbol, symbol, 1000);
        base.SerializeSettings(serialize, serializer);
    }


}
#endregion
