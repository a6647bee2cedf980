using System;

namespace qualelia
{
	/// <summary>State of the HPCi request shown by the validate dialog: one entry per CPU.</summary>
	[Serializable]
	public class CHPCiRequestInfo
	{
		public int SecondsRemaining;
		public CHPCiCPURequestInfo[] CPUs;
	}

	/// <summary>Request state of one HPCi CPU.</summary>
	[Serializable]
	public class CHPCiCPURequestInfo
	{
		public string FullName;
		public string GlobalError;
		public HPCiRequestStatusEnum RequestStatus;
		public string[] SignalErrors;
	}

	/// <summary>Diagnosis of one HPCi CPU connection.</summary>
	[Serializable]
	public class CHPCiFullCPUInfo
	{
		public string Name;
		public HPCiCPUStatusEnum Status;
		public CMmcMessageDiag MessageDiag;
	}

	/// <summary>Diagnosis of one XPAdv CPU connection.</summary>
	[Serializable]
	public class XPAdvCpuInfo
	{
		public string Name;
		public HPCiCPUStatusEnum Status;
		public CMmcMessageDiag MessageDiag;
	}
}
