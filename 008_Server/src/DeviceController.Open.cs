// The open sequence of the CPN controller (written from ControllerBase's callers; ControllerBase.Opening.cs).

internal partial class DeviceController
{
	protected override void Initialize() => Opened(NativeMethods.ibase_open(CpIndex, out uint handle), handle);

	public override void Run() => OpenAndStart();

	protected override void RunWorker(object state) => RunAndRelease();
}
