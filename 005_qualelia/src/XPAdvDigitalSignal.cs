using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Xml;

using qualelia;
using qualelia.Utility;
using qualelia.IoConfiguration;

/// <summary>
/// XPAdvDigitalSignal
/// </summary>
[Serializable]
public class XPAdvDigitalSignal : SignalBase, ISignal
{
	/// ##### Dim #####
	#region ##### Dim #####

	#region members

	// Symbol
	protected string symbol;

    // result code of link fault during subscribe and select
    protected int errorCode;

    /// <summary>
    /// qualeliaDataItf index for XPAdv variable
    /// </summary>
    protected int dataItfIndex;

    /// <summary>
    /// XPAdv variable type
    /// </summary>
    protected int xpType;

    /// <summary>
    /// XPAdv variable episode number
    /// </summary>
    protected int xpEpNr;

    /// <summary>
    /// XPAdv variable offset
    /// </summary>
    protected int xpOffset;

    /// <summary>
    /// XPAdv variable referring to global variable?
    /// </summary>
    protected bool xpGlobVar;

    /// <summary>
    /// hardware resource to be used for this signal
    /// </summary>
    protected string resName;

	#endregion members

	#endregion Dim

	/// #### construction/destruction ####
	#region #### construction/destruction ####
	
	/// <summary>
	/// constructor
	/// </summary>
	/// <param name="parent"></param>
	/// <param name="index"></param>
    public XPAdvDigitalSignal(SignalLink parent, int index)
        : base(parent, index)
    {
		// init
		this.symbol          = String.Empty; 
        this.errorCode       = 0;
		this.Active          = false;

    } // constructor
    
    #endregion #### construction/destruction ####

	#region ##### Properties #####
	
	public virtual string Symbol
	{
		get
		{
			return (this.symbol);
		}
		set
		{
			string oldvalue = this.symbol;
            this.symbol = value == null ? String.Empty : value;
			if (String.Compare(this.name, oldvalue) == 0 || this.name.Length == 0)
				this.name = this.symbol;

            // if symbol is empty, deactivate signal, if non-empty, activate signal
            Active = (symbol.Length > 0) ? true : false;

            if (this.symbol.Length == 0)    // no symbol to calculate resource from
            {
                this.resName = String.Empty;
            }
            else
            {
                // calculate the resource
                this.resName = SymbolNormalizer.GetSecondSegment(this.symbol).ToUpper();
            }
        }
	}
    /// <summary>
    /// RefreshTime
    /// </summary>
    public virtual int RefreshTime
    {
        get
        {
            Debug.Assert(ModuleLink != null);
            Debug.Assert(ModuleLink.module != null);
            XPAdvModule module = (ModuleLink.module as XPAdvModule);
            Debug.Assert(module != null);
            return module.RefreshTime;
        }
    } // RefreshTime


    /// # XPAdv attributes #
    #region # XPAdv attributes #

    /// <summary>
    /// ErrorCode
    /// </summary>
    public virtual int XPErrorCode
    {
        get
        {
            return (this.errorCode);
        }
        set
        {
            errorCode = value;
        }
    } // ErrorCode

    /// <summary>
    /// DataItfIndex
    /// </summary>
    public virtual int XPDataItfIndex
    {
        get
        {
            return (this.dataItfIndex);
        }
        set
        {
            dataItfIndex = value;
        }
    } // DataItfIndex

    /// <summary>
    /// property XPType
    /// </summary>
    public virtual int XPType
    {
        get
        {
            return (this.xpType);
        }
    } // XPType

    /// <summary>
    /// property XPEpNr
    /// </summary>
    public virtual int XPEpNr
    {
        get
        {
            return (this.xpEpNr);
        }
    } // XPEpNr

    /// <summary>
    /// property XPOffset
    /// </summary>
    public virtual int XPOffset
    {
        get
        {
            return (this.xpOffset);
        }
    } // XPOffset

