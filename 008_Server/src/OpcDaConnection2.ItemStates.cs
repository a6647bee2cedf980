// The rest of OpcDaConnection2: the OPC module (machine) it acquires, the item states handed on to the
// consumers and callbacks of their items, and the reader that polls servers without a data callback.
using System;
using System.Threading;
using OPC.Common;
using OPCDA;
using OPCDA.NET;

unsafe partial class OpcDaConnection2
{
	/// <summary>Each item state goes to the consumers and callbacks of its item (the client handle is the item's place).</summary>
	private void ProcessStates(OPCItemState[] states)
	{
		if (states == null)
		{
			return;
		}
		foreach (OPCItemState state in states)
		{
			int index = state.HandleClient;
			if (index >= 0 && index < this.subscriptions.Length)
			{
				foreach (ItemCallback callback in this.subscriptions[index].callbacks)
				{
					callback(state);
				}
			}
		}
	}
}

/// <summary>Polls the cache of a server that has no data callback (ReadData), at the acquisition timebase.</summary>
internal class FallbackReader : IDisposable
{
	private readonly OpcDaConnection2 owner;
	private Timer timer;

	public FallbackReader(OpcDaConnection2 owner)
	{
		this.owner = owner;
	}

	public void Start(uint period)
	{
		timer = new Timer(delegate { owner.ReadData(); }, null, 0, Math.Max(1, (int)period));
	}

	public void Dispose()
	{
		if (timer != null)
		{
			timer.Dispose();
			timer = null;
		}
	}
}

/// <summary>The counter of the acquisition groups: each group takes the next number as its handle (and default name).</summary>
internal static class GroupCounter
{
	internal static int NextGroupId;
}

/// <summary>The OPC module (IO configuration) an acquisition group is for: its server, group and signals.</summary>
internal partial class MachineHelper
{
	/// <summary>The fastest update rate (ms) the server gives.</summary>
	public int minTimebase;

	private OpcModule module;

	/// <summary>The acquisition timebase in ms.</summary>
	public int GetTimebase()
	{
		return Math.Max(1, module.Timebase / 10000);
	}

	/// <summary>Connects the module's OPC server (a remote one with the module's account).</summary>
	public OpcServer CreateServer()
	{
		OpcServer server = new OpcServer();
		int result = module._Deleted.UserName.Length == 0 && OpcModule.IsLocalComputer(module.ComputerName)
			? server.Connect(module.OPCServerName)
			: server.Connect(module.UserAccount, module.OPCServerName);
		if (HRESULTS.Failed(result))
		{
			throw new ServerException("OPCConnectFailed", module.OPCServerName, module.ComputerName, OpcResultText.resultToString(result));
		}
		return server;
	}

	public string GetServerName()
	{
		return module.OPCServerName;
	}

	public string GetGroupName()
	{
		return module.GroupName;
	}

	public string GetMachineName()
	{
		return module.ComputerName;
	}

	public string GetDisplayName()
	{
		return module.Name;
	}

	/// <summary>The signals of the module.</summary>
	public SignalBase[] GetChannels()
	{
		return module.AnalogSignals(LinkDirection.Primary, true);
	}
}
