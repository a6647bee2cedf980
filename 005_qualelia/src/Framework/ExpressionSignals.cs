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
    /// <summary>
    /// Stays null until the Info getter or setter first runs; other code reads it through Info,
    /// never directly.
    /// </summary>
    protected ExpressionInfo info;

    public LinkAnalogPoint(SignalLink link, int nr)
        : base(link, nr)
    {
    }

    public ExpressionInfo Info
    {
        // On first read, a signal that has no expression yet gets an empty one bound to this
        // signal. XML writing and settings exchange therefore never see a null Info.
        get { return info ?? (info = new ExpressionInfo(this, string.Empty)); }
        set { info = value; }
    }

    public override XmlElement CreateXmlElement(XmlDocument doc, bool isForTemplate)
    {
        XmlElement e = base.CreateXmlElement(doc, isForTemplate);
        // The expression text goes into an "Expression" child element, added after the elements
        // the base class writes.
        XmlHelper.AddElement(e, "Expression", Info._Deleted);
        return e;
    }

    public override void LoadXml(XmlNode node, int version, bool b)
    {
        base.LoadXml(node, version, b);
        // The base class loads first. The current expression (empty on a fresh signal) is the
        // default, so a node without "Expression" keeps it. A new ExpressionInfo also resets
        // Errorpos to -1 and TypeOk to true.
        Info = new ExpressionInfo(this, XmlHelper.LoadElementString(node, "Expression", Info._Deleted));
    }

    internal override void SerializeSettings(bool load, SignalSerializer p)
    {
        base.SerializeSettings(load, p);
        string expression = Info._Deleted;
        // Saving only copies the text out. Loading replaces Info with a new ExpressionInfo built
        // from the exchanged text.
        p.Exchange(load, 109, ref expression, expression, 1000);
        if (load)
            Info = new ExpressionInfo(this, expression);
    }
}

/// <summary>
/// Keeps its expression exactly as LinkAnalogPoint does, but derives from SignalBase instead of
/// ScaledSignal.
/// </summary>
[Serializable]
public class LinkDigitalPointOut : SignalBase, IExpressionSignal
{
    protected ExpressionInfo info;

    public LinkDigitalPointOut(SignalLink link, int nr)
        : base(link, nr, true)
    {
    }

    public ExpressionInfo Info
    {
        get { return info ?? (info = new ExpressionInfo(this, string.Empty)); }
        set { info = value; }
    }

    public override XmlElement CreateXmlElement(XmlDocument doc, bool isForTemplate)
    {
        XmlElement e = base.CreateXmlElement(doc, isForTemplate);
        XmlHelper.AddElement(e, "Expression", Info._Deleted);
        return e;
    }

    public override void LoadXml(XmlNode node, int version, bool b)
    {
        base.LoadXml(node, version, b);
        Info = new ExpressionInfo(this, XmlHelper.LoadElementString(node, "Expression", Info._Deleted));
    }

    internal override void SerializeSettings(bool load, SignalSerializer p)
    {
        base.SerializeSettings(load, p);
        string expression = Info._Deleted;
        p.Exchange(load, 109, ref expression, expression, 1000);
        if (load)
            Info = new ExpressionInfo(this, expression);
    }
}
