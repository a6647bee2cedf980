/*
 * Builds an input link (Primary) and an output link (O) whose analog signal type depends on the
 * module type. L2BIntIO gets 32 integer signals ranged over a 16-bit short, L2BRealIO gets 32
 * scaled signals and L2BS7RealIO gets 28. Both directions always get 32 digital points. The module
 * adds an Endian setting, big-endian by default, which is shown as a locked property, saved to XML
 * as an integer and exchanged through the settings serializer. Initialize updates the signals of
 * the output link at links[1].
 */
using System;
using System.ComponentModel;
using qualelia.Utility;
using System.Xml;

[Serializable]
public class EndianModule : IoModule, IInitializable
{
	public EndianModule(IoConfig id, DeviceType moduleType) : base(id, moduleType)
	{
		endian = Endianness.BigEndian;
	}
	#region overrides from base
	public override ColumnDescriptor[] GetAnalogColumns(LinkDirection d)
	{
		ColumnDescriptor[] headersDetails = null;
		// The Primary direction keeps the base columns; the other direction shows name, expression
		// and active, with widths 0.3 + 0.64 + 0.06 = 1.
		if(d == LinkDirection.Primary)
			headersDetails = base.GetAnalogColumns(d);
		else
		{
			headersDetails = new ColumnDescriptor[3];
			headersDetails[0] = new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.3f);
			headersDetails[1] = new ColumnDescriptor("Info", "Expression", EditorKind.ExpressionEdit, 0.64f);
			headersDetails[2] = new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f);
		}
		return headersDetails;
	}
	
	public override ColumnDescriptor[] GetDigitalColumns(LinkDirection d)
	{
		ColumnDescriptor[] headersSummary = null;
		if(d == LinkDirection.Primary)
			headersSummary = base.GetAnalogColumns(d);
		else
		{
			headersSummary = new ColumnDescriptor[3];
			headersSummary[0] = new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.3f);
			headersSummary[1] = new ColumnDescriptor("Info", "Expression", EditorKind.ExpressionEdit, 0.64f);
			headersSummary[2] = new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f);
		}
		return headersSummary;
	}
	
	public virtual void Initialize()
	{
		// This relies on CreateLinks having put the output link at index 1. For a module type that
		// reaches the default case, links is never assigned by CreateLinks.
		IoLink analog = (IoLink)links[1];
		analog.UpdateSignals();
	}
	#region properties
	
	/// <summary>
	/// Get or set the endian mode of the module
	/// </summary>
	[ValueName("L2BModule.Endian")]
	public Endianness Endian
	{
		get
		{
			return endian;
		}
		set
		{
			endian = value;
		}
	}
	#endregion
	public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
	{
		PropertyDescriptorCollection properties = null, baseProperties = null;
		PropertyDescriptor descr = null;
		// Passing true skips any custom type descriptor, so the declared properties of this class,
		// including Endian, come from reflection.
		properties = TypeDescriptor.GetProperties(this, attributes, true);
		baseProperties = base.GetProperties(attributes);
		descr = properties["Endian"];
		// Endian is wrapped with the current bLocked state and appended to the base collection,
		// which is what the caller receives.
		baseProperties.Add(new LockedPropertyDescriptor(descr, bLocked));
		return baseProperties;
	}
	
	protected override void CreateLinks()
	{
        IoLink inputLink = new IoLink(this, string.Empty, LinkDirection.Primary);
		IoLink outputLink = new IoLink(this, string.Empty, LinkDirection.O);
		int channelsCount = 0;
		// channelsCount sizes both the real-valued input array and the output analog array. For
		// example, L2BS7RealIO gives 28 analog inputs and 28 analog outputs.
		if(modType == DeviceType.L2BS7RealIO)
			channelsCount = 28;
		else
			channelsCount = 32;
		switch (modType)
		{
            case DeviceType.L2BIntIO:
				RangedSignal[] inputInteger = new RangedSignal[32];
				for (int i = 0; i < inputInteger.Length; i++)
					inputInteger[i] = new RangedSignal(inputLink, i, short.MinValue, short.MaxValue);
				inputLink.Analog = inputInteger;
                break;
            case DeviceType.L2BRealIO:
            case DeviceType.L2BS7RealIO:
				ScaledSignal[] inputReal = new ScaledSignal[channelsCount];
				for (int i = 0; i < inputReal.Length; i++)
					inputReal[i] = new ScaledSignal(inputLink, i);
				inputLink.Analog = inputReal;
                break;
            default:
                // Any other module type leaves this method before links is assigned, so neither
                // link is stored.
                return;
		}
		SignalBase[] inputDigital = new SignalBase[32];
		for (int i = 0; i < inputDigital.Length; i++)
			inputDigital[i] = new SignalBase(inputLink, i);
		inputLink.Digital = inputDigital;
		LinkAnalogPoint[] outputAnalog = new LinkAnalogPoint[channelsCount];
		for (int i = 0; i < outputAnalog.Length; i++)
			outputAnalog[i] = new LinkAnalogPoint(outputLink, i);
		outputLink.Analog = outputAnalog;
		LinkDigitalPointOut[] outputDigital = new LinkDigitalPointOut[32];
		for (int i = 0; i < outputDigital.Length; i++)
			outputDigital[i] = new LinkDigitalPointOut(outputLink, i);
		outputLink.Digital = outputDigital;
		// The input link sits at index 0 and the output link at index 1, and Initialize depends on
		// this order.
		links = new IoLink[2];
		links[0] = inputLink;
		links[1] = outputLink;
	}
	#endregion
	#region load and save
	
	protected override XmlElement SaveToXml(XmlDocument doc, bool bHeaderOnly, bool bWDsOnly)
	{
		XmlElement outer = null;
		outer = base.SaveToXml(doc, bHeaderOnly, false);
		XmlHelper.AddElement(outer, "EndianMode", (int)endian);
		if(bWDsOnly)
			AppendSME(doc, bHeaderOnly, outer);
		return outer;
	}
	
	protected override void LoadFromXml(XmlNode node, int iUseChannelNumbers, bool bNoWatchDefinitions, bool bNoName)
	{
		// The value is read before the base load. If the element is missing, the current value
		// stays, which is BigEndian when the constructor set it.
		endian = (Endianness)XmlHelper.LoadElementInt(node, "EndianMode", (int)endian);
		base.LoadFromXml(node, iUseChannelNumbers, bNoWatchDefinitions, bNoName);
	}

    internal override void SerializeSettings(bool bLoad, SettingsSerializer su)
    {
        // The enum is exchanged through an Int32 local because Exchange takes an Int32 by ref. On
        // load the result is cast back to Endianness.
        Int32 _endian = (Int32)this.endian;
        su.Exchange(bLoad, 40, ref _endian, (Int32)this.endian, 0, 1);
        if (bLoad)
            endian = (Endianness)_endian;
        base.SerializeSettings(bLoad, su);
    }       
	
	#endregion

	#region private data
	protected Endianness endian;
	#endregion
}
