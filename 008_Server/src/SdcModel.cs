// The SDC (SIMADYN D / TDC) link model the SDC report manager works on, and the rest of the manager. The SDC
// boards and their shared memory are devices that are not here: a configuration with SDC modules fails its
// start (SubsystemStarts.cs), so the manager's link list stays empty.
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Threading;
using System.Timers;
using qualelia;

/// <summary>An SDC board (its channel id).</summary>
internal interface SdcDevice
{
	ChannelInfo GetChannelInfo();

	/// <summary>The interface (link) the device sits on.</summary>
	InterfaceNode Interface { get; }

	bool CanMap(SignalLink channel);

	bool IsMultiCpu();

	string GetCpuLabel();
}

/// <summary>A configured SDC module with its report channels.</summary>
internal class SdcLink
{
	public bool IsEnabled;

	public bool HasChanged;

	public string Description = string.Empty;

	public ISDCInterfaceLink Link;

	public ArrayList Nodes = new ArrayList();
}

/// <summary>A report channel (mask) of an SDC module.</summary>
internal class SdcChannelBase
{
	public int Index;

	public string Name = string.Empty;

	public bool HasErrors;

	public CSDCRequestInfo.SDCNode Node;

	private bool active = true;

	public bool IsActive()
	{
		return active;
	}

	/// <summary>Clears the channel's error state after a restart (kill = the background task is restarted).</summary>
	public void Update(bool kill)
	{
		HasErrors = false;
		Node = null;
		if (kill)
		{
			active = false;
		}
	}

	public void AddNode(string text, bool ok)
	{
		HasErrors |= !ok;
		if (Node == null)
		{
			Node = new CSDCRequestInfo.SDCNode(Name, ok ? 2 : 0);
		}
		Node.Children.Add(new CSDCRequestInfo.SDCNode(text, ok ? 2 : 0));
	}

	protected void Deactivate()
	{
		active = false;
	}
}

/// <summary>A channel that waits for the acknowledge of its report.</summary>
internal class SdcAcknowledgeChannel : SdcChannelBase
{
	/// <summary>Reads the acknowledge block; true when it brought new data.</summary>
	public unsafe bool ProcessAck(byte* block, ISignalLog log)
	{
		ushort state = *(ushort*)block;
		if (state == 0)
		{
			return false;
		}
		if (state != 1)
		{
			log.LogError("{0} : acknowledge state {1}", Name, state);
			AddNode("Acknowledge state " + state, false);
		}
		Deactivate();
		return true;
	}
}

internal static unsafe partial class NativeHelpers
{
	/// <summary>Copies a text into a fixed-length ANSI field, padded with zeros.</summary>
	public static void CopyString(sbyte* target, string text, int length)
	{
		for (int i = 0; i < length; i++)
		{
			target[i] = (sbyte)(text != null && i < text.Length ? text[i] : '\0');
		}
	}
}

internal partial class TimestampedSample
{
	/// <summary>Now, as the event clock reads it.</summary>
	public DateTime CurrentDateTime
	{
		get { return DateTime.Now; }
	}
}

internal partial class CancelledException
{
	/// <summary>True when the SDC background task has to be restarted.</summary>
	public bool forceKillBgt;
}

internal partial class SdcReportManager
{
	private void PeriodicRestartTimerElapsed(object sender, ElapsedEventArgs e)
	{
		m_periodicRestartPending = true;
	}

	/// <summary>Waits up to the number of seconds for the report to be answered, polling every 'step' tenths of a second.</summary>
	private void waitAsyncTimeout(int seconds, int step)
	{
		m_deadline = DateTime.Now.AddSeconds(seconds);
		while (DateTime.Now < m_deadline && !m_forceDisableReceived.WaitOne(step * 100))
		{
		}
	}

	private void createAddressbookThreadFunc(object state)
	{
		CFCCreateAddressbookArgs args = (CFCCreateAddressbookArgs)state;
		m_eventLog.LogError("Addressbook for {0} can not be created: no SDC board", args.ToString());
	}
}
