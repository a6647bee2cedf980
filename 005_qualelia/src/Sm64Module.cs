/*
 * Models an SM64 module whose signals sit on one input link, with an extra output link when the
 * configuration runs in logic mode. The LinkMode property reads and writes the first link's mode,
 * so the links must exist before it is used. Both XML and the settings serializer store that mode
 * as an integer.
 */
using qualelia;
using qualelia.Utility;
using System;
using System.Xml;
using qualelia.IoConfiguration;
using System.ComponentModel;

[Serializable()]
public class Sm64Module : ModuleBase
{
	public Sm64Module(IoConfig _hw)
		: base(_hw, DeviceType.Sm64)
	{
	}

	#region Modules
	[ValueName("SM64Module.LinkMode")]
	[DefaultValue(FobLinkModeEnum.Auto)]
	public FobLinkModeEnum LinkMode
	{
		get { return ((FobLinkModule)links[0]).linkMode; }
		set { ((FobLinkModule)links[0]).SetLinkMode(value); }
	}

	#endregion

	#region Internal Functions
	/// <summary>
	/// signal name columns to display
	/// </summary>
	public override ColumnDescriptor[] GetAnalogColumns(LinkDirection dutype)
	{
		ColumnDescriptor[] props = null;
		
		// These are the same visible columns as the DDCSM analog grid, without the hidden Drive
		// column, and their widths add up to 1.0.
		props = new ColumnDescriptor[] { 
				new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.5f),
				new ColumnDescriptor("Unit", "Unit", EditorKind.TextEdit, 0.1f),
				new ColumnDescriptor("ScaleGain", "Gain", EditorKind.GainOffsetEdit, 0.12f),
				new ColumnDescriptor("ScaleOffset", "Offset", EditorKind.GainOffsetEdit, 0.12f),
				new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f),
				new ColumnDescriptor("CurrentValue", "CurrentValue", EditorKind.ReadOnlyTextEdit, 0.1f)
		};

		return props;
	}
	/// <summary>
	/// creates links for calculation
	/// </summary>
	protected override void CreateLinks()
	{
		ScaledSignal[] analog = null;
		SignalBase[] digital = null;
		// The array size follows the logic-mode flag at the moment of creation, so links[1] exists
		// only when that flag was set.
		if (IoConfig.QualeliaLogicMode)
			links = new FobLinkModule[2];
		else
			links = new FobLinkModule[1];
		//input
		links[0] = new FobLinkModule(this, "Input", LinkDirection.Primary);
		//64 analog signals
		analog = new ScaledSignal[64];
		digital = new SignalBase[64];
		for (int i = 0; i < 64; i++)
		{
			analog[i] = new ScaledSignal(links[0], i);
			digital[i] = new SignalBase(links[0], i);
		}
		links[0].Analog = analog;
		links[0].Digital = digital;
		if (IoConfig.QualeliaLogicMode)
		{
			//output
			links[1] = new FobLinkModule(this, "Output", LinkDirection.O);
			analog = new ScaledSignal[64];
			digital = new SignalBase[64];
			for (int i = 0; i < 64; i++)
			{
				// Output signals are numbered i + 64, so their indices 64 to 127 follow the 64
				// input indices. Each signal's direction is set to O to match its link.
				analog[i] = new ScaledSignal(links[1], i + 64);
				analog[i].direction = LinkDirection.O;
				digital[i] = new SignalBase(links[1], i + 64);
				digital[i].direction = LinkDirection.O;
			}
			links[1].Analog = analog;
			links[1].Digital = digital;
		}
	}

	protected override XmlElement SaveToXml(XmlDocument doc, bool bStoreIDs, bool bSME)
	{
		XmlElement hwnode = base.SaveToXml(doc, bStoreIDs, false);
		XmlHelper.AddElement(hwnode, "LinkMode", (int)this.LinkMode);
		if (bSME)
			this.AppendSME(doc, bStoreIDs, hwnode);
		return hwnode;
	}
	protected override void LoadFromXml(XmlNode node, int iVersion, bool bSME, bool bManual)
	{
		// The mode currently set is the fallback when the element is absent, and it is applied
		// before the base class loads the rest.
		this.LinkMode = (FobLinkModeEnum)XmlHelper.LoadElementInt(node, "LinkMode", (int)this.LinkMode);
		base.LoadFromXml(node, iVersion, bSME, bManual);
	}
	internal override void SerializeSettings(bool bInit, SettingsSerializer helper)
	{
		int mode = (int)LinkMode;
		// Key 34 exchanges the mode with the current value as the default and accepts 0 up to
		// int.MaxValue. On load, the value goes through the property setter.
		helper.Exchange(bInit, 34, ref mode, mode, 0, int.MaxValue);
		if (bInit)
			LinkMode = (FobLinkModeEnum)mode;

		base.SerializeSettings(bInit, helper);
	}
	#endregion


}
