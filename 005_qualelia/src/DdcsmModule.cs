/*
 * Describes a DDCSM module with one primary link of 64 analog and 64 digital signals, arranged as
 * eight blocks of eight per drive. The column methods tell the signal grid which signal properties
 * to show, each with a width fraction. CreateLinks builds the signals, names them and stores the
 * link in the inherited links array.
 */
using qualelia;
using qualelia.Utility;
using System;
using qualelia.IoConfiguration;

[Serializable()]
public class DdcsmModule : ModuleBase
{
	public DdcsmModule(IoConfig _hw)
		: base(_hw, DeviceType.DDCSM)
	{
	}

	public override ColumnDescriptor[] GetAnalogColumns(LinkDirection dutype)
	{
		ColumnDescriptor[] rval = null;

		// The six visible column widths add up to 1.0. The Drive column has zero width and false
		// as its last argument, so it stays out of view.
		rval = new ColumnDescriptor[] { 
			new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.5f),
			new ColumnDescriptor("Unit", "Unit", EditorKind.TextEdit, 0.1f),
			new ColumnDescriptor("ScaleGain", "Gain", EditorKind.GainOffsetEdit, 0.12f),
			new ColumnDescriptor("ScaleOffset", "Offset", EditorKind.GainOffsetEdit, 0.12f),
			new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f),
			new ColumnDescriptor("CurrentValue", "CurrentValue", EditorKind.ReadOnlyTextEdit, 0.1f),
			//non-visual
			new ColumnDescriptor("Drive", "Drive", EditorKind.ReadOnlyTextEdit, 0f, 0, false)
		};
		return rval;
	}

	public override ColumnDescriptor[] GetDigitalColumns(LinkDirection dutype)
	{
		ColumnDescriptor[] rval = null;

		// The visible widths 0.86 + 0.06 + 0.08 add up to 1.0, as in the analog grid.
		rval = new ColumnDescriptor[] { 
			new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.86f),
			new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f),
			new ColumnDescriptor("CurrentValue", "CurrentValue", EditorKind.ReadOnlyTextEdit, 0.08f),
			//non-visual
			new ColumnDescriptor("Drive", "Drive", EditorKind.ReadOnlyTextEdit, 0f, 0, false)
		};
		return rval;
	}

	protected override void CreateLinks()
	{
		FobLinkModule link = null;
		ScaledSignal[]	analog = null;
		SignalBase[] digital = null;
		string driveName = null;

		link = new FobLinkModule(this, "", LinkDirection.Primary);
		analog = new ScaledSignal[64];
		digital = new SignalBase[64];

		driveName = Localizer.GetString("Drive");

		for (int i = 0; i < 64; ++i)
		{
			analog[i] = new ScaledAnalogChannel(link, i);
			analog[i].Type = IoDataType.Integer;
			digital[i] = new DriveSignal(link, i);
			// Index i maps to drive i / 8 and to slot i % 8, and only slots 0 to 4 get a name
			// here. For example, i = 19 gives drive 2 and slot 3, so the name is the localized
			// drive word followed by "2 speed ref".
			switch (i % 8)
			{
				case 0:
					analog[i].Name = string.Format("{0} {1} {2}", driveName, (i / 8).ToString(), "speed act");
					break;
				case 1:
					analog[i].Name = string.Format("{0} {1} {2}", driveName, (i / 8).ToString(), "torq used ref");
					break;
				case 2:
					analog[i].Name = string.Format("{0} {1} {2}", driveName, (i / 8).ToString(), "torq act");
					break;
				case 3:
					analog[i].Name = string.Format("{0} {1} {2}", driveName, (i / 8).ToString(), "speed ref");
					break;
				case 4:
					analog[i].Name = string.Format("{0} {1} {2}", driveName, (i / 8).ToString(), "torq ref to drive");
					break;
			}
		}

		link.linkMode = FobLinkModeEnum.Integer;
		link.modSignals = 32;
		link.Analog = analog;
		link.Digital = digital;

		links = new FobLinkModule[1];
		links[0] = link;
	}
}
