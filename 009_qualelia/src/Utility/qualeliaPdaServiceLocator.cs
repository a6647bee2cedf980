/*
 * Finds servers by sending the 16 bytes of a service GUID to a multicast group from every
 * non-loopback local address. Unicast replies are collected by a background delegate call until
 * the socket is closed. LocateService blocks: it sleeps for the timeout, then closes the socket.
 * StartLocateService and StopLocateService split the same steps so that an IServiceDiscovered
 * callback can report servers as they answer; the static asyncClient field allows one such search
 * at a time.
 */
using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Microsoft.Win32;

namespace qualelia.Utility
{
	public sealed class PdaMulticastGroupSettings
	{
		public static readonly Guid ServerGuid = new Guid("6730B7EF-1760-4652-9460-B09B45024B53");
		// The group address and port come from the appSettings "DiscoveryGroupAddress" and
		// "DiscoveryPort" (tests and tries point them at this machine); the defaults are the product's.
		public static IPAddress GroupAddress = IPAddress.Parse(System.Configuration.ConfigurationManager.AppSettings["DiscoveryGroupAddress"] ?? "226.254.92.220");
		public static int ServerPort = int.Parse(System.Configuration.ConfigurationManager.AppSettings["DiscoveryPort"] ?? "12800");
	}

	// service locator
	public sealed class ServiceLocator
	{
		/// <summary>
		/// 3 seconds, within the 100 to 7000 ms range the full overload enforces.
		/// </summary>
		public static int DefaultClientTimeout { get { return 3*1000; } } // 3.sec

		/// <summary>
		///  Returns reply collection - using default timeout.
		/// </summary>
		public static HostResponse[] LocateService(Guid serviceId, IPAddress groupAddress, int portNr)
		{
			return LocateService(serviceId, groupAddress, portNr, DefaultClientTimeout, false);
		}

		/// <summary>
		///  Using buildin TimeSpan structure to set long timeout.
		/// </summary>
		public static HostResponse[] LocateService(Guid serviceId, IPAddress groupAddress, int portNr, TimeSpan timeout)
		{
			// Math.Min caps very long spans at int.MaxValue so that the cast can't overflow; the
			// full overload then lowers the value to 7000 ms anyway.
			return LocateService(serviceId, groupAddress, portNr, (int)Math.Min(timeout.TotalMilliseconds, int.MaxValue), false);
		}

		/// <summary>
		///   Locate service and returns reply collection.
		/// </summary>
		/// <param name="serviceId">Universal Identifier (GUID) of service.</param>
		/// <param name="portNr">Service Port number.</param>
		/// <param name="millisecondTimeout">Client Timeout in milliseconds.</param>
		/// <returns>Collection of server's IP address and port number. Always non null array.</returns>
		public static HostResponse[] LocateService(Guid serviceId, IPAddress groupAddress, int portNr, int millisecondTimeout)
		{
			return LocateService(serviceId, groupAddress, portNr, millisecondTimeout, false);
		}

		/// <summary>
		///   Locate service and returns reply collection with raw messages.
		/// </summary>
		/// <param name="serviceId">Universal Identifier (GUID) of service.</param>
		/// <param name="portNr">Service Port number.</param>
		/// <param name="millisecondTimeout">Client Timeout in milliseconds.</param>
		/// <param name="bRawMessage">Set message to raw form.</param>
		/// <returns>Collection of server's IP address and eventually properties/message. Always non null array.</returns>
		public static HostResponse[] LocateService(Guid serviceId, IPAddress groupAddress, int portNr, int millisecondTimeout, bool bRawMessage)
		{
			// The timeout is clamped to 100..7000 ms: 50 becomes 100, 3000 stays, 10000 becomes
			// 7000. It is the whole listening time, because results are returned only after the
			// sleep.
			if (millisecondTimeout < 100)
				millisecondTimeout = 100; // try to keep minimum 100 msec
			else if (millisecondTimeout > 7000)
				millisecondTimeout = 7000; // no more than 7 sec

			// The client is not bound; the first Send binds it to an ephemeral local port, and
			// servers reply to that port.
			MulticastUdpClient udpClient = new MulticastUdpClient();

			byte[] bytes = serviceId.ToByteArray();
			IPEndPoint endPoint = new IPEndPoint(groupAddress, portNr);

			// Update: Multicasting is now sent out all available ip address
			IPHostEntry hostInfo;
			try
			{
				string name = Dns.GetHostName();
				hostInfo = Dns.GetHostEntry(name);
			}
			catch
			{
				udpClient.Close();
				throw;
			}
			// One datagram is sent per non-loopback local address, so the request goes out on each
			// adapter; the multicast interface is set again before each send.
			foreach(IPAddress ip in hostInfo.AddressList)
				if(!IPAddress.IsLoopback(ip))
				{
					try
					{
						// An address that can't be used as the outgoing interface makes this
						// throw, and the catch moves on to the next address.
						udpClient.SetMulticastInterface(ip);
						udpClient.Send(bytes, bytes.Length, endPoint);
					} 
					catch (Exception)
					{
						// possible error occur by trying to send over wrong network card
					}
				}
		
			ResponseAccumProc reponseProcDelegate = new ResponseAccumProc(ResponseAccumProcImpl);
			// The receive loop starts only after the sends; replies that arrive earlier wait in
			// the receive buffer of the already bound socket.
			IAsyncResult ar = reponseProcDelegate.BeginInvoke(udpClient, serviceId, null, bRawMessage, null, null);

			// just sleep around ...
			System.Threading.Thread.Sleep(millisecondTimeout);
			// Closing the socket makes the blocked Receive throw, which is how the background loop
			// ends.
			udpClient.Close();

			// EndInvoke waits for the loop to return and yields the collected replies, an empty
			// array if no one answered.
			HostResponse[] responseEndpoints = reponseProcDelegate.EndInvoke(ar);
			return responseEndpoints;	
		}

