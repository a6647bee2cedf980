/*
 * Supplies a shared base for FobM modules and one eight-channel voltage module built on it. The
 * base keeps a timebase resolution and a device address, and rounds any requested timebase to a
 * multiple of that resolution. It also exposes both values in the property grid. Padu8MModule adds
 * an input range whose changes carry over to channels still using the old bounds. It creates a
 * FobDevice link with eight ranged analog and eight digital signals.
 */
using System;
using System.Xml;
using System.ComponentModel;
using qualelia;
using qualelia.Utility;
using qualelia.IoConfiguration;

[Serializable]
public abstract class FobMModuleBase : ModuleBase
{
	/// <summary>
	/// Static flag shared by all instances; nothing shown here reads it.
	/// </summary>
	public static bool ShowActGainFilterColumns = false;

	/// <summary>
	/// Property initializers run before the base constructor, so FobMTimebase is already 10000 when
	/// this body rounds the timebase to it.
	/// </summary>
	public FobMModuleBase(IoConfig unit, DeviceType type)
		: base(unit, type)
	{
		Timebase = FobMTimebase;
	}

	#region Properties

    [ValueName("FOBM.LinkTimebase")]
    [RefreshProperties(RefreshProperties.All)]
    public int FobMTimebase { get; set; } = 10000;

    [ValueName("FOBM.PaduNr")]
    [RefreshProperties(RefreshProperties.All)]
    public int DeviceAddress { get; set; }

    #endregion

    /// <summary>
    /// The setter limits the timebase to FobMTimebase..10,000,000 and rounds it to the nearest
    /// multiple of FobMTimebase, with ties going to the lower one. Example at resolution 10000:
    /// 25000 becomes 20000, 26000 becomes 30000 and 3000 becomes 10000. A zero or negative
    /// resolution stores the value unrounded. Every set turns off useGlobalTimebase. Later changes
    /// to FobMTimebase do not re-round the stored value.
    /// </summary>
    public override int Timebase
    {
        get
        {
            return timebase;
        }
        set
        {
            value = Math.Min(value, 10000000);
            int resolution = this.FobMTimebase;
            value = Math.Max(value, resolution);
            if (resolution <= 0)
            {
                timebase = value;
                useGlobalTimebase = false;
                return;
            }
            
            // The lower candidate never drops below one resolution step.
            int lowerTimebase = Math.Max(resolution, value / resolution * resolution);
            int upperTimebase = (value / resolution + 1) * resolution;
            if (value - lowerTimebase <= upperTimebase - value)
                timebase = lowerTimebase;
            else
                timebase = upperTimebase;
            useGlobalTimebase = false;
        }
    }

    public override bool HasOwnTimebase
    {
        get { return true; }
    }

    /// <summary>
    /// Appends FobMTimebase, shown in µs, and DeviceAddress to the base property list, each locked
    /// while bLocked is set; DeviceAddress is left out for Padu16M. Passing true asks
    /// TypeDescriptor for reflected properties, bypassing any custom type descriptor.
    /// </summary>
    public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
    {
        PropertyDescriptorCollection all = TypeDescriptor.GetProperties(this, attributes, true);
        PropertyDescriptorCollection columns = base.GetProperties(attributes);
        PropertyDescriptor p;

        p = all["FobMTimebase"];
        columns.Add(new UnitPropertyDescriptor(10, "µs", p, bLocked)); 

        if (modType != DeviceType.Padu16M) 
        {
            p = all["DeviceAddress"];
            columns.Add(new LockedPropertyDescriptor(p, bLocked));
        }

        return columns;
    }

    /// <summary>
    /// Writes the base element without module children, then DeviceAddress; AppendSME runs only
    /// when onlyModules is true.
    /// </summary>
    protected override XmlElement SaveToXml(XmlDocument doc, bool copy, bool onlyModules)
    {
        XmlElement node = null;

        node = base.SaveToXml(doc, copy, false);
        XmlHelper.AddElement(node, "DeviceAddress", DeviceAddress);
        if (onlyModules)
            AppendSME(doc, copy, node);
        return node;
    }

    protected override void LoadFromXml(XmlNode node, int version, bool copy, bool onlyModules)
    {
        base.LoadFromXml(node, version, copy, onlyModules);
        // Read after the base, keeping the current address if the element is absent.
        DeviceAddress = XmlHelper.LoadElementInt(node, "DeviceAddress", this.DeviceAddress);
    }

    internal override void SerializeSettings(bool write, SettingsSerializer top)
    {
        // Address and resolution are exchanged before the base settings and stored back only when
        // write is true. Setting FobMTimebase here does not re-round Timebase.
        int nr = DeviceAddress;
        int reso = this.FobMTimebase;
        top.Exchange(write, 15, ref nr, nr, 0, 65536);
        top.Exchange(write, 35, ref reso, reso, 0, int.MaxValue);
        if (write)
        {
            DeviceAddress = nr;
            FobMTimebase = reso;
        }

        base.SerializeSettings(write, top);
    }

} // FobMModuleBase

[Serializable]
public class Padu8MModule : FobMModuleBase, IRangeModule
{
	/// <summary>
	/// Input range bounds, defaulting to -10 and 10, which are also the initial bounds of every
	/// channel.
	/// </summary>
	protected double rangeMin;
	protected double rangeMax;

