using qualelia;
using qualelia.Utility;
using System;
using System.Xml;

[Serializable]
public class SymbolSignal : ScaledSignal, IBindingBase
{
	protected string symbol;

	public SymbolSignal(SignalLink FirstElement, int InitNr) : base(FirstElement, InitNr)
	{
		symbol = string.Empty;
		Active = false;
	}

	public virtual string Symbol
	{
		get
		{
			return symbol;
		}
		set
		{
			string empty;
			string cSD = symbol;
			if (value == null)
			{
				empty = string.Empty;
			}
			else
			{
				empty = value;
			}
			symbol = empty;
			if (string.Compare(name, cSD) == 0)
			{
				string cSD1 = symbol;
				name = cSD1;
			}
			Active = (symbol.Length > 0 ? true : false);
			return;
		}
	}

	public override XmlElement CreateXmlElement(XmlDocument xmlDoc, bool forceEditable)
	{
		XmlElement xmlElement = null;
		xmlElement = base.CreateXmlElement(xmlDoc, forceEditable);
		XmlHelper.AddElement(xmlElement, "Symbol", Symbol);
		return xmlElement;
	}

	public override void LoadXml(XmlNode node, int version, bool forceEditable)
	{
		base.LoadXml(node, version, forceEditable);
		symbol = XmlHelper.LoadElementString(node, "Symbol", string.Empty);
		return;
	}

	internal override void SerializeSettings(bool isLoading, SignalSerializer visitor)
	{
		visitor.Exchange(isLoading, 12, ref symbol, symbol, 1000);
		base.SerializeSettings(isLoading, visitor);
		return;
	}
}
