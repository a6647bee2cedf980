using System;
using System.Xml;
using qualelia;
using qualelia.Utility;

/// <summary>
/// This setup pad stores hardware settings for the qualeliaPADU-8-ICP module. This module
/// has eight analog inputs with gain and filter settings and eight digital inputs.
/// </summary>
[Serializable]
public class GainChannelsModule : FobMModuleBase
{
	#region Constructor
	/// <summary>
	/// create setup with default values
	/// </summary>
	/// <param name="hwsUsed"></param>
	public GainChannelsModule(IoConfig hwsUsed) : base(hwsUsed, DeviceType.Padu8ICP)
	{}
	#endregion

	#region PadSetup Implementation

	/// <summary>
	/// columns to show
	/// </summary>
	/// <param name="direction"></param>
	/// <returns></returns>
	public override ColumnDescriptor[] GetAnalogColumns(LinkDirection direction)
	{
		if(ShowActGainFilterColumns)
		{
			return new ColumnDescriptor[] 
			{
				new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.22f),
				new ColumnDescriptor("Unit", "Unit", EditorKind.TextEdit, 0.1f),
				new ColumnDescriptor("SensitivityString", "Sensitivity", EditorKind.TextEdit, 0.12f),
				new ColumnDescriptor("Gain", "GainDb", EditorKind.GainDbEdit, 0.1f),
				new ColumnDescriptor("ActGain", "ActGainDb", EditorKind.ReadOnlyTextEdit, 0.1f),
				new ColumnDescriptor("Filter", "FilterHz", EditorKind.FilterHzEdit, 0.1f),
				new ColumnDescriptor("ActFilter", "ActFilterHz", EditorKind.ReadOnlyTextEdit, 0.1f),
				new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f),
				new ColumnDescriptor("CurrentValue", "CurrentValue", EditorKind.ReadOnlyTextEdit, 0.1f),
			};
		}
		else
		{
			return new ColumnDescriptor[] 
			{
				new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.38f),
				new ColumnDescriptor("Unit", "Unit", EditorKind.TextEdit, 0.1f),
				new ColumnDescriptor("SensitivityString", "Sensitivity", EditorKind.TextEdit, 0.12f),
				new ColumnDescriptor("Gain", "GainDb", EditorKind.GainDbEdit, 0.12f),
				new ColumnDescriptor("Filter", "FilterHz", EditorKind.FilterHzEdit, 0.12f),
				new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f),
				new ColumnDescriptor("CurrentValue", "CurrentValue", EditorKind.ReadOnlyTextEdit, 0.1f),
			};
		}

	}

    /// <summary>
    /// Create the req signal links and add this to the supplied module link
    /// </summary>
    protected override void CreateLinks()
    {
        FobDevice ml = new FobDevice(this, String.Empty, LinkDirection.Primary);
        ScaledSignal[] analog  = new GainChannel[8];
        SignalBase[] digital = new SignalBase[8];

        for (int i = 0; i < analog.Length; i++ )
        {
            analog[i]  = new GainChannel(ml, i);
            digital[i] = new SignalBase(ml, i);
        }

        ml.Analog = analog;
        ml.Digital = digital;

        links = new FobLinkModule[] {ml};
    }
    #endregion
}

/// <summary>
/// analog module with plug-in submodules (but supports two tab pages)
/// </summary>
[Serializable]
public class AnalogModule2 : FobMModuleBase
{
    /// <summary>
    /// submodules supported by this type
    /// </summary>
    public static SubModuleInfo[] SubModules = new SubModuleInfo[]
        { 
            new SubModuleInfo("qualeliaMX-1-AI +/-10V",    "V", 10, 0),
            new SubModuleInfo("qualeliaMX-1-AI 110VAC",    "V", 312, 0),
            new SubModuleInfo("qualeliaMX-1-AI 250VAC",    "V", 624, 0),
            new SubModuleInfo("qualeliaMX-1-AI 380VAC",    "V", 1074, 0),
            new SubModuleInfo("qualeliaMX-1-AI 1A",        "A", 3, 0),
            new SubModuleInfo("qualeliaMX-1-AI 5A",        "A", 15, 0),
            new SubModuleInfo("qualeliaMX-1-AI 1A/100A (2xADC)", "A", 6.25, 100), // one channel supports 1 and 100 A
            new SubModuleInfo(Localizer.GetString("EmptySlot"), "", 0, 0),
        };

    #region Constructor
    /// <summary>
    /// create setup
    /// </summary>
    /// <param name="hwsUsed"></param>
    public AnalogModule2(IoConfig hwsUsed) : base(hwsUsed, DeviceType.Padu16M)
    {
    }
    #endregion

