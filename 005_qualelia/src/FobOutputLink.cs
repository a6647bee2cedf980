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
		moduleLinks.Clear();
	}

	public override bool TryAddModule(SignalLink module, int position, ref string error)
	{
		return base.TryAddModule(module, position, ref error);
	}

	public override bool AttachModule(SignalLink module, int position)
	{
		string text = null;
		text = string.Empty;
		bool num = TryAddModule(module, position, ref text);
		module.LastError = text;
		if (!num)
		{
			return false;
		}
		moduleLinks.Add(module);
		module.@do(this, 0);
		g().d();
		return true;
	}

	public override bool DetachModule(SignalLink module)
	{
		int num = moduleLinks.IndexOf(module);
		if (num >= 0)
		{
			Debug.Assert(num == 0);
			moduleLinks.Remove(module);
			module.@do(null, 0);
			g().d();
			return true;
		}
		return false;
	}

	public override DeviceType[] GetDefaultAlarms()
	{
		return GetAlarms(0);
	}

	public override DeviceType[] GetAlarms(int index)
	{
		List<DeviceType> list = null;
		if (HasNoModules())
		{
			FobLink link = this.g();
			if (link != null && link.procMode == bq.FOBM_Mode)
			{
				return null;
			}
			list = new List<DeviceType>();
			list.Add(DeviceType.FobAlarm);
			return LinkBase.a(list);
		}
		return null;
	}

	public override bool HasNoModules()
	{
		return moduleLinks.Count == 0;
	}

	public override int ImageIndex
	{
		get
		{
			FobLink link = this.g();
			if (link != null && link.procMode == bq.FOBM_Mode)
			{
				return 130;
			}
			if (HasNoModules())
			{
				return 34;
			}
			return 35;
		}
	}

	public override int GetDelay(bool output)
	{
		if (z())
		{
			return 10000;
		}
		return 0;
	}

	protected override int GetLinkState()
	{
		if (HasNoModules())
		{
			return 0;
		}
		return -1;
	}
}
