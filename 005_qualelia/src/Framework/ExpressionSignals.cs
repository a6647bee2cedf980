/*
 * The signals of the virtual module (SignalValidator): each is computed from an expression, kept
 * in Info (the "Expression" column), saved with the signal and exchanged with its settings.
 */
using System;
using System.Xml;
using qualelia.Utility;

[Serializable]
public class LinkAnalogPoint : ScaledSignal, IExpressionSignal
{
    protected string expression = string.Empty;

    public LinkAnalogPoint(SignalLink link, int nr)
        : base(link, nr)
    {
    }

    public string Info
    {
        get { return expression; }
        set { expression = value ?? string.Empty; }
    }

    public string GetExpression()
    {
        return expression;
    }

    public override XmlElement CreateXmlElement(XmlDocument doc, bool isForTemplate)
    {
        XmlElement e = base.CreateXmlElement(doc, isForTemplate);
        XmlHelper.AddElement(e, "Expression", expression);
        return e;
    }

    public override void LoadXml(XmlNode node, int version, bool b)
    {
        base.LoadXml(node, version, b);
        expression = XmlHelper.LoadElementString(node, "Expression", expression);
    }

    internal override void SerializeSettings(bool load, SignalSerializer p)
    {
        base.SerializeSettings(load, p);
        p.Exchange(load, 109, ref expression, expression, 1000);
    }
}

[Serializable]
public class LinkDigitalPointOut : SignalBase, IExpressionSignal
{
    protected string expression = string.Empty;

    public LinkDigitalPointOut(SignalLink link, int nr)
        : base(link, nr, true)
    {
    }

    public string Info
    {
        get { return expression; }
        set { expression = value ?? string.Empty; }
    }

    public string GetExpression()
    {
        return expression;
    }

    public override XmlElement CreateXmlElement(XmlDocument doc, bool isForTemplate)
    {
        XmlElement e = base.CreateXmlElement(doc, isForTemplate);
        XmlHelper.AddElement(e, "Expression", expression);
        return e;
    }

    public override void LoadXml(XmlNode node, int version, bool b)
    {
        base.LoadXml(node, version, b);
        expression = XmlHelper.LoadElementString(node, "Expression", expression);
    }

    internal override void SerializeSettings(bool load, SignalSerializer p)
    {
        base.SerializeSettings(load, p);
        p.Exchange(load, 109, ref expression, expression, 1000);
    }
}