    #region Channel editing
    /// <summary>
    /// append channels of a submodule to a link, at most 8 per link
    /// </summary>
    /// <param name="linkNr"></param>
    /// <param name="subModule"></param>
    /// <param name="count"></param>
    public void AddChannels(int linkNr, SubModuleInfo subModule, int count)
    {
        SignalLink ml = links[linkNr];
        if (ml.Analog.Length + count > 8)
            return;

        AnalogChannel3[] analog = new AnalogChannel3[ml.Analog.Length + count];
        Array.Copy(ml.Analog, analog, ml.Analog.Length);

        for (int j = ml.Analog.Length; j < analog.Length; j++)
        {
            AnalogChannel3 channel = new AnalogChannel3(ml, linkNr * 8 + j);
            channel.Name = subModule.Type;
            channel.Unit = subModule.Unit;
            channel.PhysUnit = subModule.Unit;
            channel.TerminalType = subModule.Type;
            channel.PhysicalRange = subModule.Range;
            channel.Max = subModule.Range;
            channel.X1 = channel.Max;
            channel.X2 = channel.Min;
            channel.PhysicalRange2 = subModule.Range2;
            analog[j] = channel;
        }

        ml.Analog = analog;
        OnChannelsChanged();
    }

    /// <summary>
    /// remove a channel from its link
    /// </summary>
    /// <param name="channel"></param>
    public void RemoveChannel(AnalogChannel3 channel)
    {
        SignalLink ml = channel.ModuleLink;
        AnalogChannel3[] analog = new AnalogChannel3[ml.Analog.Length - 1];
        int index = (int)(channel.signalId.SignalNr % 8);

        if (index > 0)
            Array.Copy(ml.Analog, analog, index);
        if (index < ml.Analog.Length - 1)
            Array.Copy(ml.Analog, index + 1, analog, index, analog.Length - index);

        ml.Analog = analog;
        RenumberSignals();
        OnChannelsChanged();
    }

    /// <summary>
    /// move a channel to a new position, possibly on the other link
    /// </summary>
    /// <param name="channel"></param>
    /// <param name="position"></param>
    public void PlaceChannel(AnalogChannel3 channel, int position)
    {
        int oldIndex = (int)(channel.signalId.SignalNr % 8);
        SignalLink oldLink = links[(int)(channel.signalId.SignalNr / 8)];
        int newIndex = position % 8;
        SignalLink newLink = links[position / 8];

        if (object.ReferenceEquals(newLink, oldLink))
        {
            if (oldIndex == newIndex)
                return;

            if (oldIndex < newIndex)
            {
                for (int j = oldIndex; j < newIndex; j++)
                    newLink.Analog[j] = newLink.Analog[j + 1];
            }
            else
            {
                for (int j = oldIndex; j > newIndex; j--)
                    newLink.Analog[j] = newLink.Analog[j - 1];
            }
            newLink.Analog[newIndex] = channel;
        }
        else
        {
            if (newLink.Analog.Length == 8)
                return;

            RemoveChannel(channel);
            AnalogChannel3[] analog = new AnalogChannel3[newLink.Analog.Length + 1];
            if (newIndex > 0)
                Array.Copy(newLink.Analog, 0, analog, 0, newIndex);
            analog[newIndex] = channel;
            if (newIndex < newLink.Analog.Length)
                Array.Copy(newLink.Analog, newIndex, analog, newIndex + 1, newLink.Analog.Length - newIndex);
            newLink.Analog = analog;
            channel.ModuleLink = newLink;
        }

        RenumberSignals();
        OnChannelsChanged();
    }

    /// <summary>
    /// set a channel to the defaults of a submodule
    /// </summary>
    /// <param name="channel"></param>
    /// <param name="subModule"></param>
    public void ApplySubModule(AnalogChannel3 channel, SubModuleInfo subModule)
    {
        channel.Name = subModule.Type;
        channel.Comment1 = "";
        channel.Comment2 = "";
        channel.Unit = subModule.Unit;
        channel.PhysUnit = subModule.Unit;
        channel.TerminalType = subModule.Type;
        channel.PhysicalRange = subModule.Range;
        channel.Max = subModule.Range;
        channel.X1 = channel.Max;
        channel.X2 = channel.Min;
        channel.PhysicalRange2 = subModule.Range2;
    }
    #endregion

