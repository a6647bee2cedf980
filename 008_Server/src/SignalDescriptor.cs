// The hardware address SignalComparer sorts signals by: the board (the interface of the signal's module link), the
// link on it (slot), the place of the module on the link (station) and the module number. A signal whose module
// is attached to no link has none.
internal class SignalDescriptor
{
	private readonly int board;
	private readonly int slot;
	private readonly int station;
	private readonly int module;

	public SignalDescriptor(SignalLink link)
	{
		board = (int)link.link.Interface.Id.Key;
		slot = link.link.Nr;
		station = link.InterfacePos;
		module = link.module.ModuleNr;
	}

	public int GetBoard() { return board; }

	public int GetSlot() { return slot; }

	public int GetStation() { return station; }

	public int GetModule() { return module; }
}

internal static class SignalDescriptors
{
	public static bool HasDescriptor(this SignalBase signal)
	{
		return signal.ModuleLink != null && signal.ModuleLink.link != null && signal.ModuleLink.link.Interface != null;
	}

	public static SignalDescriptor GetDescriptor(this SignalBase signal)
	{
		return new SignalDescriptor(signal.ModuleLink);
	}
}
