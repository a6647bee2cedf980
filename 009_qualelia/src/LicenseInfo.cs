using System;

namespace qualelia
{
	/// <summary>Licence information the server reads from the dongle.</summary>
	[Serializable]
	public class LicenseInfo
	{
		public bool LicenseOk;
		public bool DongleFound;
		public string Customer;
		public string SerialNr;
		public int DaysRemaining;
		public byte[] Options;
		public int AvailableClients;
	}

	/// <summary>A client connected to the server.</summary>
	[Serializable]
	public class ClientInfo
	{
		public string ComputerName;
		public string UserName;
		public DateTime ConnectTime;
	}


	/// <summary>State of the Profinet validation shown by the validate dialog.</summary>
	[Serializable]
	public class CProfinetInfo
	{
	}
}