    #region Overridden methods
    /// <summary>
    /// columns to show
    /// </summary>
    /// <param name="direction"></param>
    /// <returns></returns>
    public override ColumnDescriptor[] GetAnalogColumns(LinkDirection direction)
    {
        if(ShowActGainFilterColumns)
        {
            return new ColumnDescriptor[] 
            {
                new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.34f),
                new ColumnDescriptor("Unit", "Unit", EditorKind.TextEdit, 0.1f),
                new ColumnDescriptor("Min", "Min", EditorKind.MinMaxEdit, 0.1f),
                new ColumnDescriptor("Max", "Max", EditorKind.MinMaxEdit, 0.1f),
                new ColumnDescriptor("Filter", "FilterHz", EditorKind.FilterHzEdit, 0.1f),
                new ColumnDescriptor("ActFilter", "ActFilterHz", EditorKind.ReadOnlyTextEdit, 0.1f),
                new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f),
                new ColumnDescriptor("CurrentValue", "CurrentValue", EditorKind.ReadOnlyTextEdit, 0.1f),
			    new ColumnDescriptor("Link", "Link", EditorKind.ReadOnlyTextEdit, 0f, 0, false),
            };
        }
        else
        {
            return new ColumnDescriptor[]  
            {
                new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.44f),
                new ColumnDescriptor("Unit", "Unit", EditorKind.TextEdit, 0.1f),
                new ColumnDescriptor("Min", "Min", EditorKind.MinMaxEdit, 0.1f),
                new ColumnDescriptor("Max", "Max", EditorKind.MinMaxEdit, 0.1f),
                new ColumnDescriptor("Filter", "FilterHz", EditorKind.FilterHzEdit, 0.1f),
                new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f),
                new ColumnDescriptor("CurrentValue", "CurrentValue", EditorKind.ReadOnlyTextEdit, 0.10f),
			    new ColumnDescriptor("Link", "Link", EditorKind.ReadOnlyTextEdit, 0f, 0, false),
 			};
        }
    }

    /// <summary>
    /// find a signal by its id
    /// </summary>
    /// <param name="sid"></param>
    /// <returns></returns>
    public override SignalBase GetSignal(SignalId sid)
    {
        int ml = (int)(sid.SignalNr / 8);
        if (ml < links.Length)
        {
            int index = (int)(sid.SignalNr % 8);
            if (sid.Digital)
            {
                if (index < links[ml].Digital.Length)
                    return links[ml].Digital[index];
            }
            else 
            { 
                if (index < links[ml].Analog.Length)
                    return links[ml].Analog[index];
            }
        }
        return null;
    }

    /// <summary>
    /// Create the req signal links and add this to the supplied module link
    /// </summary>
    protected override void CreateLinks()
    {
        FobDevice[] hmls = new FobDevice[2];

        for (int i = 0; i < hmls.Length; i++)
        {
            string name;
            if(i == 0)
                name = "A";
            else
                name = "B";
            
            FobDevice ml = new FobDevice(this, name, LinkDirection.Primary);
            ml.Analog = new AnalogChannel3[0];

            SignalBase[] digital = new SignalBase[8];

            for (int j = 0; j < digital.Length; j++ )
                digital[j] = new SignalBase(ml, i * 8 + j);

            ml.Digital = digital;
            hmls[i] = ml;
        }
        links = hmls;
    }

    /// <summary>
    /// recreate the analog channels of a link when their count changes
    /// </summary>
    /// <param name="i"></param>
    /// <param name="n"></param>
    protected void ResizeChannels(int i, int n)
    {
        if (links[i].Analog.Length == n)
            return;

        SignalLink ml = links[i];
        AnalogChannel3[] analog = new AnalogChannel3[n];

        for (int j = 0; j < analog.Length; j++ )
            analog[j] = new AnalogChannel3(ml, i * 8 + j);

        ml.Analog = analog;
    }

    /// <summary>
    /// number the analog signals by link and position
    /// </summary>
    protected void RenumberSignals()
    {
        for (int i = 0; i < links.Length; i++)
        {
            ScaledSignal[] analogs = links[i].Analog;
            for (int j = 0; j < analogs.Length; j++)
                analogs[j].signalId.SignalNr = (uint)(i * 8 + j);
        }
    }

    #endregion

    #region Save, Load
    /// <summary>
    /// save more modules in one setup
    /// </summary>
    /// <param name="doc"></param>
    /// <param name="saveConfiguration"></param>
    /// <param name="checkOnly"></param>
    /// <returns></returns>
    protected override XmlElement SaveToXml(XmlDocument doc, bool saveConfiguration, bool checkOnly)
    {             
        XmlElement el = base.SaveToXml(doc, saveConfiguration, false);

        XmlHelper.AddElement(el, "NrAnalogSignalsA", links[0].Analog.Length);
        XmlHelper.AddElement(el, "NrAnalogSignalsB", links[1].Analog.Length);

        if (checkOnly)
            AppendSME(doc, saveConfiguration, el);

        return el;
    }
    /// <summary>
    /// load more submodules in one setup
    /// </summary>
    /// <param name="nodeParent"></param>
    /// <param name="version"></param>
    /// <param name="fromExtProg"></param>
    /// <param name="forceRangeSrc"></param>
    protected override void LoadFromXml(
        XmlNode nodeParent, 
        int version,
        bool fromExtProg,
        bool forceRangeSrc)
    {           
        int nrAI = XmlHelper.LoadElementInt(nodeParent, "NrAnalogSignalsA", links[0].Analog.Length);
        ResizeChannels(0, nrAI);

        nrAI = XmlHelper.LoadElementInt(nodeParent, "NrAnalogSignalsB", links[1].Analog.Length);
        ResizeChannels(1, nrAI);

        base.LoadFromXml(nodeParent, version, fromExtProg, forceRangeSrc);
    }

    internal override void SerializeSettings(bool fromFile, SettingsSerializer mem)
    {
        base.SerializeSettings(fromFile, mem);
        for (int i = 0; i < links.Length; i++)
        {
            int nrAI = links[i].Analog.Length;
            mem.Exchange(fromFile, 0x3f + i, ref nrAI, 0, 0, int.MaxValue);
            if (fromFile)
                ResizeChannels(i, nrAI);
        }
    }
    #endregion

}

