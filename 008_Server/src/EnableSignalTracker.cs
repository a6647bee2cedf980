/*
 * Groups measurement-line configurations by enable signal and turns a lasting change of that
 * signal into temporary disabling of the whole group. BuildGroups walks the MLs in order. A line
 * with a real enable signal opens a group, and the offset configurations that follow it join that
 * group. A line that is always or never enabled closes the group, so the offsets after it belong
 * to none. CheckEnableSignals reads each group's signal from the current time, counts how long it
 * has differed from the group's state, and past MaxGap flips TempDisabled on all members and
 * returns true.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using qualelia;
using qualelia.Server.Archiver;

internal class EnableSignalTracker
{
	protected class EnableGroup
	{
		public bool IsEnabled;

		/// <summary>
		/// Accumulated time, in cursor xBase units, that the signal has disagreed with IsEnabled.
		/// It is reset to 0 by any agreeing sample.
		/// </summary>
		public int Distance;

		public IChannelIterator SignalCursor;

		public List<MLConfiguration> Members;

		public EnableGroup()
		{
			Members = new List<MLConfiguration>();
		}
	}

	protected List<EnableGroup> groups;

	/// <summary>
	/// Threshold that Distance must exceed before a change counts.
	/// </summary>
	protected static int MaxGap = 20000000;

	public EnableSignalTracker()
	{
		groups = new List<EnableGroup>();
	}

	public void BuildGroups(QdrLevelConfiguration configuration, ChannelList signals)
	{
		groups.Clear();
		EnableGroup group = null;
		for (int i = 0; i < configuration.MLs.Count; i++)
		{
			MLOffsetConfiguration mLOffsetConfiguration = configuration.MLs[i] as MLOffsetConfiguration;
			// Offsets join the most recent open group. The as-cast yields null for other types, so
			// this also filters them out.
			if (mLOffsetConfiguration is MLOffsetConfiguration)
			{
				if (group != null)
				{
					group.Members.Add(mLOffsetConfiguration);
				}
				continue;
			}
			// Any non-offset entry ends the current group, even when it starts no new one.
			group = null;
			MLConfiguration mLConfiguration = configuration.MLs[i] as MLConfiguration;
			if (mLConfiguration.Enable != MLConfiguration.AlwaysEnable && mLConfiguration.Enable != MLConfiguration.NeverEnable)
			{
				group = new EnableGroup();
				SignalId enable = mLConfiguration.Enable;
				group.SignalCursor = signals.GetChannel(enable);
				group.IsEnabled = !mLConfiguration.TempDisabled;
				// Starting at MaxGap means the very first disagreeing sample already exceeds it,
				// as long as xBase is positive.
				group.Distance = MaxGap;
				group.Members.Add(mLConfiguration);
				groups.Add(group);
			}
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool CheckEnableSignals()
	{
		if (groups.Count == 0)
		{
			return false;
		}
		bool result = false;
		foreach (EnableGroup item in groups)
		{
			IChannelIterator cursor = item.SignalCursor;
			cursor.GotoX(TimeBounds.Current);
			if (cursor.IsEob())
			{
				continue;
			}
			do
			{
				if (cursor.CurrentBool != item.IsEnabled)
				{
					// After a reset to 0 with xBase 5000000, four disagreeing samples reach
					// 20000000, which is not over MaxGap. The fifth reaches 25000000 and triggers.
					item.Distance = cursor.xBase + item.Distance;
					if (item.Distance > MaxGap)
					{
						result = true;
						// A low signal disables all members and a high one enables them.
						bool disabled = !cursor.CurrentBool;
						foreach (MLConfiguration member in item.Members)
						{
							member.TempDisabled = disabled;
						}
						string arg = (!cursor.CurrentBool) ? "FALSE" : "TRUE";
						AcquisitionLog.Info("The enable signal of {0} has changed to {1} --> the QDR datastore will be restarted with the new configuration", item.Members[0].Name, arg);
						// Leaves only this group's scan. The remaining groups are still checked,
						// and all their changes can be applied in the same call.
						break;
					}
				}
				else
				{
					item.Distance = 0;
				}
				cursor.Next();
			}
			while (!cursor.IsEob());
		}
		return result;
	}
}
