// The open sequence of the CPN controller on the alternate (eco) interface (written from ControllerBase's
// callers; ControllerBase.Opening.cs).
using System;

internal partial class LegacyDeviceController
{
	protected override void Initialize() => Opened(NativeMethods.ibase_eco_open(CpIndex, out uint handle), handle);

	public override void Run() => OpenAndStart();

	protected override void RunWorker(object state) => RunAndRelease();

	/// <summary>The setting UsePnio: the controller is driven through the PNIO interface, which takes it
	/// offline itself when closed.</summary>
	private bool UsePnioSetting()
	{
		return string.Equals(System.Configuration.ConfigurationManager.AppSettings["UsePnio"], "true", StringComparison.OrdinalIgnoreCase);
	}
}
