/*
 * The trigger module of the virtual interface (DeviceType.TriggerMod): its analog signals are the
 * triggers that the archiver's trigger pools name. Each trigger holds a trigger expression (the
 * "Expression" column), which the server computes each cycle like the signals of the virtual module;
 * a value other than 0 means the trigger is set. Name and comment name the trigger event.
 */
using System;

[Serializable]
public class TriggerModule : ModuleBase, ISignalModule
{
	public TriggerModule(IoConfig config)
		: base(config, DeviceType.TriggerMod)
	{
	}

	public override ColumnDescriptor[] GetAnalogColumns(LinkDirection mode)
	{
		ColumnDescriptor[] propertyDescriptors = new ColumnDescriptor[3];
		propertyDescriptors[0] = new ColumnDescriptor("Name", "Name",
			EditorKind.NameCommentEdit, 0.3f);
		propertyDescriptors[1] = new ColumnDescriptor("Info", "Expression",
			EditorKind.TriggerExpressionEdit, 0.64f);
		propertyDescriptors[2] = new ColumnDescriptor("Active", "Active",
			EditorKind.CheckEdit, 0.06f);
		return propertyDescriptors;
	}

	public override ColumnDescriptor[] GetDigitalColumns(LinkDirection mode)
	{
		return new ColumnDescriptor[0];
	}

	protected override void CreateLinks()
	{
		SignalLink link = new SignalLink(this, "", LinkDirection.Primary);
		link.Analog = new TriggerSignal[32];
		link.Digital = new SignalBase[0];

		for (int i = 0; i < 32; i++)
		{
			link.Analog[i] = new TriggerSignal(link, i);
		}

		links = new SignalLink[1];
		links[0] = link;
	}
}

/// <summary>a trigger of the trigger module: computed from its trigger expression, as the signals
/// of the virtual module are</summary>
[Serializable]
public class TriggerSignal : LinkAnalogPoint
{
	public TriggerSignal(SignalLink link, int nr)
		: base(link, nr)
	{
	}
}
