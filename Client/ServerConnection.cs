/*
 * Holds one session with the acquisition server over .NET remoting. Connect registers a
 * process-wide TCP channel once, logs in with this object as the server's callback, builds the
 * channel dictionary and opens a data provider that reports to OnNewIoData. Each subscription adds
 * an entry to a reference list. Resubscribe rebuilds the server's request from the distinct ids
 * and records their order, which OnNewIoData uses to route each incoming data block to its
 * channel's buffer. The sync lock guards that list, the order and the buffers between view calls
 * and server callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using qualelia.Utility;
using qualelia.IoConfiguration;

namespace qualelia.Client
{
    using qualelia.Client.Data;
    using ClientTimeRange = qualelia.Client.Data.TimeRange;

    /// <summary>
    /// The client's session with an acquisition server: logs in over the remoting transport, reads the
    /// IO configuration, keeps the live values of the signals the views subscribe and writes values back.
    /// </summary>
    public class ServerConnection : MarshalByRefObject, IKeepAlive, IIoDataEventHandler, IDisposable
    {
        /// <summary>
        /// Capacity of each channel's buffer, in samples.
        /// </summary>
        public const int BufferedSamples = 100000;
        private static System.Runtime.Remoting.Channels.IChannel transport;
        private readonly object sync = new object();
        private readonly Dictionary<string, ClientChannel> channels = new Dictionary<string, ClientChannel>();
        private readonly Dictionary<string, ChannelBuffer> buffers = new Dictionary<string, ChannelBuffer>();
        private List<string> subscribed = new List<string>();
        private IPdaServerManager manager;
        private IIoDataProvider ioData;
        private int requestId;

        public IPdaServerManager Manager { get { return manager; } }
        public IEnumerable<ClientChannel> Channels { get { return channels.Values; } }
        public LicenseInfo LicenseInfo { get; private set; }
        public long LastServerTime { get; private set; }

        /// <summary>Connects to the server object at the url (tcp://host:port/uri) and reads its signals.</summary>
        public void Connect(string url, string user, string password)
        {
            // Locks on the type because transport is static, so the channel is registered once per
            // process however many connections are made.
            lock (typeof(ServerConnection))
            {
                if (transport == null)
                {
                    IDictionary props = new Hashtable();
                    // Port 0 lets the system pick any free port for the server's calls back into
                    // this object.
                    props["port"] = 0;
                    props["name"] = "qualelia.Client";
                    BinaryServerFormatterSinkProvider serverSink = new BinaryServerFormatterSinkProvider();
                    // The server sink handles the calls the server makes back into this client,
                    // and Full lets them carry any serializable type.
                    serverSink.TypeFilterLevel = TypeFilterLevel.Full;
                    transport = new TcpChannel(props, new BinaryClientFormatterSinkProvider(), serverSink);
                    ChannelServices.RegisterChannel(transport, false);
                }
            }
            IPdaServer4 server = (IPdaServer4)Activator.GetObject(typeof(IPdaServer4), url);
            string clientName = Environment.MachineName;
            manager = server.Connect(this, ref clientName, false, 4, user, password);
            LicenseInfo = manager.GetLicenseInfo();
            IIoManager io = manager.GetIoManager();
            ReadChannels(io.IoConfiguration);
            ioData = io.CreateIoDataProvider(TimeSpan.FromMilliseconds(100));
            ioData.Advise(this);
        }

        /// <summary>Makes a channel of each signal of the configuration's modules.</summary>
        public void ReadChannels(CIoConfig config)
        {
            foreach (CModule module in config.Modules ?? new CModule[0])
            {
                // A module contributes its analog and digital arrays, and a structured module also
                // each connector's signals; null arrays count as empty.
                List<CSignal[]> lists = new List<CSignal[]> { module.Analog, module.Digital };
                if (module is CStructuredModule structured)
                    lists.AddRange((structured.Connectors ?? new CConnector[0]).Select(c => c.Signals));
                foreach (CSignal[] list in lists)
                    foreach (CSignal signal in list ?? new CSignal[0])
                    {
                        ClientChannel channel = ClientChannel.Create(signal);
                        // A later signal with the same id string replaces the earlier one, and the
                        // dictionary is not cleared here, so a second read adds to the first.
                        channels[channel.IdString] = channel;
                    }
            }
        }

        public ClientChannel Find(string id)
        {
            ClientChannel channel;
            return id != null && channels.TryGetValue(id, out channel) ? channel : null;
        }

        /// <summary>Adds a reference to each channel; the server sends the values of all referenced channels.</summary>
        public ClientChannelInfo[] Subscribe(string[] ids)
        {
            List<ClientChannelInfo> infos = new List<ClientChannelInfo>();
            lock (sync)
            {
                foreach (string id in ids)
                {
                    ClientChannel channel = Find(id);
                    if (channel == null)
                    {
                        // Keeps the result parallel to ids: an unknown id gets null in its place
                        // and takes no reference.
                        infos.Add(null);
                        continue;
                    }
                    ChannelBuffer buffer;
                    // A buffer, once made, outlives unsubscribing, so a channel subscribed again
                    // keeps the samples it already had.
                    if (!buffers.TryGetValue(id, out buffer))
                        buffers[id] = buffer = new ChannelBuffer(channel.Timebase, BufferedSamples);
                    // Duplicates count as references: subscribing an id twice and unsubscribing it
                    // once leaves it requested.
                    subscribed.Add(id);
                    infos.Add(new ClientChannelInfo(channel, buffer));
                }
                Resubscribe();
            }
            return infos.ToArray();
        }

        public void Unsubscribe(string[] ids)
        {
            lock (sync)
            {
                foreach (string id in ids)
                    subscribed.Remove(id);
                Resubscribe();
            }
        }

        private void Resubscribe()
        {
            if (ioData == null)
                return;
            List<string> distinct = subscribed.Distinct().ToList();
            SignalRequest[] requests = distinct.Select(id => new SignalRequest(channels[id].Signal.Id)).ToArray();
            ioData.Clear();
            // With no channels left, the request stays cleared and requestId falls back to 0
            // without calling AddChannels.
            requestId = requests.Length == 0 ? 0 : ioData.AddChannels(ref requests);
            // Kept in request order, so OnNewIoData can map the i-th data block to the i-th id.
            currentOrder = distinct;
        }

        private List<string> currentOrder = new List<string>();

        public void OnNewIoData(string serverName, IoDataMessage newData)
        {
            lock (sync)
            {
                ClientTimeRange range = new ClientTimeRange(newData.timeRange.Begin, newData.timeRange.End);
                // Stops at the shorter of the order and the data: with two requested ids and three
                // blocks, only two are appended.
                for (int i = 0; i < currentOrder.Count && newData.data != null && i < newData.data.Length; i++)
                    buffers[currentOrder[i]].Append(range, newData.data[i]);
                // Only ever grows, so a block with an older end does not move the time back.
                LastServerTime = Math.Max(LastServerTime, range.End);
            }
        }

        public void WriteValue(string id, float value)
        {
            ClientChannel channel = Find(id);
            if (channel != null)
                ((IPdaSignalWriter)manager).WriteSignalValues(new[] { new Pair<SignalId, float>(channel.Signal.Id, value) }, new Pair<string, string>[0]);
        }

        public void WriteText(string id, string value)
        {
            ((IPdaSignalWriter)manager).WriteSignalValues(new Pair<SignalId, float>[0], new[] { new Pair<string, string>(id, value) });
        }

        /// <summary>A view that needs a licence gets it only when the server's dongle holds that option.</summary>
        public bool IsLicensed(int license)
        {
            LicenseInfo info = LicenseInfo;
            // With four option entries, for example, license 2 is granted when Options[2] is
            // nonzero, while license 4 or -1 is refused.
            return info != null && info.LicenseOk && info.Options != null && license >= 0
                && license < info.Options.Length && info.Options[license] != 0;
        }

        public bool IsAlive() { return true; }

        /// <summary>
        /// A null lease means remoting never expires this object while the server holds a reference
        /// to it.
        /// </summary>
        public override object InitializeLifetimeService() { return null; }

        public void Dispose()
        {
            // Remoting errors while disconnecting are ignored. Both fields are cleared either way,
            // so a second Dispose does nothing more and Resubscribe stops reaching the server.
            try
            {
                if (ioData != null)
                    ioData.Unadvise(this);
                if (manager != null)
                    manager.Disconnect();
            }
            catch (RemotingException)
            {
            }
            ioData = null;
            manager = null;
        }
    }
}
