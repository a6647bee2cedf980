/*
 * Answers every host interface the views use from a single ServerConnection, returning itself for
 * each facet and for GetService. Channel lookups go through the connection's dictionary, and data
 * references map to Subscribe and Unsubscribe. Writes go to the server's signal writer, host
 * commands to the handler the main window installs, and printing to a one-page PrintDocument.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace qualelia.Client
{
    using qualelia.Client.Data;
    using qualelia.Client.View;
    using TimeRange = qualelia.Client.Data.TimeRange;

    /// <summary>
    /// The host side of the view contract: channel data, channel ids, writing, host commands and printing,
    /// all served from the connection to the server.
    /// </summary>
    public class ViewHost : IViewHost3, ITimeSynchronizer, IDataProvider, IChannelIdParser,
        IChannelPropertiesProvider, IChannelDataWriter, IHostCommand, IPrinter
    {
        private readonly ServerConnection connection;
        private readonly ImageList images = new ImageList();

        public ViewHost(ServerConnection connection)
        {
            this.connection = connection;
            // Two blank 16x16 images: GetImage uses index 0 for analog channels and index 1 for
            // digital ones.
            images.Images.Add(new Bitmap(16, 16));
            images.Images.Add(new Bitmap(16, 16));
        }

        /// <summary>Called for HostCommand.Close, GetLayouts and SwitchLayout; set by the main window.</summary>
        public Func<HostCommand, object, object> CommandHandler;

        public ServerConnection Connection { get { return connection; } }

        // IViewHost
        public ITimeSynchronizer TimeSynchronizer { get { return this; } }
        public IDataProvider DataProvider { get { return this; } }
        public ImageList GetChannelImageList() { return images; }
        public string HelpNamespace { get { return null; } }
        public void Style(object control) { }

        public string GetChannelIdFromClipboard(IDataObject dataObject)
        {
            // A channel drag object wins and yields its first id; otherwise plain text is accepted
            // only when it names a known channel.
            if (dataObject == null)
                return null;
            ChannelDragObject drag = dataObject.GetData(typeof(ChannelDragObject)) as ChannelDragObject;
            if (drag != null && drag.Ids != null && drag.Ids.Length > 0)
                return drag.Ids[0];
            string text = dataObject.GetData(DataFormats.Text) as string;
            return connection.Find(text) != null ? text : null;
        }

        public IChannelTree CreateChannelTree() { return new ChannelTree(connection, images); }

        /// <summary>
        /// Returns this host for any type it implements, such as IPrinter or IChannelDataWriter,
        /// and null for any other.
        /// </summary>
        public object GetService(Type type) { return type.IsInstanceOfType(this) ? this : null; }

        // ITimeSynchronizer: the client reads the server's time stamps as they are.
        public TimeRange LocalToServer(TimeRange localTime) { return localTime; }
        public long LocalToServer(long localTime) { return localTime; }
        public TimeRange ServerToLocal(TimeRange timestamp) { return timestamp; }
        public long ServerToLocal(long timestamp) { return timestamp; }

        // IDataProvider
        public IChannelInfo[] AddReferences(string[] ids) { return connection.Subscribe(ids); }
        public void RemoveReferences(string[] ids) { connection.Unsubscribe(ids); }
        /// <summary>
        /// An unknown id counts as not digital.
        /// </summary>
        public bool IsDigital(string id) { ClientChannel c = connection.Find(id); return c != null && c.Digital; }

        // IChannelIdParser
        public ChannelType GetChannelType(string id)
        {
            ClientChannel c = connection.Find(id);
            // Camera is tested before Digital, so a camera channel is reported as Camera whatever
            // its Digital flag.
            return c == null ? ChannelType.InvalidId : c is ICameraChannel ? ChannelType.Camera : c.Digital ? ChannelType.Digital : ChannelType.Analog;
        }

        public string GetDisplayName(string id) { ClientChannel c = connection.Find(id); return c == null || string.IsNullOrEmpty(c.Name) ? id : c.Name; }
        /// <summary>
        /// Every known channel is one-dimensional, and an unknown id gives 0.
        /// </summary>
        public int GetChannelDimension(string id) { return connection.Find(id) == null ? 0 : 1; }

        public Image GetImage(string id)
        {
            ClientChannel c = connection.Find(id);
            // An unknown id gets no image.
            return c == null ? null : images.Images[c.Digital ? 1 : 0];
        }

        // IChannelPropertiesProvider
        public IChannel GetChannel(string id) { return connection.Find(id); }

        // IChannelDataWriter
        public void WriteChannelValue(string id, float value) { connection.WriteValue(id, value); }
        public void WriteTextChannelValue(string id, string value) { connection.WriteText(id, value); }

        // IHostCommand
        public object DoCommand(HostCommand command, object argument)
        {
            // Returns null until the main window has set CommandHandler.
            return CommandHandler == null ? null : CommandHandler(command, argument);
        }

        // IPrinter: prints the printable scaled into the page's margins.
        public void Print(IPrintable printable, string title, bool showSettings)
        {
            using (PrintDocument doc = new PrintDocument())
            {
                doc.DocumentName = title;
                doc.PrintPage += (s, e) =>
                {
                    // The printable draws into the page's margin rectangle, and setting
                    // HasMorePages to false makes every job a single page.
                    printable.Print(e.Graphics, e.MarginBounds);
                    e.HasMorePages = false;
                };
                if (showSettings)
                {
                    // Cancelling the dialog returns without printing.
                    using (PrintDialog dialog = new PrintDialog { Document = doc })
                        if (dialog.ShowDialog() != DialogResult.OK)
                            return;
                }
                doc.Print();
            }
        }
    }
}
