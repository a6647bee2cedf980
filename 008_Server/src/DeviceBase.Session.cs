// The rest of a PROFINET IO device of a CP1616 controller (written from its callers): opening the device,
// reading its module information and stopping its session. The card is a device that is not here: the
// driver stand-in opens no device ("driver not loaded", 266), so the device stays closed.
using System;

partial class DeviceBase
{
	private const uint NoCard = 266u;

	/// <summary>Opens the device on its controller; 0 when done.</summary>
	protected uint Initialize()
	{
		CpLog.Info("Opening device {0} on CP1616 {1}", this.deviceId, this.cp1616Id);
		return NoCard;
	}

	/// <summary>Reads the modules the device has plugged; 0 when done.</summary>
	protected uint readModuleInformation(TimeSpan timeout)
	{
		if (this.deviceHandle == 0xFFFFFFFF)
		{
			return NoCard;
		}
		this.pluggedModules = new System.Collections.Generic.List<ModuleSlot>(this.requiredModules);
		return 0;
	}

	/// <summary>Stops the device's session: its outputs are reset and the session marked stopped.</summary>
	protected void StopSession()
	{
		this.ResetOutputs();
		this.stoppedEvent.Set();
	}
}