		internal static MulticastUdpClient asyncClient;

		public static IAsyncResult StartLocateService(Guid serviceId, IPAddress groupAddress, int portNr, IServiceDiscovered serviceDisc, bool bRawMessage)
		{
			// A new search can start only after StopLocateService, or the end of the receive loop,
			// has cleared asyncClient.
			if (asyncClient != null)
				throw new InvalidOperationException("Previous search is still busy, stop this first by calling StopLocateService");

			asyncClient = new MulticastUdpClient();

			byte[] bytes = serviceId.ToByteArray();
			IPEndPoint endPoint = new IPEndPoint(groupAddress, portNr);

			try
			{
				// Update: Multicasting is now sent out all available ip address
				string name = Dns.GetHostName();
				IPHostEntry hostInfo = Dns.GetHostEntry(name);
				foreach(IPAddress ip in hostInfo.AddressList)
					if(!IPAddress.IsLoopback(ip))
					{
						try
						{
							asyncClient.SetMulticastInterface(ip);
							asyncClient.Send(bytes, bytes.Length, endPoint);
						} 
						catch (Exception)
						{
							// possible error occur by trying to send over wrong network card
						}
					}
			}
			catch (Exception ex)
			{
				// Clearing the field when name lookup fails lets a later StartLocateService run.
				asyncClient.Close();
				asyncClient = null;
				throw ex;
			}
			
			ResponseAccumProc reponseProcDelegate = new ResponseAccumProc(ResponseAccumProcImpl);
			// The caller must keep this IAsyncResult and pass it to StopLocateService to end the
			// search and get the replies.
			IAsyncResult ar = reponseProcDelegate.BeginInvoke(asyncClient, serviceId, serviceDisc, bRawMessage, null, null);

			return ar;
		}
		
		public static HostResponse[] StopLocateService(IAsyncResult ar)
		{
			// Closing ends the receive loop; EndInvoke below then waits until the loop has
			// returned.
			if (asyncClient != null)
				asyncClient.Close();
			// A delegate's BeginInvoke returns a remoting AsyncResult, whose AsyncDelegate is the
			// delegate instance needed for EndInvoke.
			System.Runtime.Remoting.Messaging.AsyncResult res = (System.Runtime.Remoting.Messaging.AsyncResult)ar;
			ResponseAccumProc reponseProcDelegate = (ResponseAccumProc)res.AsyncDelegate;
			HostResponse[] responseEndpoints = reponseProcDelegate.EndInvoke(ar);

			asyncClient = null;

			return responseEndpoints;
		}

		internal  delegate HostResponse[] ResponseAccumProc(UdpClient udpClient, Guid serviceId, IServiceDiscovered callback, bool bRawMessage);

