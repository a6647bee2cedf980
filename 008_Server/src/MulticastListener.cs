using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

/// <summary>Monitor listening on the multicast socket (server side)</summary>
class MulticastListener
{
	protected ILogger Logger;
	/// <summary>The multicast group address.</summary>
	protected IPAddress LocalAddress;
	protected int MulticastPort;
	protected Socket UdpSocket;
	protected byte[] ReceiveBuffer;
	/// <summary>Bool value indicating whether the multicast listener has already joined a multicast group.</summary>
	protected bool AnyJoined;
	/// <summary>Bool value indicating whether all the requested join operations were performed.</summary>
	protected bool AllJoined;
	/// <summary>List of joined multicast interfaces.</summary>
	protected List<GroupMembership> Memberships;
	/// <summary>The time of the last check for new multicast members</summary>
	protected DateTime LastCheck;
	/// <summary>Creates a MulticastListener instance.</summary>
	/// <param name="group">The multicast group address.</param>
	/// <param name="port">UDP port number to use.</param>
	/// <param name="msg">The logger for messages.</param>
	public MulticastListener(IPAddress group, int port, ILogger msg)
	{
		LocalAddress = group;
		MulticastPort = port;
		Logger = msg;

		AnyJoined = false;
		AllJoined = false;
		Memberships = new List<GroupMembership>(2);
		LastCheck = new DateTime(2000, 1, 1);
		ReceiveBuffer = new byte[65536];
		// Create Socket
		this.CreateSocket();
	}

	/// <summary>Indicates whether the multicast socket uses a multicast group membership.</summary>
	public bool IsGroupJoined
	{
		get
		{
			return AnyJoined;
		}
	}

	public void Poll()
	{
		Exception e = null;
		int intervaltimer = 10;
		if (AnyJoined) intervaltimer = 60;
		TimeSpan tSpan = DateTime.Now - LastCheck;
		if (Math.Abs(tSpan.TotalSeconds) > intervaltimer)
		{
			DateTime now = DateTime.Now;
			LastCheck = now;
			JoinGroups();
		}

		// For all joined groups, peek into the socket's receive queue. 
		// If something is there, the byte stream is read by ReceiveFrom().
		if (UdpSocket != null && AnyJoined)
		{
			try
			{
				EndPoint ep = null;

				while (UdpSocket.Available != 0)
				{
					ep = new IPEndPoint(IPAddress.Any, 0);
					int size = UdpSocket.ReceiveFrom(ReceiveBuffer, ref ep);
					OnDataReceived(ReceiveBuffer, size);
				}
			}
			catch (Exception ec)
			{
				e = ec;
				Logger.LogError("Reading from multicast socket : " + e.Message);
				CloseSocket(true);
			}
		}
	}

	public void Stop()
	{
		CloseSocket(false);
	}

	public event DataReceivedHandler DataReceived;

	protected void OnDataReceived(byte[] data, int size)
	{
		DataReceivedHandler handler = DataReceived;
		if (handler != null)
		{
			handler.Invoke(data, size);
		}
	}

	/// <summary>Creates the multicast socket.</summary>
	/// <returns>TRUE if successful.</returns>
	protected bool CreateSocket()
	{
		Exception e = null;

		try
		{
			// Setup multicast socket
			UdpSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
			UdpSocket.Bind(new IPEndPoint(IPAddress.Any, MulticastPort));
			Logger.LogInfo(string.Format("Multicast socket created on port {0}", MulticastPort.ToString()));
			return true;
		}
		catch (Exception ec)
		{
			e = ec;
			Logger.LogError(string.Format("Creating multicast socket : {0}", e.Message));
			if (UdpSocket != null)
				UdpSocket.Close();
			UdpSocket = null;
		}
		return false;
	}

