/*
 * Provides analog and digital OPC output signals that differ only in their base class. Each holds
 * an ExpressionInfo bound to itself, and Expression, ErrorPosition and TypeOk read and write
 * through it. The expression persists both as an XML "Expression" element and as settings tag 109
 * (default empty, limit 1000). On either load path it is rebuilt as a fresh ExpressionInfo. New
 * signals start inactive.
 */
using System;
using System.Xml;

using qualelia.Utility;

[Serializable]
public class OpcAnalogSignal2 : OpcAnalogSignal, IExpressionSignal
{
	/// <summary>
	/// Set in the constructor and replaced on every load, so it is not null in normal use.
	/// </summary>
	protected ExpressionInfo info;

	public OpcAnalogSignal2(SignalLink link, int index) : base(link, index)
	{
		info = new ExpressionInfo(this, string.Empty);
		active = false;
	}

	public virtual ExpressionInfo Info
	{
		get { return info; }
		// A value whose Signal is unset is bound to this signal before it is stored, and assigning
		// the current instance again changes nothing.
		set
		{
			if (value.Signal == null)
				value.Signal = this;
			if (!object.ReferenceEquals(info, value))
				info = value;
		}
	}

	public virtual string Expression
	{
		get { return info._Deleted; }
		set { info._Deleted = value; }
	}

	public virtual int ErrorPosition
	{
		get { return info.Errorpos; }
		set { info.Errorpos = value; }
	}

	public virtual bool TypeOk
	{
		get { return info.TypeOk; }
		set { info.TypeOk = value; }
	}

	public override XmlElement CreateXmlElement(XmlDocument doc, bool bComplete)
	{
		XmlElement el = base.CreateXmlElement(doc, bComplete);
		XmlHelper.AddElement(el, "Expression", Expression);
		return el;
	}

	public override void LoadXml(XmlNode node, int nVersion, bool bComplete)
	{
		base.LoadXml(node, nVersion, bComplete);
		// Active is captured after the base load and written back once the new ExpressionInfo is
		// built, so the value read from XML is the one that remains.
		bool wasActive = Active;
		string expression = XmlHelper.LoadElementString(node, "Expression");
		info = new ExpressionInfo(this, expression);
		Active = wasActive;
	}

	internal override void SerializeSettings(bool bstoring, SignalSerializer serializer)
	{
		// The expression is exchanged before the base settings. On load, a fresh ExpressionInfo
		// replaces the old one instead of the text being set on it.
		string expression = Expression;
		serializer.Exchange(bstoring, 109, ref expression, string.Empty, 1000);
		if (bstoring == false)
			info = new ExpressionInfo(this, expression);
		base.SerializeSettings(bstoring, serializer);
	}
}

/// <summary>
/// Digital counterpart of OpcAnalogSignal2, with the same members and the same persistence.
/// </summary>
[Serializable]
public class OpcDigitalSignal2 : OpcDigitalSignal, IExpressionSignal
{
	protected ExpressionInfo info;

	public OpcDigitalSignal2(SignalLink link, int index) : base(link, index)
	{
		info = new ExpressionInfo(this, string.Empty);
		active = false;
	}

	public virtual ExpressionInfo Info
	{
		get { return info; }
		set
		{
			if (value.Signal == null)
				value.Signal = this;
			if (!object.ReferenceEquals(info, value))
				info = value;
		}
	}

	public virtual string Expression
	{
		get { return info._Deleted; }
		set { info._Deleted = value; }
	}

	public virtual int ErrorPosition
	{
		get { return info.Errorpos; }
		set { info.Errorpos = value; }
	}

	public virtual bool TypeOk
	{
		get { return info.TypeOk; }
		set { info.TypeOk = value; }
	}

	public override XmlElement CreateXmlElement(XmlDocument doc, bool bComplete)
	{
		XmlElement el = base.CreateXmlElement(doc, bComplete);
		XmlHelper.AddElement(el, "Expression", Expression);
		return el;
	}

	public override void LoadXml(XmlNode node, int nVersion, bool bComplete)
	{
		base.LoadXml(node, nVersion, bComplete);
		// Same Active capture and restore as in the analog load.
		bool wasActive = Active;
		string expression = XmlHelper.LoadElementString(node, "Expression");
		info = new ExpressionInfo(this, expression);
		Active = wasActive;
	}

	internal override void SerializeSettings(bool bstoring, SignalSerializer serializer)
	{
		string expression = Expression;
		serializer.Exchange(bstoring, 109, ref expression, string.Empty, 1000);
		if (bstoring == false)
			info = new ExpressionInfo(this, expression);
		base.SerializeSettings(bstoring, serializer);
	}
}