/// <summary>
/// Channel of a plug-in analog submodule
/// </summary>
[Serializable]
public class AnalogChannel3 : GainChannel, IChannel, IPersistable
{
    /// <summary>
    /// type name of the submodule
    /// </summary>
    protected string terminalType;

    /// <summary>
    /// physical measuring unit
    /// </summary>
    protected string physUnit;
    /// <summary>
    /// physical range
    /// </summary>
    protected double physRange;
    /// <summary>
    /// optional second range
    /// </summary>
    protected double physRange2;
    /// <summary>
    /// current range
    /// </summary>
    protected double range;

    #region ctor
    /// <summary>
    /// create 
    /// </summary>
    /// <param name="ml"></param>
    /// <param name="ch"></param>
    public AnalogChannel3(SignalLink ml, int ch) : base(ml, ch)
    {
        sensitivity = 1000;
        terminalType = "";
        range = 10;
        physRange = 10;
        physRange2 = 0;
        physUnit = "V";
    }
    #endregion
    #region Properties
    
    /// <summary>
    /// only active if range set
    /// </summary>
    public override bool Active
    {
        get
        {
            if ( range == 0 )
                return false;
            return active;
        }
        set
        {
            active = value;
        }
    }

    /// <summary>
    /// name of the submodule
    /// </summary>
    public string TerminalType
    {
        get 
        {
            return terminalType;
        }
        set
        {
            terminalType = value;
        }
    }

    /// <summary>
    /// physical range
    /// </summary>
    public override double PhysicalRange
    {
        get
        {
            return physRange;
        }

        set
        {
            physRange = Math.Max(1.0, value);
            sensitivity = 1000.0 * physRange / range;
            UpdateScale();
        }
    }

    /// <summary>
    /// lowest physical range
    /// </summary>
    public virtual double PhysMin
    {
        get
        {
            return -physRange;
        }
    }

    /// <summary>
    /// highest physical range
    /// </summary>
    public virtual double PhysMax
    {
        get
        {
            return physRange;
        }
    }

    /// <summary>
    /// physical measuring unit
    /// </summary>
    public virtual string PhysUnit
    {
        get
        {
            return physUnit;
        }
        set
        {
            physUnit = value;
        }
    }

    /// <summary>
    /// lower scaled range, minus
    /// </summary>
    public virtual double Min 
    {
        get
        {
            return -range;
        }
        set 
        {
            range = Math.Abs(value);
            sensitivity = 1000.0 * physRange / range;
            UpdateScale();
        }
    }

    /// <summary>
    /// upper range scaled, max
    /// </summary>
    public virtual double Max
    {
        get 
        {
            return range;
        }
        set 
        {
            range = Math.Abs(value);
            sensitivity = 1000.0 * physRange / range;
            UpdateScale();
        }
    }