	/// <summary>Creates or updates the multicast socket state.</summary>
	/// <remarks>
	/// Joins the multicast group for all adapters.
	/// Checks if new adapters are plugged into the machine. Keeps track of adapters to join later.
	/// </remarks>
	protected void JoinGroups()
	{
		if (UdpSocket != null || CreateSocket())
		{
			RefreshAddresses();
			if (!AllJoined)
			{
				AnyJoined = false;
				AllJoined = true;
				GroupMembership js;
				foreach (GroupMembership joinStatus in Memberships)
				{
					js = joinStatus;
					if (!js.IsMemberJoined)
					{
						Exception e = null;
						try
						{
							MulticastOption optValue = new MulticastOption(LocalAddress, js.Address);
							UdpSocket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership, optValue);
							Logger.LogInfo(string.Format("Joining multicast group for local address {0} : OK", js.Address.ToString()));
							js.IsMemberJoined = true; // State is ok
							AnyJoined = true; // We have joined groups
						}
						catch (Exception ec)
						{
							//	We have a socket error, most likely the required IP address configuration is missing.
							e = ec;
							Logger.LogError(string.Format("Joining multicast group for local address {0} : {1}", js.Address.ToString(), e.Message));
							js.IsMemberJoined = false;
						}
					}
					AnyJoined |= js.IsMemberJoined;
					AllJoined &= js.IsMemberJoined;
				}
			}
		}
	}

	/// <summary>Updates the list of ip-addresses</summary>
	protected void RefreshAddresses()
	{
		try
		{
			AnyJoined = false;
			AllJoined = true;
			GroupMembership js;
			List<GroupMembership> MarkedForDelete = new List<GroupMembership>(Memberships.Count);

			// All local network cards have to join the multicast group

			IPHostEntry localHostEntry = Dns.GetHostEntry(Dns.GetHostName());

			for (int i = 0; i < localHostEntry.AddressList.Length; i++)
			{
				if (IPAddress.IsLoopback(localHostEntry.AddressList[i])) continue;
				IPAddress IpAddr = localHostEntry.AddressList[i];
				js = FindMembership(IpAddr);
				if (js == null)
				{
					js = new GroupMembership(IpAddr);
				}
				else
				{
					Memberships.Remove(js);
				}

				MarkedForDelete.Add(js);
				AnyJoined |= js.IsMemberJoined;
				AllJoined &= js.IsMemberJoined;
			}
			// found adapters to remove because the ipaddress is removed
			foreach (GroupMembership js2 in Memberships)
			{
				if (!js2.IsMemberJoined) continue;  // not joined so no need to remove
				LeaveGroup(js2.Address);
			}
			Memberships = MarkedForDelete;
		}
		catch (Exception e)
		{
			Logger.LogError("Updating IP address list: " + e.Message);
		}
	}

	/// <summary> Removes a local address from the multicast group.</summary>
	/// <param name="IpAddr">The local address of the network adapter to be removed.</param>
	protected void LeaveGroup(IPAddress IpAddr)
	{
		Exception e = null;
		try
		{
			if (UdpSocket != null)
			{
				MulticastOption optValue = new MulticastOption(LocalAddress, IpAddr/*local address*/);
				UdpSocket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.DropMembership, optValue);
				Logger.LogInfo(string.Format("{0} has left the multicast group", IpAddr.ToString()));
			}
		}
		catch (Exception ec)
		{
			e = ec;
			Logger.LogError(string.Format("Leaving multicast group for {0}: {1}", IpAddr.ToString(), e.Message));
		}
	}

	/// <summary>Retrieves the join status structure for the specified network adapter.</summary>
	/// <param name="IpAddr">The IP address of the network adapter.</param>
	protected GroupMembership FindMembership(IPAddress IpAddr)
	{
		GroupMembership js;
		string matchstr = IpAddr.ToString();
		foreach (GroupMembership joinStatus in Memberships)
		{
			js = joinStatus;
			if (js.Address.ToString() == matchstr)
			{
				return js;
			}
		}
		return null;
	}

	/// <summary>Closes the multicast socket.</summary>
	/// <param name="bErrorCode">bool indicating whether the socket is closed because of an error.</param>
	protected void CloseSocket(bool bErrorCode)
	{
		if (!bErrorCode)
		{
			try
			{
				if (AnyJoined)
				{
					GroupMembership js;
					foreach (GroupMembership joinStatus in Memberships)
					{
						js = joinStatus;
						if (!js.IsMemberJoined) continue;
						js.IsMemberJoined = false;
						LeaveGroup(js.Address);
					}
				}
				UdpSocket.Shutdown(SocketShutdown.Both);
				UdpSocket.Close();
				Logger.LogInfo("Multicast socket closed");
			}
			catch (Exception ex)
			{
				Exception e = ex;
				Logger.LogError("Closing multicast socket : " + e.Message);
			}
		}
		else
		{
			Logger.LogInfo("Multicast socket closed because of error");
		}

		AnyJoined = false;
		AllJoined = false;
		Memberships.Clear();
		if (UdpSocket != null)
			UdpSocket.Close();
		UdpSocket = null;
	}

	protected class GroupMembership
	{
		public IPAddress Address;
		public bool IsMemberJoined;

		public GroupMembership(IPAddress address)
		{
			this.Address = address;
			this.IsMemberJoined = false;
		}
	}
}
