/*
 * Abstract per-card controller state, with a worker started on the thread pool and two recovery
 * paths that reopen it. Open queues RunWorker only when Mode is not 2 and the OpenGate event is
 * signaled, and it resets the gate first. RequestStop and HandleFirmwareException each queue a
 * recovery that calls SetActive, resets the card through Module1 when that path does so, waits 30
 * seconds and calls Open again. Calls into Module1 always use CpIndex + 1 as the card number.
 * SyncRoot guards the card-memory writes in ClearStationData.
 */
using qualelia.IoConfiguration;
using qualelia.Logging;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;

internal abstract partial class ControllerBase
{
	protected abstract void SetActive([MarshalAs(UnmanagedType.U1)] bool active);

	public abstract void Run();

	internal abstract unsafe void ApplyFirmwareBlock(void* block);

	protected abstract void RunWorker(object state);

	protected abstract void SetSlotState(uint slot, [MarshalAs(UnmanagedType.U1)] bool state);

	protected abstract void Initialize();

	/// <summary>
	/// OpenGate starts signaled so the first Open proceeds; ModeChanged and StopSignal start
	/// unsignaled.
	/// </summary>
	public ControllerBase(int cpIndex)
	{
		this.CpIndex = cpIndex;
		this.Epoch = 0U;
		this.IsStarting = false;
		this.Mode = 0;
		this.Tag = "";
		this.Info = new ControllerInfo();
		this.Info.Status = ResourceText.GetString("Offline");
		this.SyncRoot = new object();
		this.PendingRequests = new List<ControllerBase.PendingEntry>();
		this.StopSignal = new ManualResetEvent(false);
		this.OpenGate = new ManualResetEvent(true);
		this.ModeChanged = new ManualResetEvent(false);
	}

	public int Index
	{
		get
		{
			return this.CpIndex;
		}
	}

	public uint CurrentEpoch
	{
		get
		{
			return this.Epoch;
		}
	}

	public uint TotalEvents
	{
		get
		{
			return this.EventCount;
		}
	}

