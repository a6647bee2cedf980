/*
 * Builds one link whose analog signal count and default range depend on the module type: ±10 by
 * default, or ±20 for Padu8I. The link also gets the same number of digital signals. RangeMin and
 * RangeMax change the module range and carry the change to every analog signal that still sits on
 * the old bound. LinkProtocol is stored on the link, so CreateLinks must have filled links before
 * it is read or set. SaveToXml and LoadFromXml write and read the range and protocol after the
 * base settings.
 */
using System;
using System.ComponentModel;
using System.Xml;
using qualelia.Utility;
using qualelia.IoConfiguration;

/// <summary>
/// PADU32 and PaDU8
/// </summary>
[Serializable]
public class PaduInputModule : ModuleBase, IRangeModule
{
	#region variables
	protected double rangeMin;
	protected double rangeMax;
	#endregion
	
	#region construct/destruct + ParamLayout
	public PaduInputModule(IoConfig doc, DeviceType type) : base(doc, type)
	{
	}
	
	// The Parameterlayout is the Parameter table you see when you add a module in the 
	// IoConfiguration. You can include here all type of available controls.
	public override ColumnDescriptor[] GetAnalogColumns(LinkDirection direction) 
	{
		// Six columns whose widths add up to 1.0.
		ColumnDescriptor[] rett = new ColumnDescriptor[6];
		rett[0] = new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.5f);
		rett[1] = new ColumnDescriptor("Unit", "Unit", EditorKind.TextEdit, 0.1f);
		rett[2] = new ColumnDescriptor("Min", "Min", EditorKind.MinMaxEdit, 0.12f);
		rett[3] = new ColumnDescriptor("Max", "Max", EditorKind.MinMaxEdit, 0.12f);
		rett[4] = new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f);
		rett[5] = new ColumnDescriptor("CurrentValue", "CurrentValue", EditorKind.ReadOnlyTextEdit, 0.1f);
		return rett;
	}

	public void ResetModuleType() 
	{
		modType = DeviceType.Padu32;
	}
	#endregion construct/destruct + ParamLayout

	#region get/set
	[ValueName("PaduModule.InputRangeMin")]
	public virtual double RangeMin 
	{
		get {return rangeMin;}
		set 
		{ 
			// An unchanged value returns early, so no signal is touched.
			if(rangeMin == value) return;
			double oldmin = rangeMin;
			rangeMin = value;
			RangedSignal[] fs;
			fs = links[0].Analog as RangedSignal[];
			for (int i = 0; i < fs.Length; i++)
			{
				RangedSignal wf = fs[i];
				// Only signals still on the old bound follow: with the range going from -10 to -5,
				// a signal with Min -10 becomes -5, while one whose Min was set to -3 keeps it.
				if(wf.Min == oldmin) wf.Min = value;
				if(wf.X2 == oldmin) wf.X2 = value;
			}
		}
	}
	
	[ValueName("PaduModule.InputRangeMax")]
	public virtual double RangeMax 
	{
		get {return rangeMax;}
		set 
		{ 
			if(rangeMax == value) return;
			double oldmax = rangeMax;
			rangeMax = value;
			RangedSignal[] fs;
			fs = links[0].Analog as RangedSignal[];
			for (int i = 0; i < fs.Length; i++)
			{
				RangedSignal wf = fs[i];
				// X1 follows the maximum here, as X2 follows the minimum in RangeMin.
				if(wf.Max == oldmax) wf.Max = value;
				if(wf.X1 == oldmax) wf.X1 = value;
			}
		}
	}
    
    public virtual string _Deleted
    {
        get
        {
            // Padu8I returns "mA" and every other type returns "V", in line with the ±20 and ±10
            // defaults set in CreateLinks.
            if (modType == DeviceType.Padu8I)
                return "mA";
            else
                return "V";
        }
    }

	[DefaultValue(FobLinkProtocolEnum.Auto)]
	[ValueName("PaduModule.LinkProtocol")]
	public FobLinkProtocolEnum LinkProtocol
	{
		get {return ((FobLinkModule)links[0]).LinkProtocol;}
		set {((FobLinkModule)links[0]).LinkProtocol = value;}
	}
	#endregion get/set

	#region events
	protected override void CreateLinks()
	{
		FobLinkModule link = new FobLinkModule(this, string.Empty, LinkDirection.Primary);
        // Defaults are set before the switch, so every type except Padu8I keeps ±10.
        rangeMin = -10.0;
        rangeMax = 10.0;
        int sigs;
		switch (modType)
		{
            case DeviceType.Padu8:
                sigs = 8;
				break;
            case DeviceType.Padu16:
                sigs = 16;
				break;
            case DeviceType.Padu32:
			    sigs = 32;
                break;
			case DeviceType.Padu8I:
				sigs = 8;
                rangeMin = -20.0;
                rangeMax = 20.0;
                break;
			// Any other module type returns without assigning links.
			default:
				return;
        }

        RangedSignal[] analogs = new RangedSignal[sigs];
        SignalBase[] digitals = new SignalBase[sigs];
        for (int i = 0; i < sigs; i++)
        {
            analogs[i] = new RangedSignal(link, i, rangeMin, rangeMax);
            digitals[i] = new SignalBase(link, i);
        }
		link.linkMode = FobLinkModeEnum.Integer;

		// Padu16 and Padu32 start with Auto, while Padu8 and Padu8I start with Mb3.
		if (modType == DeviceType.Padu16 || modType == DeviceType.Padu32)
			link.LinkProtocol = FobLinkProtocolEnum.Auto;
		else
			link.LinkProtocol = FobLinkProtocolEnum.Mb3;
		// Set to 32 for every type, even when only 8 or 16 signals are built.
		link.modSignals = 32;
		link.Analog = analogs;
        link.Digital = digitals;
        
        links = new FobLinkModule[1];
		links[0] = link;
	}

	protected override XmlElement SaveToXml(XmlDocument xmldoc, bool cleanUp, bool extSig)
	{
		XmlElement xSingle = null;
		// The base is called with extSig false, so signal names are appended only after the range
		// and protocol, and only when extSig is set.
		xSingle = base.SaveToXml(xmldoc, cleanUp, false);

		XmlHelper.AddElement(xSingle, "RangeMin", rangeMin);
		XmlHelper.AddElement(xSingle, "RangeMax", rangeMax);
		XmlHelper.AddElement(xSingle, "LinkProtocol", (int)LinkProtocol);

		if (extSig)
			this.AppendSME(xmldoc, cleanUp, xSingle);
		return xSingle;
	}

	protected override void LoadFromXml(XmlNode xSingle, int ioFileVersion, bool checkSignals, bool errorIfNoName)
	{
		base.LoadFromXml(xSingle, ioFileVersion, checkSignals, errorIfNoName);
        // RangeMax is read only when RangeMin is present, and the current value is kept as the
        // default.
        if (xSingle["RangeMin"] != null)
        {
            rangeMin = XmlHelper.LoadElementDouble(xSingle, "RangeMin", rangeMin);
            rangeMax = XmlHelper.LoadElementDouble(xSingle, "RangeMax", rangeMax);
        }
        else
        {
            // Without saved range elements, the range comes from the first analog signal, whose X2
            // and X1 hold the minimum and maximum.
            rangeMin = links[0].Analog[0].X2;
            rangeMax = links[0].Analog[0].X1;
        }
		// The assignment goes through the property, so the protocol is written to the link.
		LinkProtocol = (FobLinkProtocolEnum)XmlHelper.LoadElementInt(xSingle, "LinkProtocol", (int)LinkProtocol);
	}

	internal override void SerializeSettings(bool get, SettingsSerializer sigmemento)
	{
		double _rangeMin = RangeMin;
        double _rangeMax = RangeMax;
        // The current values are passed along with the limits -1E+35 and 1E+35.
        sigmemento.Exchange(get, 53, ref _rangeMin, _rangeMin, -1E+35, 1E+35);
        sigmemento.Exchange(get, 54, ref _rangeMax, _rangeMax, -1E+35, 1E+35);
		if(get)
		{
			// Assigned through the setters so that signals on the old bounds move with the new
			// range, with the minimum applied before the maximum.
			RangeMin = _rangeMin; 
			RangeMax = _rangeMax;
		}
		base.SerializeSettings(get, sigmemento);
	}
	#endregion events
}
