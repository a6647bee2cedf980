/*
 * Holds a plain signal tied to a resource symbol, with the same Symbol, VarName, XML and
 * SerializeSettings handling as the scaled I/O variable. LoadFromSymVar fills it from a
 * CXPactSymVar. It copies the full symbol name, unit, block and driver ids, array index and
 * offset, and may replace the display name with the symbol's description.
 */
using System;
using System.Xml;
using System.ComponentModel;
using qualelia.Utility;
using qualelia.IoConfiguration;

[Serializable]
public class PactSymbolVariable : SignalBase, IPactItem
{
	protected string symbol;
	protected string resource;
	protected int shmBlockId;
	protected int driverId;
	protected int arrayIndex;
	protected bool reserved;
	protected int updateTime;

	public PactSymbolVariable(SignalLink config, int ind) : base(config, ind)
	{
		symbol = "";
		resource = "";
		shmBlockId = 0;
		driverId = 0;
		arrayIndex = -1;
		reserved = false;
		updateTime = 10;
		Active = false;
	}

	#region Properties

	public virtual string Symbol
	{
		get
		{
			if(reserved)
				return Localizer.GetString("XPactUsedByIOS");
			else
				return symbol;
		}
		set 
		{
			if (!reserved)
			{
				string prevSymbol = symbol;
				//set symbol and switch active, if any symbol is filled in
				symbol = (value == null) ? string.Empty : value;
				if (String.Compare(name, prevSymbol) == 0 || name.Length == 0)
					this.name = symbol;	//change name to new symbol
				this.Active = (symbol.Length > 0) ? true : false;
			}
		}
	}

	public virtual string Resource
	{
		get { return resource; }
		set { resource = value; }
	}

	public virtual string VarName
	{
		get
		{
			if (symbol.Length == 0)
				return "";
			string newSymbol = symbol;
			int pointPos = symbol.IndexOf('.');
			if (pointPos > 0) //found point
				newSymbol = symbol.Remove(0,pointPos+1);
			// arrayIndex is set by LoadFromSymVar. When it is not -1, a trailing bracket part is
			// removed, so "Res.Tags[7]" yields "Tags".
			if (arrayIndex != -1)
			{
				int bracketPos = newSymbol.IndexOf('[');
				if (bracketPos > 0)
					newSymbol = newSymbol.Remove(bracketPos, newSymbol.Length-bracketPos);
			}

			return resource + ".LC_vg_" + newSymbol;
		}
	}

	public virtual int ShmBlockId
	{
		get { return shmBlockId; }
	}

	public virtual int DriverId
	{
		get { return driverId; }
	}

	public virtual int ArrayIndex
	{
		get { return arrayIndex; }
	}

	public virtual bool Reserved
	{
		get { return reserved; }
		set { reserved = value; }
	}

	public virtual int UpdateTime
	{
		get { return updateTime; }
		set 
		{
			updateTime = Math.Max(1, value);
		}
	}

	#endregion Properties

	#region Functions

	/// <summary>
	/// sets signal properties according to valid symbol found in resource
	/// </summary>
	/// <param name="sym">symbol</param>
	/// <param name="res">resource name (base name)</param>
	/// <param name="reserveSignal">is reserved</param>
	/// <param name="changeName">changes name to comment</param>
	public virtual void LoadFromSymVar(CXPactSymVar sym, string res, bool reserveSignal, bool changeName)	
	{
		// The resource is set even when sym is null. In that case only the symbol field is
		// cleared, and name, Active and the other fields keep their values.
		resource = res;
		if (sym == null)
		{
			symbol = string.Empty;
			return;
		}

		// This goes through the Symbol setter, so a reserved item keeps its old symbol, and the
		// name and Active flag are updated by that setter's rules.
		Symbol = sym.GetFullSymbolName();
		this.unit = sym.Unit;
		this.shmBlockId = sym.SHMBlockId;
		this.driverId = sym.DriverId;
		this.arrayIndex = sym.ArrayIndex;
		this.offset = sym.RfmOffset;
		// -1 sets every bit of the mask.
		this.mask = -1;

		this.Comment1 = sym.Description;
		// The name is replaced by the description only when both flags are set and the description
		// is not empty. Comment2 then keeps the symbol, read through the getter, which returns the
		// localized reserved text while reserved is set.
		if (reserveSignal && changeName)
		{
			if (sym.Description.Length > 0)
			{
				this.name = sym.Description;
				this.Comment2 = Symbol;
			}
		}
	}

	public override System.Xml.XmlElement CreateXmlElement(XmlDocument xmlDoc, bool forExport)
	{			
		XmlElement xmlModule = null;
		
		xmlModule = base.CreateXmlElement(xmlDoc, forExport);
		// The raw field is written rather than the getter, so the reserved placeholder text is
		// never saved.
		XmlHelper.AddElement(xmlModule, "Symbol", this.symbol);
		XmlHelper.AddElement(xmlModule, "Resource", this.Resource);
		XmlHelper.AddElement(xmlModule, "UpdateTime", this.UpdateTime);			
		
		return xmlModule;
	}

	/// <summary>
	/// Load settings from element
	/// </summary>
	public override void LoadXml(XmlNode input, int version, bool forImportExport)
	{
		base.LoadXml(input, version, forImportExport);

		symbol = XmlHelper.LoadElementString(input, "Symbol", string.Empty);
		resource = XmlHelper.LoadElementString(input, "Resource", string.Empty);
		this.UpdateTime = XmlHelper.LoadElementInt(input, "UpdateTime", this.UpdateTime);
	}

	#endregion Functions

	#region qualeLiaXml

	/// <summary>
	/// Saves module settings to qualeLiaXml object (valid for DPA)
	/// </summary>
	internal override void SerializeSettings(bool IsSerialize, SignalSerializer AIBaXml)
	{
        // The same calls read or write depending on IsSerialize, so both directions handle this
        // class's fields in one fixed order, before the base class's fields.
        AIBaXml.Exchange(IsSerialize, 111, ref symbol, this.symbol, 1000);
        AIBaXml.Exchange(IsSerialize, 117, ref resource, this.resource, 1000);
        AIBaXml.Exchange(IsSerialize, 118, ref updateTime, this.updateTime, 1, 10000);
		
		base.SerializeSettings(IsSerialize, AIBaXml);
	}

	#endregion
}
