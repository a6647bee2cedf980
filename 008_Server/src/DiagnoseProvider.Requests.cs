// The rest of DiagnoseProvider: construction, the polling thread that answers the diagnosis requests, the board
// memory access (through the driver, on the hardware stand-in) and the diagnosis commands.
using System;
using System.Collections;
using System.Threading;
using qualelia;
using qualelia.Logging;

public partial class DiagnoseProvider
{
	/// <summary>
	/// Capture server proxies, keyed by the argument passed to CaptureConnectServer.
	/// CaptureIsConnected looks a proxy up with that same argument.
	/// </summary>
	protected Hashtable captureServers = new Hashtable();

	/// <summary>
	/// Every field the polling thread reads is set before the thread starts as the last step. The
	/// thread is a background thread, so it does not keep the process alive.
	/// </summary>
	internal DiagnoseProvider(PdaServer2 server)
	{
		pdaServer = server;
		sponsor = new ServerSponsor(server);
		driver = PdaServer.Instance.ApplyContext;
		// A round runs every 1000 ms, or earlier when wakeEvent is set.
		pollInterval = 1000;
		requests = new ArrayList();
		syncRoot = new object();
		wakeEvent = new AutoResetEvent(false);
		workerThread = new Thread(Poll);
		workerThread.Name = "Diagnose " + server.SessionName;
		workerThread.IsBackground = true;
		workerThread.Start();
	}

	/// <summary>Sends the answers to the current requests every update time.</summary>
	private void Poll()
	{
		while (!disposing)
		{
			wakeEvent.WaitOne(pollInterval);
			// disposing is checked again after the wait, so a stop that arrives during the wait
			// ends the loop without another round.
			if (disposing)
			{
				break;
			}
			DiagnoseRequest[] current;
			int counter;
			// The requests and the counter are copied under the lock. The answers are then
			// computed outside it, so requests may change while they run.
			using (new LockScope(this))
			{
				current = (DiagnoseRequest[])requests.ToArray(typeof(DiagnoseRequest));
				counter = updateCounter;
			}
			// A round is skipped when nothing is requested or when no handler listens.
			if (current.Length == 0 || diagnoseInfoHandlers == null)
			{
				continue;
			}
			try
			{
				object[] infos = new object[current.Length];
				for (int i = 0; i < current.Length; i++)
				{
					// infos[i] holds the answer to current[i], so answers keep the order of the
					// requests.
					infos[i] = Answer(current[i]);
				}
				diagnoseInfoHandlers(pdaServer.ServerName, counter, infos);
			}
			catch (Exception ex)
			{
				// One failing answer or handler drops the whole round. The failure is only logged,
				// and the next round tries again.
				qualeliaLogger.DebugFormat("Error sending diagnose info : {0}", ex.Message);
			}
		}
	}

	/// <summary>
	/// The answer to one request: the interrupt counter is the number of acquisition cycles of the running
	/// measurement (its cycle interrupts), the CPU usage that of the server process in percent; the memory
	/// requests read the board memory.
	/// </summary>
	protected object Answer(DiagnoseRequest request)
	{
		switch (request.RequestType)
		{
			case DiagnoseRequestType.InterruptCounter:
				// Integer division of the time span by the cycle time: Start 0, End 5000 and
				// CycleTime 1000 give 5 cycles. The result is 0 while nothing runs.
				return PdaServer.Instance.IsRunning() ? (TimeBounds.End - TimeBounds.Start) / TimeBounds.CycleTime : 0L;
			case DiagnoseRequestType.CpuUsage:
				System.Diagnostics.Process process = System.Diagnostics.Process.GetCurrentProcess();
				// This is the average since the process started, not the current load. For
				// example, 10 s of run time on 4 processors gives 40000 ms; 8000 ms of processor
				// time then gives 20 %.
				double elapsed = (DateTime.Now - process.StartTime).TotalMilliseconds * Environment.ProcessorCount;
				return elapsed > 0.0 ? (float)(process.TotalProcessorTime.TotalMilliseconds * 100.0 / elapsed) : 0f;
			case DiagnoseRequestType.ModbusSerStatus:
				return PdaServer.Instance.SequenceScheduler.GetChannelData(request.Id);
			case DiagnoseRequestType.S7AnalyzerConn:
				return PdaServer.Instance.AnalyzerGroup.GetCycleStatistics();
			default:
				// Every other request type reads Size bytes of board memory at Offset of channel
				// Id.
				return ReadMemory(request.Id, request.Offset, request.Size);
		}
	}

	public virtual byte[] ReadMemory(int id, int offset, int size)
	{
		// Memory access and reset need the driver. Without one, each of these methods throws
		// ServerException.
		if (driver == null)
		{
			throw new ServerException(ResourceText.GetString("ErrorLoadDriver"), false);
		}
		return driver.ReadMemory(new ChannelInfo((uint)id), offset, size);
	}