	public bool IsOperating
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			return this.Mode == 2;
		}
	}

	/// <summary>
	/// Adds the index when it is above zero and the controller name in parentheses when set: index
	/// 1 with name Line gives the prefix plus " 1 (Line)", and index 0 with no name gives the bare
	/// prefix.
	/// </summary>
	public string DisplayName
	{
		get
		{
			string text = "CP1616";
			int num = this.CpIndex;
			if (num > 0)
			{
				text = text + " " + num.ToString();
			}
			if (string.IsNullOrEmpty(this.Info.ControllerName))
			{
				return text;
			}
			return text + " (" + this.Info.ControllerName + ")";
		}
	}

	public string TagText
	{
		get
		{
			return this.Tag;
		}
	}

	public void Open()
	{
		// WaitOne(0) only tests the gate without blocking; resetting it before queueing turns
		// later Open calls into no-ops until the gate is set again.
		if (this.Mode != 2 && this.OpenGate.WaitOne(0, false))
		{
			CpLog.Info("Open called for controller {0}", this.CpIndex);
			this.IsStarting = false;
			this.OpenGate.Reset();
			ThreadPool.UnsafeQueueUserWorkItem(new WaitCallback(this.RunWorker), null);
		}
	}

	public void Shutdown()
	{
		this.SetActive(false);
	}

	public virtual void OnCycle()
	{
	}

	internal void OnStarted()
	{
	}

	internal void CountEvent()
	{
		this.EventCount += 1U;
	}

	internal void SetMode(int mode)
	{
		this.Mode = mode;
		CpLog.Info("Controller mode change received : new mode = {0}", NetworkController.GetStateName(mode));
		// ModeChanged is a manual-reset event, so it stays signaled for every waiter until
		// something resets it.
		this.ModeChanged.Set();
	}

	internal void RequestStop()
	{
		CpLog.Info("Controller {0} received stop request", this.CpIndex);
		qualeliaLogger.Log(Level.Warning, ResourceText.GetFormatted1("PNStopReq", this.CpIndex));
		ThreadPool.QueueUserWorkItem(new WaitCallback(this.ResetAfterStop), null);
	}

	internal unsafe void ClearStationData(ushort station)
	{
		using (new LockScope(this.SyncRoot))
		{
			// A null memory pointer returns without touching any slot.
			byte* buffer = (byte*)(void*)Module1.GetCardMemory(this.CpIndex + 1, 3);
			if (buffer == null)
			{
				return;
			}
			buffer += 1048576;
			foreach (CPNCtrlSlot cpnctrlSlot in this.Info.Slots)
			{
				if (cpnctrlSlot.Station == station)
				{
					// Zeroes the byte just past each matching slot, counted from 1048576 bytes
					// into the region; Offset 10 and Length 4 clear byte 1048590.
					buffer[(int)cpnctrlSlot.Offset + (int)cpnctrlSlot.Length] = 0;
				}
			}
		}
	}

	internal void HandleFirmwareException()
	{
		CpLog.Error("Firmware exception occured on controller {0}", this.CpIndex);
		qualeliaLogger.Log(Level.Exception, ResourceText.GetFormatted1("PNFwException", this.CpIndex));
		ThreadPool.QueueUserWorkItem(new WaitCallback(this.ResetCard), null);
	}

	internal void ResetAfterStop(object state)
	{
		this.SetActive(false);
		// RequestStop queues this with a null state, so that path skips the card reset and only
		// waits before reopening.
		if (state != null)
		{
			CpLog.Info("Resetting CP1616 {0}", this.CpIndex);
			Module1.ResetCard(this.CpIndex + 1);
		}
		Thread.Sleep(30000);
		this.Open();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	protected void ResetCard(object state)
	{
		// The dump is taken before the card is reset, and the 30-second sleep then holds a pool
		// thread until Open runs.
		this.SaveFirmwareDump();
		this.SetActive(true);
		CpLog.Info("--> resetting card {0}", this.CpIndex);
		Module1.ResetCard(this.CpIndex + 1);
		Thread.Sleep(30000);
		this.Open();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	protected void SaveFirmwareDump()
	{
		string dumpPath;
		DateTime now = DateTime.Now;
		// The timestamp has one-second resolution and uses dots instead of colons, which Windows
		// file names do not allow; two dumps in the same second share one path.
		dumpPath = AppPaths.GetFullPath("log\\profinetcrash_" + now.ToString("yyyy-MM-dd_HH.mm.ss") + ".txt");
		CpLog.Error("Exception detected --> saving firmware dump in {0}", dumpPath);
		new ProjectKey(this.CpIndex).WriteTo(dumpPath);
	}

	protected int CompareSignals(AnalogChannel2 first, AnalogChannel2 second)
	{
		if (first.ModuleLink.module.ModuleNr != second.ModuleLink.module.ModuleNr)
		{
			return first.ModuleLink.module.ModuleNr - second.ModuleLink.module.ModuleNr;
		}
		int num = first.offset;
		int num2 = second.offset;
		if (num != num2)
		{
			return num - num2;
		}
		// Ties on module and offset put non-O channels before O channels: first O and second not O
		// returns 1.
		if ((first.Direction == LinkDirection.O) != (second.Direction == LinkDirection.O))
		{
			int order = 1;
			if (first.Direction != LinkDirection.O)
			{
				order = -order;
			}
			return order;
		}
		// Larger Incr values then sort first: Incr 2 against 4 returns 2, which places the first
		// channel after the second; signal number breaks the last tie in ascending order.
		int num4 = AnalogChannel2.Incr[(int)first.Type];
		num = AnalogChannel2.Incr[(int)second.Type];
		if (num4 != num)
		{
			return num - num4;
		}
		return (int)(first.Id.SignalNr - second.Id.SignalNr);
	}

	protected int CpIndex;

	protected ControllerInfo Info;

	protected uint Epoch;

	protected uint EventCount;

	protected int Mode;

	protected string Tag;

	protected bool IsStarting;

	protected object SyncRoot;

	protected ManualResetEvent ModeChanged;

	protected ManualResetEvent StopSignal;

	protected ManualResetEvent OpenGate;

	protected List<ControllerBase.PendingEntry> PendingRequests;

	protected class PendingEntry
	{
		public PendingEntry(int primary, int secondary)
		{
			this.Primary = primary;
			this.Secondary = secondary;
		}

		public int Primary;

		public int Secondary;
	}
}
