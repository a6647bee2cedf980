/*
 * Configures an input module with one primary link that is pre-filled with 32 analog and 32
 * digital signals, each of which holds a default value. The counts are read straight from the link
 * arrays and changed through the base class's ResizeAnalogSignals and ResizeDigitalSignals. The
 * column lists define how the signals are edited: name, unit, default value and the active flag.
 */
using System;


[Serializable]
public class QPanelInputModule : ModuleBase , ISignalModule
{
	public QPanelInputModule(IoConfig config)
		   :base(config, DeviceType.QPanelInput)
	{			
	}

	/// <summary>
	/// The mode argument is not used, and the widths add up to 1.0 (0.68 + 0.1 + 0.16 + 0.06).
	/// </summary>
	public override ColumnDescriptor [] GetAnalogColumns(LinkDirection mode)
	{
		ColumnDescriptor [] propertyDescriptors = null;
		propertyDescriptors = new ColumnDescriptor[4];
		propertyDescriptors[0] = new ColumnDescriptor("Name","Name",
			EditorKind.NameCommentEdit , 0.68f);
		propertyDescriptors[1] = new ColumnDescriptor("Unit","Unit",
			EditorKind.TextEdit , 0.1f);
		propertyDescriptors[2] = new ColumnDescriptor("DefaultValue","DefaultValue",
			EditorKind.FloatEdit, 0.16f );
		propertyDescriptors[3] = new ColumnDescriptor("Active","Active",
			EditorKind.CheckEdit, 0.06f );
		return propertyDescriptors;
	}

	/// <summary>
	/// Digital signals have no unit column, and the widths again add up to 1.0. The default is
	/// picked from a 0/1 combo, which matches the 0..1 clamp in DefaultDigitalSignal.
	/// </summary>
	public override ColumnDescriptor [] GetDigitalColumns(LinkDirection mode)
	{
		ColumnDescriptor [] propertyDescriptors = null;
		propertyDescriptors = new ColumnDescriptor[3];
		propertyDescriptors[0] = new ColumnDescriptor("Name","Name",
			EditorKind.NameCommentEdit , 0.78f);
		propertyDescriptors[1] = new ColumnDescriptor("DefaultValue","DefaultValue",
			EditorKind.ComboEdit_0_1, 0.16f );
		propertyDescriptors[2] = new ColumnDescriptor("Active","Active",
			EditorKind.CheckEdit, 0.06f );
		return propertyDescriptors;
	}

	
	/// <summary>
	/// The getter reports the length of the single link's analog array, and the setter leaves the
	/// resizing to the base class.
	/// </summary>
	[ValueName("ReflMemModule.NrAnalogSignals")]
	virtual public int NrAnalogSignals
	{
		get
		{
			int ret = links[0].Analog.Length;				
				
			return ret;
		}
		set
		{
			ResizeAnalogSignals(0,value);
		}
	}

	[ValueName("ReflMemModule.NrDigitalSignals")]
	virtual public int NrDigitalSignals
	{
		get
		{
			int ret = links[0].Digital.Length;				

			return ret;
		}
		set
		{
			ResizeDigitalSignals(0,value);
		}
	}	
	
	/// <summary>
	/// All 32 slots are filled so that no array element is null, and each signal gets its own array
	/// position as its index.
	/// </summary>
	protected override void CreateLinks()
	{
		SignalLink link = new SignalLink(this,"",LinkDirection.Primary);
		link.Analog = new DefaultAnalogSignal[32];
		link.Digital = new DefaultDigitalSignal[32];
				
		for (int i = 0;i<32;i++)
		{
			link.Analog[i] = new DefaultAnalogSignal(link, i);
			link.Digital[i] = new DefaultDigitalSignal(link, i);
		}
		
		links = new SignalLink[1];
		links[0] = link;
	}
}