	public virtual void WriteMemory(int id, int offset, byte[] data)
	{
		if (driver == null)
		{
			throw new ServerException(ResourceText.GetString("ErrorLoadDriver"), false);
		}
		driver.WriteMemory(new ChannelInfo((uint)id), offset, data);
	}

	public virtual void ResetProcessor(int id)
	{
		if (driver == null)
		{
			throw new ServerException(ResourceText.GetString("ErrorLoadDriver"), false);
		}
		driver.Reset(new ChannelInfo((uint)id));
	}

	public virtual bool DoCommand(DiagCommandType command, object commandArgs)
	{
		object result = DoCommandEx(command, commandArgs);
		// A bool result is passed through. Any other result counts as success when it is not null.
		return result is bool ? (bool)result : result != null;
	}

	/// <summary>
	/// Runs a diagnosis command: the server's manager that handles it, else the driver; the result depends on
	/// the command.
	/// </summary>
	public virtual object DoCommandEx(DiagCommandType command, object commandArgs)
	{
		PdaServer server = PdaServer.Instance;
		switch (command)
		{
			case DiagCommandType.GetPluginFunctions:
				return server.ConfigStore.GetPluginFunctions();
			case DiagCommandType.XPactLoadProject:
				XPactLoadProjectArgs load = commandArgs as XPactLoadProjectArgs;
				if (load != null && load.Progress != null)
				{
					// a client's reporter that arrives in a field is a proxy that takes on its interface only by a cast (Mono)
					load.Progress = (IXPactProgressReporter)(object)load.Progress;
				}
				return server.ProjectLoader.QueueProjectLoad(load);
			case DiagCommandType.XPactReadConfig:
				return server.ProjectLoader.DownloadProjectIni(commandArgs as DaqServerConfig);
			case DiagCommandType.XPactWriteConfig:
				return server.ProjectLoader.ConfigureDaqServer(commandArgs as ServerSettingsFile);
			case DiagCommandType.CaptureSearchServers:
				return server.CaptureManager.LocateServers();
			case DiagCommandType.CaptureConnectServer:
				CaptureServerProxy proxy = server.CaptureManager.ConnectToServer((string)commandArgs);
				if (proxy != null)
				{
					// A proxy is stored only when the connect succeeds. A later successful connect
					// with the same argument replaces it.
					captureServers[commandArgs] = proxy;
				}
				return proxy != null;
			case DiagCommandType.CaptureIsConnected:
				CaptureServerProxy connected = captureServers[commandArgs] as CaptureServerProxy;
				return connected != null && connected.IsConnected();
			case DiagCommandType.ReloadAddressbooks:
				// The non-short-circuit | makes both reloads run, even when the first returns
				// true.
				return ConfigBase.Current.ReloadAddressbooks(true) | S7ConfigurationManager.Current.Load(true);
			case DiagCommandType.DeleteAddressbooks:
				ConfigBase.Current.DeleteAddressbooks();
				S7ConfigurationManager.Current.DeleteAddressbooks();
				return true;
			case DiagCommandType.RestartMmcRequest:
			case DiagCommandType.CreateAdbMmcRequest:
				return server.SubmitIoRequest(commandArgs);
			case DiagCommandType.LoadEthercatAddressbook:
				SymbolManager.Current.LoadAll();
				return true;
			case DiagCommandType.GetOpenPcsSessions:
				return server.PadtOnline.ListSessions();
			case DiagCommandType.CreateOpenPcsAdb:
				return server.PadtOnline.CreateAddressBook((string)commandArgs, true);
			case DiagCommandType.CreateCFCAddressbook:
				return server.PrimaryReportManager.QueueAddressbook(commandArgs as CFCCreateAddressbookArgs);
			case DiagCommandType.FM458TestConnection:
				return server.DeviceTestDispatcher.QueueFm458Test(commandArgs as S7AnaArgs);
			case DiagCommandType.FM458ScanBus:
				return server.DeviceTestDispatcher.QueueS7Test(commandArgs as S7AnaArgs);
			case DiagCommandType.FM458CreateAdb:
				return server.DeviceTestDispatcher.QueueAddressbookCreation(commandArgs as CFCCreateAddressbookArgs);
			case DiagCommandType.DpmsS7TestConnection:
				return server.DpmsS7TestDispatcher.QueueDpmsS7Test(commandArgs as S7AnaArgs);
			case DiagCommandType.DpmsS7ScanBus:
				return server.DpmsS7TestDispatcher.QueueS7Check(commandArgs as S7AnaArgs);
			case DiagCommandType.S7AnaTestConnection:
				return server.AnalyzerGroup.QueueConnectionTest(commandArgs as S7AnaArgs);
			case DiagCommandType.CP1616TraceDump:
				return NetworkController.Instance.DumpToLog((int)commandArgs);
		}
		// Only commands that the switch does not handle reach the driver.
		if (driver == null)
		{
			throw new ServerException(ResourceText.GetString("ErrorLoadDriver"), false);
		}
		return driver.Execute(command, commandArgs);
	}
}