	public Padu8MModule(IoConfig unit)
		: base(unit, DeviceType.Padu8M)
	{
		rangeMin = -10.0;
		rangeMax = 10.0;
	}

    #region Properties

    /// <summary>
    /// When the minimum changes, channels whose Min or X2 still equals the old minimum follow it,
    /// and other channels keep their own values. Example: moving from -10 to -5 updates a channel
    /// with Min -10 but leaves one with Min -2. The cast relies on CreateLinks storing a
    /// RangedSignal array.
    /// </summary>
    [DefaultValue(-10.0), ValueName("PaduModule.InputRangeMin")]
    public virtual double RangeMin
    {
        get { return rangeMin; }
        set
        {
            if (rangeMin == value) return;
            double oldrange = rangeMin;
            rangeMin = value;

            RangedSignal[] wert = links[0].Analog as RangedSignal[];
            for (int i = 0; i < wert.Length; i++)
            {
                RangedSignal channel = wert[i];
                if (channel.Min == oldrange) channel.Min = value;
                if (channel.X2 == oldrange) channel.X2 = value;
            }
        }
    }

    /// <summary>
    /// Mirror of RangeMin, updating channels whose Max or X1 equals the old maximum.
    /// </summary>
    [DefaultValue(10.0), ValueName("PaduModule.InputRangeMax")]
    public virtual double RangeMax
    {
        get { return rangeMax; }
        set
        {
            if (rangeMax == value) return;
            double oldrange = rangeMax;
            rangeMax = value;

            RangedSignal[] wert = links[0].Analog as RangedSignal[];
            for (int i = 0; i < wert.Length; i++)
            {
                RangedSignal channel = wert[i];
                if (channel.Max == oldrange) channel.Max = value;
                if (channel.X1 == oldrange) channel.X1 = value;
            }
        }
    }

	/// <summary>
    /// Gets the display unit. To be used by GUI
	/// </summary>
    public virtual string DisplayUnit
    {
        get { return "V"; }
    }

	/// <summary>
    /// Gets the column definitions. (Unit, range etc.)
	/// </summary>
	public override ColumnDescriptor[] GetAnalogColumns(LinkDirection direction)
    {
        // Six columns whose widths sum to 1.0; Min and Max edit each channel's own bounds.
        return new ColumnDescriptor[] 
        {
            new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.50f),
            new ColumnDescriptor("Unit", "Unit", EditorKind.TextEdit, 0.1f),
            new ColumnDescriptor("Min", "Min", EditorKind.MinMaxEdit, 0.12f),
            new ColumnDescriptor("Max", "Max", EditorKind.MinMaxEdit, 0.12f),
            new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f),
            new ColumnDescriptor("CurrentValue", "CurrentValue", EditorKind.ReadOnlyTextEdit, 0.1f)
        };
    }

	#endregion

    protected override void CreateLinks()
    {
        FobDevice link = new FobDevice(this, string.Empty, LinkDirection.Primary);

        // The array is created as RangedSignal[] though typed ScaledSignal[], which keeps the
        // RangedSignal[] casts in the range setters working.
        ScaledSignal[] analogs = new RangedSignal[8];
        SignalBase[] digitals = new SignalBase[8];
        for (int i = 0; i < 8; i++)
        {
            analogs[i] = new RangedSignal(link, i, -10.0, 10.0);
            digitals[i] = new SignalBase(link, i);
        }
        link.Analog = analogs;
        link.Digital = digitals;

        this.links = new FobLinkModule[1];
        this.links[0] = link;
    }

    protected override XmlElement SaveToXml(XmlDocument doc, bool copy, bool onlyModules)
    {
        XmlElement node = null;

        node = base.SaveToXml(doc, copy, false);
        XmlHelper.AddElement(node, "RangeMin", this.rangeMin);
        XmlHelper.AddElement(node, "RangeMax", this.rangeMax);
        if (onlyModules)
            AppendSME(doc, copy, node);
        return node;
    }

    protected override void LoadFromXml(XmlNode node, int version, bool copy, bool onlyModules)
    {
        base.LoadFromXml(node, version, copy, onlyModules);
        // Assigns the fields directly, bypassing the setters, so no channel is adjusted to the
        // loaded range.
        this.rangeMin = XmlHelper.LoadElementDouble(node, "RangeMin", this.rangeMin);
        this.rangeMax = XmlHelper.LoadElementDouble(node, "RangeMax", this.rangeMax);
    }

    internal override void SerializeSettings(bool write, SettingsSerializer top)
    {
        double tempMin = RangeMin;
        double tempMax = RangeMax;
        // Both bounds are limited to ±1e35. When write is true they are applied through the
        // setters, so channels still on the old bounds are updated before the base settings run.
        top.Exchange(write, 53, ref tempMin, tempMin, -1e35, 1e35);
        top.Exchange(write, 54, ref tempMax, tempMax, -1e35, 1e35);
        if (write)
        {
            RangeMin = tempMin;
            RangeMax = tempMax;
        }

        base.SerializeSettings(write, top);
    }
}