    /// <summary>
    /// physical second range
    /// </summary>
    public double PhysicalRange2
    {
        get
        {
            return physRange2;
        }
        set
        {
            physRange2 = Math.Max(0.0, value);
            if ( physRange2 > 0)
                type = IoDataType.PImpuls16;
            else
                type = IoDataType.FImpuls32;
        }
    }
    /// <summary>
    /// lowest physical second range
    /// </summary>
    public virtual double PhysMin2
    {
        get
        {
            return -physRange2;
        }
    }
    /// <summary>
    /// highest physical second range
    /// </summary>
    public virtual double PhysMax2
    {
        get
        {
            return physRange2;
        }
    }
    /// <summary>
    /// gradient of second range
    /// </summary>
    public virtual double ScaleGain2
    {
        get
        {
            if (physRange2 == 0)
                return scaleGain;
            else
                return scaleGain * physRange2 / physRange;
        }
    }

    /// <summary>
    /// offset of second range
    /// </summary>
    public virtual double ScaleOffset2
    {
        get
        {
            return scaleOffset;
        }
    }

    /// <summary>
    /// interprets odd raw values as values of the second range
    /// </summary>
    public override float CurrentScaledValue
    {
        get
        {
            if (type == IoDataType.PImpuls16)
            {
                short raw = (short)(int)rawValue;

                if ( (raw & 1 ) == 0 )
                {
                    return (float)(rawValue * scaleGain + scaleOffset);
                }
                else 
                { 
                    return (float)((raw - 1 ) * ScaleGain2 + ScaleOffset2);
                }
            }
            else
            {
                return (float)(rawValue * scaleGain + scaleOffset);
            }
        }

    }

    /// <summary>
    /// actual filter, with units
    /// </summary>
    public override string ActGainFilterString
    {
        get
        {
            float actFilt = ((FobDevice)ModuleLink).ActFilters[signalId.SignalNr % 8];

            return Localizer.Format("ActFilterString", actFilt.ToString());
        }
    }



    #endregion
    #region Saving and loading

    /// <summary>
    /// save to xml
    /// </summary>
    /// <param name="doc"></param>
    /// <param name="saveConfiguration"></param>
    /// <returns></returns>
    public override XmlElement CreateXmlElement(XmlDocument doc, bool saveConfiguration)
    {
        XmlElement el = base.CreateXmlElement(doc, saveConfiguration);

        XmlHelper.AddElement(el, "TerminalType", terminalType);
        XmlHelper.AddElement(el, "PhysUnit",     physUnit);
        XmlHelper.AddElement(el, "PhysRange",    physRange);
        XmlHelper.AddElement(el, "PhysRange2",   physRange2);
        XmlHelper.AddElement(el, "Range",        range);
        return el;
    }

    /// <summary>
    /// do load 
    /// </summary>
    /// <param name="nodeParent"></param>
    /// <param name="version"></param>
    /// <param name="bSaveConfig"></param>
    public override void LoadXml(XmlNode nodeParent, int version, bool bSaveConfig)
    {
        base.LoadXml(nodeParent, version, bSaveConfig);

        terminalType = XmlHelper.LoadElementString(nodeParent, "TerminalType");

        PhysUnit     = XmlHelper.LoadElementString(nodeParent, "PhysUnit");
        PhysicalRange = XmlHelper.LoadElementDouble(nodeParent, "PhysRange");
        PhysicalRange2 = XmlHelper.LoadElementDouble(nodeParent, "PhysRange2");
        Max           = XmlHelper.LoadElementDouble(nodeParent, "Range");
    }
    /// <summary>
    /// save module in file or directly to module
    /// </summary>
    /// <param name="fromFile">whether file</param>
    /// <param name="mem">interface to save to</param>
    internal override void SerializeSettings(bool fromFile, SignalSerializer mem)
    {
        base.SerializeSettings(fromFile, mem);
        mem.Exchange(fromFile, 0x77, ref rawMax, rawMax, double.MinValue, double.MaxValue);
        mem.Exchange(fromFile, 0x78, ref rawMin, rawMin, double.MinValue, double.MaxValue);
        mem.Exchange(fromFile, 0x7a, ref terminalType, terminalType, 100);
        mem.Exchange(fromFile, 0x7b, ref physUnit, physUnit, 100);
        mem.Exchange(fromFile, 0x7c, ref physRange, physRange, 0.0, double.MaxValue);
        mem.Exchange(fromFile, 0x7d, ref range, range, 0.0, double.MaxValue);
        mem.Exchange(fromFile, 0x7e, ref physRange2, physRange2, 0.0, double.MaxValue);
        if (fromFile)
            PhysicalRange = physRange; // range changes phys range...
    }
    #endregion

}