		// internal Multicast response accumulator
		internal static HostResponse[] ResponseAccumProcImpl(UdpClient udpClient, Guid serviceId, IServiceDiscovered callback, bool bRawMessage)
		{
			ArrayList endpoints = new ArrayList();
			try
			{
				while (true) 
				{   
					IPEndPoint ep = null;
					// Blocks until a datagram arrives; ep receives the sender's address, which is
					// what identifies the server.
					byte[] discoverdMesg = udpClient.Receive(ref ep);
			
					if((null == discoverdMesg) || (0 == discoverdMesg.Length))
						continue;

					try
					{
					// Raw mode does not check the GUID prefix, so every datagram received on the
					// port is reported, stored under the "RawMessage" key.
					if (bRawMessage)
					{
						Hashtable message = new Hashtable();
						message.Add("RawMessage", discoverdMesg);
						HostResponse ret = new HostResponse(ep.Address, message);
						endpoints.Add(ret);
						if(null != callback)
							callback.ServiceDiscovered(ret);
					}
					else
					{
						// A datagram shorter than a GUID can't hold a reply.
						if(discoverdMesg.Length < 16)
							continue; // wrong response

						// deserialize reply
						MemoryStream responseStream = new MemoryStream(discoverdMesg, false);

						byte[] idParts = new byte[16];
						responseStream.Read(idParts, 0, 16);

						// A reply must start with the GUID that was sent, so datagrams meant for
						// other services on the same group are skipped.
						Guid responseId = new Guid(idParts);

						// Multicasting may not realiable - there might be some packet forosen by router somewhere
						if(responseId != serviceId)
							continue; // wrong response

						BinaryFormatter formatter = new BinaryFormatter();
						// The binder is set before deserializing, so every type named in the
						// stream is checked against the allowed list.
						formatter.Binder = new ResponseBinder();
						// Deserializes from the stream position just after the 16 GUID bytes.
						object response = formatter.Deserialize(responseStream);
						HostResponse ret = new HostResponse(ep.Address, (IDictionary)response);
						endpoints.Add(ret);
						// The callback runs on the thread-pool thread of the delegate call, not on
						// the thread that started the search.
						if(null != callback)
							callback.ServiceDiscovered(ret);
					}
					}
					catch (Exception)
					{
						// a reply that can't be read or reported is skipped
					}
				}
			}
			catch (System.ObjectDisposedException)
			{
				// thrown when UDP socket closed (udpClient.Close) from user thread
				// - that is valid termination method
			}
			catch (System.Net.Sockets.SocketException)
			{
				// thrown when UDP socket closed (udpClient.Close) from user thread
				// - that is valid termination method
			}
			catch (Exception)
			{
				// rethrown exceptions here does not make sense - pass some info to caller
			}
			// When the loop of the search started by StartLocateService ends, its socket is
			// closed and the shared field cleared.
			if (ReferenceEquals(udpClient, asyncClient))
			{
				udpClient.Close();
				asyncClient = null;
			}
			// Replies are kept in arrival order with no de-duplication, so a server that answers
			// more than once appears more than once.
			return endpoints.ToArray(typeof(HostResponse)) as HostResponse[]; 
		}

		// only plain property dictionaries are accepted from the network
		private sealed class ResponseBinder : SerializationBinder
		{
			static readonly string[] allowedTypes = new string[] {
				"System.Collections.Hashtable", "System.Collections.ArrayList",
				"System.Object[]", "System.String", "System.String[]", "System.Byte[]",
				"System.Boolean", "System.Byte", "System.SByte", "System.Char",
				"System.Int16", "System.UInt16", "System.Int32", "System.UInt32",
				"System.Int64", "System.UInt64", "System.Single", "System.Double",
				"System.Decimal", "System.Guid", "System.DateTime", "System.TimeSpan"
			};

			public override Type BindToType(string assemblyName, string typeName)
			{
				// Only the type name is compared; assemblyName is ignored, and the type is loaded
				// from the assembly that defines object.
				if (Array.IndexOf(allowedTypes, typeName) < 0)
					throw new SerializationException("Unexpected type in service response: " + typeName);
				return typeof(object).Assembly.GetType(typeName, true);
			}
		}

		// response
		[Serializable()]
		public class HostResponse
		{
			readonly IPAddress address;
			readonly IDictionary endpointProps;
			internal HostResponse(IPAddress address, IDictionary endpointProps)
			{
				this.address = address;
				this.endpointProps = endpointProps;
			}

			public IPAddress IPAddress { get { return address; } }
			public IDictionary EndpointProperties { get { return endpointProps; } }

			public override bool Equals(object obj)
			{
				// Equality uses only the IP address and ignores the endpoint properties, so two
				// replies from one host compare equal.
				return obj is HostResponse && address.Equals(((HostResponse)obj).address);
			}

			public override int GetHashCode()
			{
				return address.GetHashCode();
			}

			public static bool operator == (HostResponse a, HostResponse b) 
			{
				// ReferenceEquals avoids calling this operator recursively and makes two nulls
				// equal.
				if (ReferenceEquals(a, b))
					return true;
				if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
					return false;
				return a.address.Equals(b.address);
			}

			public static bool operator != (HostResponse a, HostResponse b) 
			{
				return !(a == b);
			}
		}

		/// <summary>
		/// Every member is static, so no instance is created.
		/// </summary>
		private ServiceLocator(IPAddress groupAddress) {}
	}

	internal class MulticastUdpClient : UdpClient
	{
		public MulticastUdpClient()
			: base()
		{ 

		}

		public void SetMulticastInterface(IPAddress addr)
		{
			// The option takes the interface address bytes in network order, the form
			// IP_MULTICAST_IF expects for IPv4.
			byte[] addBuf = addr.GetAddressBytes(); // got bytearray of network addr
			// just set socket to specified interface ala setsockopt(sd, IPPROTO_IP, IP_MULTICAST_IF, &addr, sizeof(addr)) == SOCKET_ERROR
			this.Client.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastInterface, addBuf);
		}
	}
}
