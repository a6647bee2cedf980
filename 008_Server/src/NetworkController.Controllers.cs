// The rest of the CP1616 network controller (written from its callers): the controllers the configuration
// uses and the interrupt vectors the driver routes, and the board identity of an interface of the IO
// configuration. The cards are a device that is not here (the driver stand-in opens none).
using System.Collections.Generic;
using qualelia;
using qualelia.IoConfiguration;

partial class NetworkController
{
	/// <summary>The controllers of the configuration; with operating, only those in OPERATE mode.</summary>
	private List<ControllerBase> FindControllers(IoConfig config, bool operating, bool all)
	{
		List<ControllerBase> result = new List<ControllerBase>();
		foreach (ControllerBase controller in this.controllers)
		{
			if (all || !operating || controller.IsOperating)
			{
				result.Add(controller);
			}
		}
		return result;
	}

	/// <summary>A vector of the driver's PCI interrupt routing is in use.</summary>
	private void HandleInterrupt(int vector)
	{
		CpLog.Info("PCI interrupt vector {0} in use", vector);
	}
}

internal partial class ProfinetInfoProvider
{
	public virtual CProfinetInfo GetInfo()
	{
		return new CProfinetInfo();
	}
}

/// <summary>The board identity of an interface of the IO configuration, as the driver keys it.</summary>
internal static class InterfaceEntryExtensions
{
	public static ChannelInfo GetChannelInfo(this InterfaceNode entry)
	{
		return new ChannelInfo(entry.Id.Key);
	}

	public static ResultCode GetBoardType(this InterfaceNode entry)
	{
		return entry.Id.Type == ConnectionType.CP1616 ? ResultCode.Cp1616 : ResultCode.None;
	}
}
