// The rest of the CP1616 controller (written from its callers): the state shown after a configuration
// readout and the hand-over of the controller's slot values. The card and its firmware are a device that
// is not here; without a card no controller is opened, so no slot ever carries data. The open sequence of
// both CPN controllers (DeviceController, LegacyDeviceController): the worker thread opens the controller
// through the driver, whose stand-in refuses the open, so the controller stays offline.
using qualelia.IoConfiguration;

internal abstract partial class ControllerBase
{
	/// <summary>Keeps the handle of an opened controller; logs a refused open.</summary>
	protected void Opened(uint ret, uint handle)
	{
		if (ret != 0)
		{
			CpLog.FormatStatus("Opening controller", CpIndex, ret);
			return;
		}
		Epoch = handle;
	}

	/// <summary>Run of both controllers: opens the controller and reports it started.</summary>
	protected void OpenAndStart()
	{
		StopSignal.Reset();
		Initialize();
		if (Epoch != 0 && !IsStarting)
		{
			OnStarted();
		}
	}

	/// <summary>RunWorker of both controllers: runs the open sequence, then lets the waiting caller on.</summary>
	protected void RunAndRelease()
	{
		try
		{
			Run();
		}
		finally
		{
			OpenGate.Set();
		}
	}

	/// <summary>Shows the controller's operating state after its configuration was read.</summary>
	protected void SetControllerState()
	{
		this.Info.Status = NetworkController.GetStateName(this.Mode);
	}

	/// <summary>Logs the slots of the configuration that carry data to the server.</summary>
	protected void LogAdjustedSignalNames()
	{
		foreach (CPNCtrlSlot slot in this.Info.Slots)
		{
			CpLog.Info("Controller {0}: slot {1} at address {2} ({3} bytes)", this.CpIndex, slot.Slot, slot.LogicalAddress, slot.Length);
		}
	}

	/// <summary>Marks the slots of an operating controller as good; an offline controller delivers nothing.</summary>
	internal void DispatchEvent(IoConfig config, ChannelList channels, IMessageSink messages)
	{
		using (new LockScope(this.SyncRoot))
		{
			foreach (CPNCtrlSlot slot in this.Info.Slots)
			{
				slot.Good = this.IsOperating;
			}
		}
	}
}
