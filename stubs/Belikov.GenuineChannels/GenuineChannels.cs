// Stand-in for the Genuine Channels remoting transport (Belikov.GenuineChannels), which is not available here.
// It carries the calls over the .NET Remoting TcpChannel (binary formatter, full type filter so that
// callbacks and MarshalByRef arguments pass), bound to this machine (loopback) unless told otherwise.
using System;
using System.Collections;
using System.Net;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Serialization.Formatters;
using Belikov.GenuineChannels.Connection;

namespace Belikov.GenuineChannels
{
	public interface IGenuineExceptionLocalizer
	{
		string Localize(string errorId, object[] messageParameters);
	}

	public static class GenuineUtility
	{
		/// <summary>Host information of the remote end of a proxy (null for a local object).</summary>
		public static Connection.TransportContext.HostInformation FetchHostInformationFromMbr(MarshalByRefObject mbr)
		{
			if (mbr == null || !RemotingServices.IsTransparentProxy(mbr))
				return null;
			string url = RemotingServices.GetObjectUri(mbr);
			Uri uri;
			if (url == null || !Uri.TryCreate(url, UriKind.Absolute, out uri))
				return null;
			IPAddress address;
			if (!IPAddress.TryParse(uri.Host, out address))
			{
				IPAddress[] addresses = Dns.GetHostAddresses(uri.Host);
				if (addresses.Length == 0)
					return null;
				address = addresses[0];
			}
			return new Connection.TransportContext.HostInformation(url, new IPEndPoint(address, uri.Port));
		}
	}
}

namespace Belikov.GenuineChannels.Connection
{
	public class TransportContext
	{
		public class HostInformation
		{
			public HostInformation(string url, EndPoint physicalAddress)
			{
				Url = url;
				LocalPhysicalAddress = physicalAddress;
			}

			public string Url;

			/// <summary>The physical address of the remote host the proxy talks to.</summary>
			public EndPoint LocalPhysicalAddress;
		}
	}

}

namespace Belikov.GenuineChannels.GenuineTcp
{
	/// <summary>
	/// The transport channel: a TcpChannel listening on the "port" property (0 = any free port, -1 or none = client only),
	/// bound to "bindTo" (default 127.0.0.1).
	/// </summary>
	public class GenuineTcpChannel : IChannelReceiver, IChannelSender
	{
		private readonly TcpChannel channel;

		public GenuineTcpChannel(IDictionary properties, IClientChannelSinkProvider clientSinkProvider, IServerChannelSinkProvider serverSinkProvider)
		{
			Hashtable props = new Hashtable();
			if (properties != null)
			{
				foreach (DictionaryEntry entry in properties)
					props[entry.Key] = entry.Value;
			}
			if (!props.ContainsKey("name"))
				props["name"] = "gtcp";
			if (!props.ContainsKey("port"))
				props["port"] = -1;
			if (!props.ContainsKey("bindTo"))
				props["bindTo"] = IPAddress.Loopback.ToString();
			if (!props.ContainsKey("machineName"))
				props["machineName"] = props["bindTo"];
			if (serverSinkProvider == null)
			{
				BinaryServerFormatterSinkProvider provider = new BinaryServerFormatterSinkProvider();
				provider.TypeFilterLevel = TypeFilterLevel.Full;
				serverSinkProvider = provider;
			}
			if (clientSinkProvider == null)
				clientSinkProvider = new BinaryClientFormatterSinkProvider();
			channel = new TcpChannel(props, clientSinkProvider, serverSinkProvider);
		}

		public GenuineTcpChannel(int port)
			: this(new Hashtable { { "port", port } }, null, null)
		{
		}

		public string ChannelName => channel.ChannelName;

		public int ChannelPriority => channel.ChannelPriority;

		public object ChannelData => channel.ChannelData;

		public string Parse(string url, out string objectURI) => channel.Parse(url, out objectURI);

		public string[] GetUrlsForUri(string objectURI) => channel.GetUrlsForUri(objectURI);

		public void StartListening(object data) => channel.StartListening(data);

		public void StopListening(object data) => channel.StopListening(data);

		public IMessageSink CreateMessageSink(string url, object remoteChannelData, out string objectURI)
			=> channel.CreateMessageSink(url, remoteChannelData, out objectURI);
	}
}

namespace Belikov.GenuineChannels.Security
{
	[Flags]
	public enum SecuritySessionAttributes
	{
		None = 0,
		EnableCompression = 1,
		ForceSync = 2,
		ForceAsync = 4
	}

	/// <summary>
	/// Nothing in this stub reads Name, Attributes or Timeout, so calls made under these parameters
	/// get no compression, no forced sync or async sending and no timeout from them, whereas
	/// Genuine Channels applies its session parameters to the calls sent under them.
	/// </summary>
	public class SecuritySessionParameters
	{
		public SecuritySessionParameters(string name, SecuritySessionAttributes attributes, TimeSpan timeout)
		{
			Name = name;
			Attributes = attributes;
			Timeout = timeout;
		}

		public string Name { get; }

		public SecuritySessionAttributes Attributes { get; }

		public TimeSpan Timeout { get; }
	}

	public class SecuritySessionServices
	{
		public static readonly SecuritySessionParameters DefaultContext =
			new SecuritySessionParameters("/Genuine/Default", SecuritySessionAttributes.None, TimeSpan.FromSeconds(120));

		private const string SlotName = "Belikov.GenuineChannels.SecuritySessionParameters";

		public static SecuritySessionParameters CurrentParameters
		{
			get { return CallContext.GetData(SlotName) as SecuritySessionParameters ?? DefaultContext; }
			internal set { CallContext.SetData(SlotName, value); }
		}
	}

	/// <summary>Sets the session parameters of the calls this thread makes until disposed.</summary>
	public class SecurityContextKeeper : IDisposable
	{
		private readonly SecuritySessionParameters previous;
		private bool disposed;

		public SecurityContextKeeper(SecuritySessionParameters parameters)
		{
			previous = SecuritySessionServices.CurrentParameters;
			SecuritySessionServices.CurrentParameters = parameters;
		}

		public void Dispose()
		{
			if (disposed)
				return;
			disposed = true;
			SecuritySessionServices.CurrentParameters = previous;
		}
	}
}
