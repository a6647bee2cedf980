using System;
using System.Xml;
using qualelia;
using qualelia.Utility;

/// <summary>
/// This setup link class stores all important settings for an
/// qualeliaPADU-8-ICP module analog input. 
/// </summary>
[Serializable]
public class GainChannel : ScaledSignal
{
	#region Properties
	
	/// <summary>
	/// Gain of the analog input in dB, limited to 0..60
	/// </summary>
	public virtual float Gain
	{
		get
		{
			return ((FobDevice)ModuleLink).Gains[signalId.SignalNr % 8];
		}
		set
		{
			value = Math.Max(0.0f, Math.Min(60.0f, value));
			((FobDevice)ModuleLink).Gains[signalId.SignalNr % 8] = value;
		}
	}

	/// <summary>
	/// Actual gain of the analog input as reported by the module
	/// </summary>
	public virtual float ActGain
	{
		get
		{
			return ((FobDevice)ModuleLink).ActGains[signalId.SignalNr % 8];
		}
		set
		{
			((FobDevice)ModuleLink).ActGains[signalId.SignalNr % 8] = value;
		}
	}
	
	/// <summary>
	/// A hardware filter in Hz, limited to 0..25000
	/// </summary>
	public virtual float Filter
	{
		get
		{
			return ((FobDevice)ModuleLink).Filters[signalId.SignalNr % 8];
		}
		set
		{
			value = Math.Max(0.0f, Math.Min(25000.0f, value));
			((FobDevice)ModuleLink).Filters[signalId.SignalNr % 8] = value;
		}
	}

	/// <summary>
	/// The actual hardware filter state as reported by the module
	/// </summary>
	public virtual float ActFilter
	{
		get
		{
			return ((FobDevice)ModuleLink).ActFilters[signalId.SignalNr % 8];
		}
		set
		{
			((FobDevice)ModuleLink).ActFilters[signalId.SignalNr % 8] = value;
		}
	}
	/// <summary>
	/// sensitivity of the input
	/// </summary>
	protected double sensitivity;
	#endregion

	#region Range Properties

	/// <summary>
	/// Physical range of the sensor, from -PhysicalRange to +PhysicalRange
	/// </summary>
	public virtual double PhysicalRange
	{
		get
		{
			return 5.0;
		}

		set
		{
		}
	}
	#endregion

	#region Constructor
	/// <summary>
	/// The constructor enforces an "empty" link 
	/// </summary>
	/// <param name="ml"></param>
	/// <param name="ch"></param>
	public GainChannel(SignalLink ml, int ch) : base(ml, ch)
	{
		type = (IoDataType) ((int)IoDataType.FImpuls32);
		unit = "g";
		Gain = 0.0f;
		Sensitivity = 100.0;
		Filter = 10000.0f;
	}
	#endregion
	#region General Methods
	/// <summary>
	/// Recalculates the scaling from physical range, actual gain and sensitivity
	/// </summary>
	public virtual void UpdateScale()
	{
		double sens = sensitivity;
		double scale = 2.0 * PhysicalRange * 1000.0 / (Math.Pow(10.0, ActGain / 20.0) * sens);
		scaleGain = scale / 65536.0;
		scaleOffset = 0;
	}
	/// <summary>
	/// sensitivity
	/// </summary>

	public double Sensitivity
	{
		get
		{
			return sensitivity;
		}
		set
		{
			sensitivity = Math.Max(0.1, Math.Min(100000.0, value));
			UpdateScale();
		}
	}
	/// <summary>
	/// Sensitivity as a string
	/// </summary>
	public string SensitivityString
	{
		get
		{
			double tempSens = sensitivity;
			string tempUnit = unit;
			return (tempSens.ToString() + " mV/" + tempUnit);
		}
		set
		{
			if(String.IsNullOrEmpty(value))
				return;

			int index = value.IndexOf("mV");
			if (index > 0)
				value = value.Substring(0,index);
			double sens;
			if(Double.TryParse(value,out sens))
				Sensitivity = sens;
		}
	}

	/// <summary>
	/// Actual gain and actual filter as a string
	/// </summary>
	public virtual string ActGainFilterString
	{
		get
		{
			float actGain = ActGain;
			float actFilt = ((FobDevice)ModuleLink).ActFilters[signalId.SignalNr % 8];

			return Localizer.Format("ActGainFilterString", actGain.ToString(), actFilt.ToString());
		}
	}
	#endregion

	#region Save & Load

	public override XmlElement CreateXmlElement(XmlDocument doc, bool saveConfiguration)
	{
		XmlElement el = base.CreateXmlElement (doc, saveConfiguration);
		
		double val = sensitivity;
		
        XmlHelper.AddElement(el, "Sensitivity", val);
        XmlHelper.AddElement(el, "Gain",        Gain);
        XmlHelper.AddElement(el, "Filter",      Filter);

        if (saveConfiguration)
        {
            XmlHelper.AddElement(el, "ActGain",   ActGain);
            XmlHelper.AddElement(el, "ActFilter", ActFilter);
        }

        return el;
    }



	public override void LoadXml(XmlNode nodeParent, int version, bool bSaveConfig)
	{
		base.LoadXml(nodeParent,version,bSaveConfig);
        
		Sensitivity   = XmlHelper.LoadElementDouble(nodeParent,"Sensitivity");
		Gain          = (float)XmlHelper.LoadElementDouble(nodeParent,"Gain");
		Filter        = (float)XmlHelper.LoadElementDouble(nodeParent, "Filter");
		
		if (bSaveConfig)
		{
			ActGain   = (float)XmlHelper.LoadElementDouble(nodeParent, "ActGain");
			ActFilter = (float)XmlHelper.LoadElementDouble(nodeParent, "ActFilter");
		}

	}
	
	internal override void SerializeSettings(bool load, SignalSerializer mem)
	{
		base.SerializeSettings (load, mem);
		float gain = Gain;
		float filt = Filter;
		mem.Exchange(load, 0x5b, ref gain , gain, float.MinValue, float.MaxValue);
		mem.Exchange(load, 0x5c, ref filt , filt, float.MinValue, float.MaxValue);
		mem.Exchange(load, 0x79, ref sensitivity, sensitivity, double.NegativeInfinity, double.PositiveInfinity);
		
		if (load)
		{
			Gain = gain;
			Filter = filt;
		}
	}

	#endregion
}


/// <summary>
/// List entry of available submodules of this type
/// </summary>
[Serializable]
public class SubModuleInfo 
{
    /// <summary>
    /// type display name
    /// </summary>
    public string Type;
    /// <summary>
    /// unit
    /// </summary>
    public string Unit;
    /// <summary>
    /// physical range
    /// </summary>
    public double Range;

    /// <summary>
    /// physical second range
    /// </summary>
    public double Range2;
    
    /// <summary>
    /// create entry
    /// </summary>
    /// <param name="name"></param>
    /// <param name="unit"></param>
    /// <param name="range"></param>
    /// <param name="range2"></param>
    public SubModuleInfo(string name, string unit, double range, double range2)
    {
        Type = name;
        Unit = unit;
        Range = range;
        Range2 = range2; // if > 0, module switches between +/-Range and +/-Range2
    }

    /// <summary>
    /// true when a second range is set
    /// </summary>
    public bool _Deleted => Range2 != 0;
}
