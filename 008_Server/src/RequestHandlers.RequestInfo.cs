/*
 * Rest of the request handlers the HPCi/XPAdv/MMC request info providers (LeasedRequestInfoProvider,
 * RequestInfoProvider2, RequestInfoProvider3) ask: the state of the request for the validate dialog.
 */
using System;
using System.Collections.Generic;
using qualelia;

partial class AdvRequestHandler
{
	/// <summary>The XPAdv request state: one entry per CPU connection, seconds left until timeout.</summary>
	public CHPCiRequestInfo GetRequestInfo(DateTime timeout)
	{
		CHPCiRequestInfo info = new CHPCiRequestInfo();
		info.SecondsRemaining = RequestInfoTimeout.SecondsLeft(timeout, CurrentTime());
		lock (m_lockObject)
		{
			info.CPUs = new CHPCiCPURequestInfo[m_cpuConnections.Count];
			for (int i = 0; i < m_cpuConnections.Count; i++)
			{
				info.CPUs[i] = m_cpuConnections[i].BuildRequestInfo();
			}
		}
		return info;
	}
}

partial class RequestContext
{
	public void Close(ContinueModeEnum continueMode)
	{
		SetContinueMode(continueMode);
	}

	/// <summary>The HPCi request state: one entry per CPU connection, seconds left until timeout.</summary>
	public CHPCiRequestInfo GetRequestInfo(DateTime timeout)
	{
		CHPCiRequestInfo info = new CHPCiRequestInfo();
		info.SecondsRemaining = RequestInfoTimeout.SecondsLeft(timeout, DateTime.Now);
		using (new LockScope(this.syncRoot))
		{
			info.CPUs = new CHPCiCPURequestInfo[connections.Count];
			for (int i = 0; i < connections.Count; i++)
			{
				CpuConnection connection = (CpuConnection)connections[i];
				CHPCiCPURequestInfo cpu = new CHPCiCPURequestInfo();
				cpu.FullName = connection.Name;
				cpu.GlobalError = string.Empty;
				cpu.RequestStatus = !connection.Enabled ? HPCiRequestStatusEnum.Inactive
					: connection.CheckStopResponse() ? HPCiRequestStatusEnum.Discovered : HPCiRequestStatusEnum.Requesting;
				cpu.SignalErrors = new string[0];
				info.CPUs[i] = cpu;
			}
		}
		return info;
	}
}

partial class IoRequestHandler
{
	private ContinueModeEnum continueMode;

	/// <summary>Sets how the pending request goes on after the validate dialog.</summary>
	public void SetContinueMode(ContinueModeEnum mode)
	{
		continueMode = mode;
	}

	/// <summary>The MMC request state: no CPUs of its own, seconds left until timeout.</summary>
	public CHPCiRequestInfo GetRequestInfo(DateTime timeout)
	{
		CHPCiRequestInfo info = new CHPCiRequestInfo();
		info.SecondsRemaining = RequestInfoTimeout.SecondsLeft(timeout, DateTime.Now);
		info.CPUs = new CHPCiCPURequestInfo[0];
		return info;
	}
}

internal static class RequestInfoTimeout
{
	public static int SecondsLeft(DateTime timeout, DateTime now)
	{
		return Math.Max(0, (int)(timeout - now).TotalSeconds);
	}
}
