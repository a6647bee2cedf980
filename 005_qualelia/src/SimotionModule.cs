/*
 * Defines a controller module with one primary link that carries eight analog signals and no
 * digital signals. Names, units and comments for the signals come from localized strings. Signal
 * addresses are spaced two apart from a base address, which the Address property reads from the
 * first signal and writes to all eight. Column layouts for the analog and digital grids are fixed.
 * The property list adds Address wrapped with the module's lock flag.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

[global::System.Serializable]
public class SimotionModule : ModuleBase, IControllerModule
{
	public SimotionModule(IoConfig config)
		: base(config, DeviceType.PNSimotion)
	{
		swapMode = ByteSwapMode.SwapOnDatatype;
		SwapDigitals = true;
	}

	[ValueName("PNSimotionModule.Address")]
	public int Address
	{
		get
		{
			return (links[0].Analog[0] as AnalogSignal4).Address;
		}
		set
		{
			// Negative values clamp to zero. A base of 10 gives the signals addresses 10, 12 and
			// so on up to 24.
			value = Math.Max(0, value);
			// This depends on Analog still holding the AnalogSignal4 array that CreateLinks
			// assigns.
			AnalogSignal4[] array = links[0].Analog as AnalogSignal4[];
			for (int i = 0; i < array.Length; i++)
			{
				array[i].Address = value + i * 2;
			}
		}
	}

	public virtual bool IsSimotion => true;

	public override ColumnDescriptor[] GetAnalogColumns(LinkDirection direction)
	{
		// The six width fractions add up to 1.0 (0.6 + 3×0.08 + 0.06 + 0.1).
		return new ColumnDescriptor[6]
		{
			new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.6f),
			new ColumnDescriptor("Unit", "Unit", EditorKind.TextEdit, 0.08f),
			new ColumnDescriptor("ScaleGain", "Gain", EditorKind.GainOffsetEdit, 0.08f),
			new ColumnDescriptor("ScaleOffset", "Offset", EditorKind.GainOffsetEdit, 0.08f),
			new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f),
			new ColumnDescriptor("CurrentValue", "CurrentValue", EditorKind.ReadOnlyTextEdit, 0.1f)
		};
	}

	public override ColumnDescriptor[] GetDigitalColumns(LinkDirection direction)
	{
		// The three width fractions also total 1.0 (0.86 + 0.06 + 0.08).
		return new ColumnDescriptor[3]
		{
			new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.86f),
			new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f),
			new ColumnDescriptor("CurrentValue", "CurrentValue", EditorKind.ReadOnlyTextEdit, 0.08f)
		};
	}

	public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
	{
		PropertyDescriptorCollection propertyDescriptorCollection = null;
		PropertyDescriptor descriptor = null;
		propertyDescriptorCollection = TypeDescriptor.GetProperties(this, attributes, true);
		PropertyDescriptorCollection properties = base.GetProperties(attributes);
		// The Address descriptor comes from this object's own properties and is added to the base
		// collection together with the bLocked flag.
		descriptor = propertyDescriptorCollection["Address"];
		properties.Add(new LockedPropertyDescriptor(descriptor, bLocked));
		return properties;
	}

	protected override void CreateLinks()
	{
		links = new SignalLink[1]
		{
			new SignalLink(this, string.Empty, LinkDirection.Primary)
		};
		AnalogSignal4[] array = new AnalogSignal4[8];
		for (int i = 0; i < 8; i++)
		{
			// Signal i starts at address i*2, the same spacing the Address setter keeps, so signal
			// 3 gets address 6.
			array[i] = new AnalogSignal4(links[0], i, i * 2, IoDataType.Analog);
			array[i].Name = Localizer.GetString("SimotionName" + i);
			array[i].Unit = Localizer.GetString("SimotionUnit" + i);
			array[i].Comment1 = Localizer.GetString("SimotionComment" + i);
		}
		links[0].Analog = array;
		links[0].Digital = new DigitalSignal2[0];
	}
}