    /// <summary>
    /// property XPGlobVar
    /// </summary>
    public virtual bool XPGlobVar
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
            return (this.xpGlobVar);
        }
    } // XPGlobVar

    #endregion # XPAdv attributes #

    /// <summary>
    /// ResourceName
    /// the calculated resource name
    /// </summary>
	public virtual string ResourceName
	{
        get
		{
			return (this.resName);
		}
	} // ResourceName

	#endregion ##### Properties #####

	#region ##### methods #####

    /// <summary>
    /// ApplyVariable
    /// </summary>
    /// <param name="var"></param>
    /// <param name="bUseCommentField"></param>
    /// <param name="useDescriptionAsSignalName"></param>
    public virtual void ApplyVariable(CXPAdvVar var,
        [MarshalAs(UnmanagedType.U1)] bool bUseCommentField, [MarshalAs(UnmanagedType.U1)] bool useDescriptionAsSignalName)
    {
        if (var == null)
        {
            /// no browse result is empty signal
            Symbol    = String.Empty;
            xpType    = 0;
            xpEpNr    = 0;
            xpOffset  = 0;
            xpGlobVar = false;
        }
        else
        {
            /// set symbol
            Symbol = var.GetFullSymbolName();
            /// get type, offset, epNr, glo.Var.... 
            xpType = var.TypeNr;
            xpEpNr = var.EpNr;
            xpOffset = var.Offset;
            xpGlobVar = var.IsGlobVar;

            /// check if user wants a naming of the signal         
            if (bUseCommentField)
            {
                if (useDescriptionAsSignalName && var.Description.Length > 0)
                {
                    /// name signals with description
                    string tmp = var.Description;
                    this.name = tmp;
                    this.Comment1 = this.Symbol;
                }
                else
                {
                    /// don't rename signals with description, put description in comment field
                    this.Comment1 = var.Description;
                }
            }
        }
    } // ApplyVariable

    /// <summary>
    /// ApplyRfmVariable
    /// </summary>
    /// <param name="var"></param>
    /// <param name="bUseCommentField"></param>
    /// <param name="useDescriptionAsSignalName"></param>
    public virtual void ApplyRfmVariable(CXPAdvRfmVar var,
        [MarshalAs(UnmanagedType.U1)] bool bUseCommentField, [MarshalAs(UnmanagedType.U1)] bool useDescriptionAsSignalName)
    {
        if (var == null)
        {
            /// no browse result is empty signal
            Symbol = String.Empty;
        }
        else
        {
            /// set symbol
            Symbol = var.GetFullSymbolName();
            /// set RFM-Offset
            offset = var.RfmOffset;
            mask = -1;

            /// check if user wants a naming of the signal         
            if (bUseCommentField)
            {
                if (useDescriptionAsSignalName && var.Description.Length > 0)
                {
                    /// name signals with description
                    string tmp2 = var.Description;
                    this.name = tmp2;
                    this.Comment1 = this.Symbol;
                }
                else
                {
                    /// don't rename signals with description, put description in comment field
                    this.Comment1 = var.Description;
                }
            }
        }
    } // ApplyRfmVariable

    #endregion ##### methods #####

	#region ##### overrides #####

    /// <summary>
	/// CreateXmlElement
	/// </summary>
	public override XmlElement CreateXmlElement(XmlDocument doc, [MarshalAs(UnmanagedType.U1)] bool copy)
	{
		// let base create node
		XmlElement rval = base.CreateXmlElement(doc, copy);

		// add values
		XmlHelper.AddElement(rval, "Symbol", this.Symbol);

		if (copy)
		{
			XmlHelper.AddElement(rval, "XPErrorCode", this.XPErrorCode);
        }

		return (rval);
	} // CreateXmlElement
    
	/// <summary>
	/// LoadXml
	/// </summary>
    public override void LoadXml(XmlNode node, int fileVersion, [MarshalAs(UnmanagedType.U1)] bool copy)
	{
		base.LoadXml(node, fileVersion, copy);

        this.symbol = XmlHelper.LoadElementString(node, "Symbol", string.Empty);
        this.resName = (this.symbol.Length == 0) ? String.Empty : SymbolNormalizer.GetSecondSegment(this.symbol).ToUpper();

        /// should not be loaded if at other PC
		if (copy)
		{
			XPErrorCode = XmlHelper.LoadElementInt(node, "XPErrorCode", this.XPErrorCode);
		}
	} // LoadXml

    #region IryNet
    internal override void SerializeSettings([MarshalAs(UnmanagedType.U1)] bool bGetting, SignalSerializer writer)
    {
        writer.Exchange(bGetting, 111, ref symbol, this.symbol, 1000);
        this.resName = (this.symbol.Length == 0) ? String.Empty : SymbolNormalizer.GetSecondSegment(this.symbol).ToUpper();

        /// let base save its stuff
        base.SerializeSettings(bGetting, writer);
    }
    #endregion

	#endregion ##### overrides #####
} // XPAdvDigitalSignal
