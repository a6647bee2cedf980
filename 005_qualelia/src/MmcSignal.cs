using qualelia.IoConfiguration;
using qualelia.Utility;
using System;
using System.Xml;

[Serializable]
//MmcSignalModule contains SignalLink contains MmcSignals
public class MmcSignal : ScaledSignal, ISymbolBinder
{

    #region Constructor
    public MmcSignal(SignalLink link, int idx) : base(link, idx)
    {
        this.symbol = String.Empty;
        this.Active = false;
    }
    #endregion Constructor

    #region public Properties

    /// <summary>
    /// Gets or sets the symbol string
    /// </summary>
    public virtual string Symbol
    {
        get
        {
            return this.symbol;
        }
        set
        {
            string oldsymbol = this.symbol;
            // If the symbol is null, then it means no valid symbol, so store empty string in it, else the specified value
            this.symbol = (value == null ? string.Empty : value);

            // When the symbol is changed, reset the name to the symbol only in case the name equals
            // the old symbol (the user didn't define a different signal name)
            if (String.Compare(this.name, oldsymbol) == 0)
            {
                string dummy = symbol;
                this.name = dummy;
            }

            // Change the checkbox after the symbol has been set.
            if (this.symbol.Length > 0)
                this.Active = true;
            else
                this.Active = false;
        }
    }

    /// <summary>
    /// Gets the startaddress.
    /// </summary>
    public virtual int MmcAddress
    {
        get
        {
            return this.mmcAddress;
        }
    }

    /// <summary>
    /// Gets the data size.
    /// </summary>
    public virtual int MmcDataSize
    {
        get
        {
            return SignalBase.Incr[(int)this.type];
        }
    }

    /// <summary>
    /// Gets and sets the error code (only valid while running)
    /// </summary>
    public virtual int ErrorCode
    {
        get
        {
            return this.errorCode;
        }
        set
        {
            this.errorCode = value;
        }
    }
    #endregion Public Properties

    #region Public functions
    /// <summary>
    /// Assigns the address location and type for this signal
    /// </summary>
    public virtual void Bind(MmcSymbol symbol, string sSymbol)
    {
        if (symbol == null)
        {
            this.Symbol = string.Empty;
            this.mmcAddress = 0;
            this.type = IoDataType.Int32;
        }
        else
        {
            this.Symbol = sSymbol;
            this.mmcAddress = symbol.GetAbsoluteAddress();
            this.type = SignalTypes.Types[symbol.Type].DataType;
        }
    }
    #endregion Public functions

    #region XML read/write
    public override System.Xml.XmlElement CreateXmlElement(System.Xml.XmlDocument doc, bool bMachines)
    {
        XmlElement
            elem = null;
        
        elem = base.CreateXmlElement(doc, bMachines);

        XmlHelper.AddElement(elem, "Symbol", this.Symbol);

        if (bMachines)
        {
            XmlHelper.AddElement(elem, "ErrorCode", this.errorCode);
        }

        XmlElement
            ret = elem;

        return (ret);
    }

    public override void LoadXml(XmlNode node, int version, bool bMachines)
    {
        base.LoadXml(node, version, bMachines);

        this.symbol = XmlHelper.LoadElementString(node, "Symbol", String.Empty);
        if (bMachines)
        {
            this.errorCode = XmlHelper.LoadElementInt(node, "ErrorCode", this.errorCode);
        }
    }
    #endregion

    internal override void SerializeSettings(bool isValid, SignalSerializer serializer)
    {
        serializer.Exchange(isValid, 111, ref this.symbol, this.symbol, 1000);

        base.SerializeSettings(isValid, serializer);
    }

    #region protected
    protected string symbol;          //CPU symbol
    protected int mmcAddress;          //CPU symbol address
    protected int errorCode;          //request error code
    #endregion


}
