// The open sequence of the CPN controller (written from ControllerBase's callers): the worker thread opens
// the controller through the driver. The card is a device that is not here: the driver stand-in refuses
// the open, so the controller stays offline.

internal partial class DeviceController
{
	protected override void Initialize()
	{
		uint handle;
		uint ret = NativeMethods.ibase_open(CpIndex, out handle);
		if (ret != 0)
		{
			CpLog.FormatStatus("Opening controller", CpIndex, ret);
			return;
		}
		Epoch = handle;
	}

	public override void Run()
	{
		StopSignal.Reset();
		Initialize();
		if (Epoch != 0 && !IsStarting)
		{
			OnStarted();
		}
	}

	protected override void RunWorker(object state)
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
}
