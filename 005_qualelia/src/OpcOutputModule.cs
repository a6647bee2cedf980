/*
 * Configures an output module with a single outgoing link whose analog and digital signals are
 * OpcAnalogSignal2 and OpcDigitalSignal2, each carrying an expression and an item tag. CreateLinks
 * starts that link with no signals, and the factory overrides below supply the concrete signal and
 * array types to the base class's resize helpers, which the count setters call. Validate runs the
 * base checks and then passes every analog and digital signal through SignalValidator. Initialize
 * only forwards to the Listener, if one is attached.
 */
using System;
using System.ComponentModel;

using qualelia;
using qualelia.Utility;

[Serializable]
public class OpcOutputModule : OpcModule , IInitializable
{	

	/// <summary>
	/// Excluded from serialization, so after a deserialize it is null until set again; Initialize
	/// checks for that before calling it.
	/// </summary>
	[NonSerialized]
	public IRefreshable Listener;

	public OpcOutputModule(IoConfig config) : base(config, DeviceType.OPCOut)
	{
	}	
	
	/// <summary>
	/// Only the setter is overridden here; the getter comes from the base class.
	/// </summary>
	override public int NrAnalogSignals 
	{
		set 
		{
			ResizeAnalogSignals(0,value,10000);
		}
	}
	
	override public int NrDigitalSignals 
	{
		set 
		{
			ResizeDigitalSignals(0,value,10000);
		}
	}
	
	/// <summary>
	/// The result is the base result AND-ed with every signal check, and a failure does not stop
	/// the loop, so every signal is still checked. Part 0 takes the analog array of the single link
	/// and part 1 the digital array.
	/// </summary>
	override public bool Validate(ValidationContext mode, bool bReCalc)
	{
		SignalBase[]  signals;
		bool ret = base.Validate(mode, bReCalc);
		foreach(int part in new int[]{0,1})
		{
			if (part == 0)
				signals = links[0].Analog;
			else
				signals = links[0].Digital;

			foreach (SignalBase signal in signals)
			{
				if (!SignalValidator.CheckVarRegSignal(signal, mode, bReCalc))
					ret = false;
			}
		}

		return ret;
	}

	/// <summary>
	/// The mode argument is not used, and the widths add up to 1.0 (0.28 + 0.38 + 0.28 + 0.06).
	/// </summary>
	override public ColumnDescriptor [] GetAnalogColumns(LinkDirection mode)
	{
		ColumnDescriptor [] propertyDescriptors = null;
		propertyDescriptors = new ColumnDescriptor[4];
		propertyDescriptors[0] = new ColumnDescriptor("Name","Name",
			EditorKind.NameCommentEdit , 0.28f);
		propertyDescriptors[1] = new ColumnDescriptor("Info","Expression",
			EditorKind.ExpressionEdit , 0.38f);
		propertyDescriptors[2] = new ColumnDescriptor("ItemTag","ItemTag",
			EditorKind.OPCItemEdit , 0.28f);
		propertyDescriptors[3] = new ColumnDescriptor("Active","Active",
			EditorKind.CheckEdit, 0.06f );
						
		return propertyDescriptors;
	}
	
	/// <summary>
	/// Same layout as the analog columns.
	/// </summary>
	override public ColumnDescriptor [] GetDigitalColumns(LinkDirection mode)
	{
		ColumnDescriptor [] propertyDescriptors = null;
		propertyDescriptors = new ColumnDescriptor[4];
		propertyDescriptors[0] = new ColumnDescriptor("Name","Name",
			EditorKind.NameCommentEdit , 0.28f);
		propertyDescriptors[1] = new ColumnDescriptor("Info","Expression",
			EditorKind.ExpressionEdit , 0.38f);
		propertyDescriptors[2] = new ColumnDescriptor("ItemTag","ItemTag",
			EditorKind.OPCItemEdit , 0.28f);
		propertyDescriptors[3] = new ColumnDescriptor("Active","Active",
			EditorKind.CheckEdit, 0.06f );

		return propertyDescriptors;
	}
	
	/// <summary>
	/// Starts from the base property set and drops Timebase and GroupUpdateTime, so those two are
	/// not offered for this module.
	/// </summary>
	override public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
	{
		PropertyDescriptorCollection ret = null;
      
		ret = base.GetProperties(attributes);
		
		ret.Remove(ret["Timebase"]);
		ret.Remove(ret["GroupUpdateTime"]);

		return ret;
	}
	
	
	public virtual void Initialize()
	{
		if (Listener != null)
			Listener.Refresh();
	}

	/// <summary>
	/// The link starts empty, but its arrays are typed OpcAnalogSignal2 and OpcDigitalSignal2, so
	/// only those signal types can be stored in them.
	/// </summary>
	protected override void CreateLinks()
	{
		SignalLink link = new SignalLink(this, "", LinkDirection.O);		
		link.Analog = new OpcAnalogSignal2[0];
		link.Digital = new OpcDigitalSignal2[0];
				
		links = new SignalLink[1];
		links[0] = link;
	}	
	
	/// <summary>
	/// New signals are bound to links[0], so CreateLinks must have run before any of these
	/// factories is called.
	/// </summary>
	override protected OpcAnalogSignal CreateAnalogSignal(int index)
	{
		return new OpcAnalogSignal2(links[0],index);
	}
	
	override protected OpcDigitalSignal CreateDigitalSignal(int index)
	{
		return new OpcDigitalSignal2(links[0],index);
	}
	
	override protected OpcAnalogSignal[] CreateAnalogSignalArray(int nrSig)
	{
		return new OpcAnalogSignal2[nrSig];
	}
	
	override protected OpcDigitalSignal[] CreateDigitalSignalArray(int nrSig)
	{
		return new OpcDigitalSignal2[nrSig];
	}
}
