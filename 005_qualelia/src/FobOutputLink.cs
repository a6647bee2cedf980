/*
 * Represents an output link that starts with no modules and attaches modules at position 0 once
 * the allow-check passes. The bitmask counts as set while no module is attached. That state,
 * together with the owning link's processor mode, decides the offered module types, the image
 * index and the bitmask value. Both adding and removing a module end with the owning link
 * rechecking its connections.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;

[global::System.Serializable]
public class FobOutputLink : FobLink2
{
	[NonSerialized]
	protected unsafe byte* nativeBuffer;

	public unsafe byte* NativeBuffer => nativeBuffer;

	public FobOutputLink(int index, InterfaceNode parent)
		: base(index, parent, LinkDirection.O)
	{
		// The base constructor's module list is cleared, so a new output link reports its bitmask
		// as set.
		moduleLinks.Clear();
	}

	public override bool IsAllowToAddModule(SignalLink module, int position, ref string error)
	{
		return base.IsAllowToAddModule(module, position, ref error);
	}

	public override bool TryAddModule(SignalLink module, int position)
	{
		string text = null;
		text = string.Empty;
		bool num = IsAllowToAddModule(module, position, ref text);
		// The check's error text is stored on the module even when the add succeeds, replacing any
		// earlier error.
		module.Error = text;
		if (!num)
		{
			return false;
		}
		moduleLinks.Add(module);
		module.Attach(this, 0);
		GetLink().CheckConnections();
		return true;
	}

	public override bool RemoveModule(SignalLink module)
	{
		int num = moduleLinks.IndexOf(module);
		if (num >= 0)
		{
			Debug.Assert(num == 0);
			moduleLinks.Remove(module);
			module.Attach(null, 0);
			GetLink().CheckConnections();
			return true;
		}
		return false;
	}

	public override DeviceType[] GetModuleTypes()
	{
		return GetModuleTypes(0);
	}

	public override DeviceType[] GetModuleTypes(int index)
	{
		List<DeviceType> list = null;
		// FobAlarm is offered only when nothing is attached and the link is not in FOBM mode;
		// otherwise the result is null.
		if (IsBitmaskSet())
		{
			FobLink link = this.GetLink();
			if (link != null && link.ProcessorMode == FobProcessorMode.FOBM_Mode)
			{
				return null;
			}
			list = new List<DeviceType>();
			list.Add(DeviceType.FobAlarm);
			return LinkBase.ToDeviceTypeArray(list);
		}
		return null;
	}

	public override bool IsBitmaskSet()
	{
		return moduleLinks.Count == 0;
	}

	public override int ImageIndex
	{
		get
		{
			FobLink link = this.GetLink();
			// FOBM mode takes precedence: its image 130 is returned before the attached state is
			// checked.
			if (link != null && link.ProcessorMode == FobProcessorMode.FOBM_Mode)
			{
				return 130;
			}
			if (IsBitmaskSet())
			{
				return 34;
			}
			return 35;
		}
	}

	public override int GetDelay(bool output)
	{
		// The delay is 10000 while in use and 0 otherwise; the output argument has no effect.
		if (IsInUse())
		{
			return 10000;
		}
		return 0;
	}

	protected override int GetBitmaskValue()
	{
		if (IsBitmaskSet())
		{
			return 0;
		}
		return -1;
	}
}
