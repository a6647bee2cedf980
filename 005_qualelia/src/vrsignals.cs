/*
 * Signals that carry a default value, stored as a float. The analog value may be any float, while
 * the digital one is clamped to 0..1 in its setter, on XML load and by the serializer's range.
 * Both write the value after the base data, as XML "DefaultValue" and as settings tag 130.
 */
using System;
using System.Xml;

using qualelia.Utility;

[Serializable]
public class DefaultAnalogSignal : ScaledSignal
{
	protected float defValue;

	public DefaultAnalogSignal(SignalLink link, int index) : base(link, index)
	{
		defValue = 0f;
	}

	public float DefaultValue
	{
		get { return defValue; }
		set { defValue = value; }
	}

	public override XmlElement CreateXmlElement(XmlDocument doc, bool bComplete)
	{
		XmlElement el = base.CreateXmlElement(doc, bComplete);
		XmlHelper.AddElement(el, "DefaultValue", defValue);
		return el;
	}

	public override void LoadXml(XmlNode node, int nVersion, bool bComplete)
	{
		base.LoadXml(node, nVersion, bComplete);
		// A missing element keeps the current value. The value is read as a double and narrowed to
		// float.
		defValue = (float)XmlHelper.LoadElementDouble(node, "DefaultValue", defValue);
	}

	internal override void SerializeSettings(bool bstoring, SignalSerializer serializer)
	{
		base.SerializeSettings(bstoring, serializer);
		serializer.Exchange(bstoring, 130, ref defValue, defValue, float.MinValue, float.MaxValue);
	}
}

[Serializable]
public class DefaultDigitalSignal : SignalBase
{
	protected float defValue;

	public DefaultDigitalSignal(SignalLink link, int index) : base(link, index)
	{
		defValue = 0f;
	}

	public float DefaultValue
	{
		get { return defValue; }
		// Clamps without rounding: 2.5 becomes 1, -1 becomes 0, and 0.4 stays 0.4.
		set { defValue = Math.Max(0f, Math.Min(1f, value)); }
	}

	public override XmlElement CreateXmlElement(XmlDocument doc, bool bComplete)
	{
		XmlElement el = base.CreateXmlElement(doc, bComplete);
		XmlHelper.AddElement(el, "DefaultValue", defValue);
		return el;
	}

	public override void LoadXml(XmlNode node, int nVersion, bool bComplete)
	{
		base.LoadXml(node, nVersion, bComplete);
		float loaded = (float)XmlHelper.LoadElementDouble(node, "DefaultValue", defValue);
		// Loaded values get the same 0..1 clamp as the setter.
		defValue = Math.Max(0f, Math.Min(1f, loaded));
	}

	internal override void SerializeSettings(bool bstoring, SignalSerializer serializer)
	{
		base.SerializeSettings(bstoring, serializer);
		// The serializer range 0..1 matches the clamp.
		serializer.Exchange(bstoring, 130, ref defValue, defValue, 0f, 1f);
	}
}
