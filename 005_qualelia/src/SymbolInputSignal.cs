/*
 * An input signal bound to a text symbol, where a non-empty symbol makes the signal active. The
 * Symbol setter keeps the signal's name tracking the symbol, but only while the name still equals
 * the old symbol. LoadXml and SerializeSettings set the field directly, so they bypass that name
 * and Active handling.
 */
using qualelia;
using qualelia.Utility;
using System;
using System.Xml;

[Serializable]
public class SymbolInputSignal : SignalBase, IBindingBase
{
	protected string symbol;

	public SymbolInputSignal(SignalLink FirstElement, int InitNr) : base(FirstElement, InitNr)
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
			string newSymbol;
			string oldSymbol = symbol;
			// Null is stored as an empty string, which also leaves the signal inactive.
			if (value == null)
			{
				newSymbol = string.Empty;
			}
			else
			{
				newSymbol = value;
			}
			symbol = newSymbol;
			// With name "Speed" and symbol "Speed", setting "Rpm" renames the signal to "Rpm"; a
			// name of "Motor" would stay unchanged.
			if (string.Compare(name, oldSymbol) == 0)
			{
				name = symbol;
			}
			Active = (symbol.Length > 0 ? true : false);
			return;
		}
	}

	public override XmlElement CreateXmlElement(XmlDocument xmlDoc, bool forceEditable)
	{
		XmlElement xmlElement = null;
		xmlElement = base.CreateXmlElement(xmlDoc, forceEditable);
		XmlHelper.AddElement(xmlElement, "Symbol", symbol);
		return xmlElement;
	}

	public override void LoadXml(XmlNode node, int version, bool forceEditable)
	{
		base.LoadXml(node, version, forceEditable);
		// Loading writes the field, not the property, so Active and name are not recalculated
		// here.
		symbol = XmlHelper.LoadElementString(node, "Symbol", string.Empty);
		return;
	}

	internal override void SerializeSettings(bool isLoading, SignalSerializer visitor)
	{
		// The same call serves both loading and saving, chosen by isLoading, and handles the
		// symbol before the base class settings.
		visitor.Exchange(isLoading, 12, ref symbol, symbol, 1000);
		base.SerializeSettings(isLoading, visitor);
		return;
	}
}
