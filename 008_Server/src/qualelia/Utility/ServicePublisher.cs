// Answers the network discovery of ServiceLocator (qualelia.dll): a request is a datagram holding the
// service's GUID, sent to the group address and port; the answer, sent back to the asker, is the GUID
// followed by the binary-serialized Hashtable of the endpoint properties (port, object URI, name).
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using qualelia.Logging;

namespace qualelia.Utility
{
	internal class ServicePublisher : IDisposable
	{
		private readonly Guid serviceId;
		private readonly byte[] reply;
		private readonly UdpClient udpClient;
		private readonly Thread thread;
		private volatile bool stopped;

		/// <param name="groupAddress">A multicast group (joined) or a unicast address of this machine.</param>
		public ServicePublisher(Guid serviceId, IPAddress groupAddress, int port, Hashtable endpointProperties)
		{
			this.serviceId = serviceId;
			MemoryStream stream = new MemoryStream();
			stream.Write(serviceId.ToByteArray(), 0, 16);
			new BinaryFormatter().Serialize(stream, endpointProperties);
			reply = stream.ToArray();

			udpClient = new UdpClient();
			udpClient.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
			bool multicast = (groupAddress.GetAddressBytes()[0] & 0xF0) == 0xE0;
			udpClient.Client.Bind(new IPEndPoint(multicast ? IPAddress.Any : groupAddress, port));
			if (multicast)
			{
				udpClient.JoinMulticastGroup(groupAddress);
			}
			thread = new Thread(Run);
			thread.Name = "Service publisher";
			thread.IsBackground = true;
			thread.Start();
		}

		private void Run()
		{
			while (!stopped)
			{
				try
				{
					IPEndPoint sender = null;
					byte[] request = udpClient.Receive(ref sender);
					if (request.Length >= 16 && new Guid(SubArray(request, 16)) == serviceId)
					{
						udpClient.Send(reply, reply.Length, sender);
					}
				}
				catch (Exception ex)
				{
					if (!stopped)
					{
						qualeliaLogger.DebugFormat("Service publisher : {0}", ex.Message);
					}
				}
			}
		}

		private static byte[] SubArray(byte[] data, int length)
		{
			byte[] result = new byte[length];
			Array.Copy(data, result, length);
			return result;
		}

		public void Dispose()
		{
			stopped = true;
			udpClient.Close();
		}
	}
}
