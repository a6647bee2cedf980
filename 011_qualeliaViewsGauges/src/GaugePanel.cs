/*
 * Hosts a gauge container as a view whose gauge values follow data channels. The host calls
 * AdvanceTime, which copies each channel's sample at the given time into the gauge input value
 * with the same name. The container layout and a style index are saved to XML and loaded back from
 * it. Property editing works on a binary copy of the container: ShowProperties puts the copy in a
 * modal dialog, and each Apply copies it back and reconciles channel references with the host's
 * data provider through UpdateChannels. A panel that was not loaded from XML opens the properties
 * dialog shortly after its control handle is created.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.IO;

using qualelia.Client.View;
using qualelia.Client.Data;

using Dundas.Gauges.WinControl;

namespace qualelia.Views.Gauges
{
    /// <summary>
    /// Implements the host's view, properties and printing contracts; the container gc is both the
    /// displayed control and the holder of the gauge input values.
    /// </summary>
    class GaugePanel : IView, IDisposable, IViewWithProperties, IPrintable
    {
        public const String PluginViewType = "GaugePanel";

        IViewHost host;

        String name = Properties.Resources.GaugePanel;

        /// <summary>
        /// When false, AdvanceTime leaves gauge values untouched.
        /// </summary>
        bool realTime = true;

        /// <summary>
        /// Saved as its Index under "Style"; its PrintBack is the background only while printing.
        /// </summary>
        private GaugeStyle style;
        private GaugeContainer gc;

        /// <summary>
        /// Channel infos whose Id matches the name of an input value in gc; rebuilt by
        /// UpdateChannels and searched by name on every AdvanceTime.
        /// </summary>
        List<IChannelInfo> channels = new List<IChannelInfo>();

        public GaugePanel(IViewHost host)
        {
            this.host = host;

            style = new GaugeStyle();

            channels = new List<IChannelInfo>();

            this.gc = new GaugeContainer();
            // Starts with no gauges and a borderless, transparent frame, so only gauges that come
            // from the properties dialog or from XML appear.
            gc.NumericIndicators.Clear();
            gc.CircularGauges.Clear();
            gc.LinearGauges.Clear();
            gc.AutoLayout = false;
            // This rate also sets UpdateTime: 1/20 s gives 50 ms.
            gc.RefreshRate = 20;
            gc.BackFrame.FrameShape = BackFrameShape.Rectangular;
            gc.BackFrame.BackGradientType = GradientType.None;
            gc.BackFrame.FrameStyle = BackFrameStyle.Simple;
            gc.BackFrame.BackColor = Color.Transparent;
            gc.BackFrame.FrameWidth = 0;

            // Handle creation starts the first-time properties dialog; see gc_HandleCreated.
            gc.HandleCreated += new EventHandler(gc_HandleCreated);

            gc.MouseUp += new MouseEventHandler(gc_MouseUp);
        }

        /// <summary>
        /// Serializes the whole container, template plus current values, in binary form into a new
        /// memory stream.
        /// </summary>
        static Stream GetData(GaugeContainer gc)
        {
            gc.Serializer.Format = SerializationFormat.Binary;
            gc.Serializer.Content = SerializationContent.TemplateAndValues;
            gc.Serializer.TemplateMode = false;

            MemoryStream stream = new MemoryStream();
            gc.Serializer.Save(stream);

            return stream;
        }
        /// <summary>
        /// Loads data written by GetData, with the same binary settings so the formats agree.
        /// </summary>
        static void SetData(GaugeContainer gc, Stream data)
        {
            gc.Serializer.Format = SerializationFormat.Binary;
            gc.Serializer.Content = SerializationContent.TemplateAndValues;
            gc.Serializer.TemplateMode = false;

            gc.Serializer.Load(data);
        }

        /// <summary>
        /// Builds a separate container with the same gauges and values, so the dialog can edit it
        /// without changing the live view until Apply.
        /// </summary>
        static GaugeContainer Duplicate(GaugeContainer gc)
        {
            GaugeContainer newGC = new GaugeContainer();

            SetData(newGC, GetData(gc));

            return newGC;
        }

        /// <summary>
        /// Works in two passes. Channels whose Id no longer names an input value are released from
        /// the data provider. Input values with no matching channel get new references requested.
        /// For example, channels {A, B} and values {B, C} release A, keep B and request C. Without
        /// a data provider, stale channels are still dropped from the list, but nothing is added.
        /// </summary>
        private void UpdateChannels()
        {
            List<String> unusedChannels = new List<String>();

            List<IChannelInfo> newChannels = new List<IChannelInfo>();

            foreach (IChannelInfo chInfo in channels)
            {
                NamedElement v = gc.Values.GetByName(chInfo.Id);

                if (v == null)
                    unusedChannels.Add(chInfo.Id);
                else newChannels.Add(chInfo);
            }

            if (host.DataProvider != null)
                host.DataProvider.RemoveReferences(unusedChannels.ToArray());

            List<String> addedChannels = new List<String>();

            foreach (InputValue v in gc.Values)
            {
                if (newChannels.Find(delegate(IChannelInfo i) { return i.Id == v.Name; }) == null)
                    addedChannels.Add(v.Name);
            }

            if (host.DataProvider != null)
                newChannels.AddRange(host.DataProvider.AddReferences(addedChannels.ToArray()));

            this.channels = newChannels;
        }

        private Timer initTimer;

        /// <summary>
        /// Runs once, for a panel not loaded from XML. It matches the frame background to the
        /// parent's and defers the properties dialog by 200 ms through a timer. The flag is cleared
        /// so that a later handle re-creation does not start it again.
        /// </summary>
        void gc_HandleCreated(object sender, EventArgs e)
        {
            if (initShowProp)
            {
                gc.BackFrame.BackColor = gc.Parent.BackColor;
                initTimer = new Timer();
                initTimer.Interval = 200;
                initTimer.Tick += new EventHandler(initTimer_Tick);
                initShowProp = false;
                initTimer.Start();
            }
        }

        void initTimer_Tick(object sender, EventArgs e)
        {
            // The timer is stopped and detached before the dialog opens, because the modal dialog
            // pumps messages and a running timer would tick again and open more dialogs.
            initTimer.Stop();
            initTimer.Tick -= new EventHandler(initTimer_Tick);
            initTimer = null;
            this.OnShowProperties(this, EventArgs.Empty);
        }


        public Control MainControl
        {
            get { return gc; }
        }

        public String ViewType
        {
            get { return PluginViewType; }
        }

        public string ViewName
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        bool locked = false;

        public bool Locked
        {
            get
            {
                return this.locked;
            }
            set
            {
                this.locked = value;
            }
        }
        bool hidden = false;
        public bool Hidden
        {
            get
            {
                return this.hidden;
            }
            set
            {
                this.hidden = value;
            }
        }

        public bool Realtime
        {
            get
            {
                return this.realTime;
            }
            set
            {
                this.realTime = value;
            }
        }

        /// <summary>
        /// Set between HandleBeginDrag and HandleEndDrag; while it is set, AdvanceTime skips all
        /// updates.
        /// </summary>
        bool pause = false;

        public void HandleBeginDrag()
        {
            pause = true;
        }

        public void HandleEndDrag()
        {
            pause = false;
        }

        public TimeSpan UpdateTime
        {
            get
            {
                return TimeSpan.FromSeconds(1.0 / gc.RefreshRate);
            }
        }

        /// <summary>
        /// Maps timeRef onto each channel's own time axis by subtracting its Timebase; for example,
        /// timeRef 5000 with Timebase 1000 reads the sample at 4000. Values with no matching
        /// channel, or whose channel has no data, keep their last value.
        /// </summary>
        public void AdvanceTime(long timeRef, bool bTimeResync)
        {
            if (realTime && !pause)
            {
                foreach (InputValue v in gc.Values)
                {
                    IChannelInfo chInfo = channels.Find(delegate(IChannelInfo i) { return i.Id == v.Name; });

                    if (chInfo != null && chInfo.Data != null)
                        v.Value = (double)chInfo.Data.GetValue(timeRef - chInfo.Data.Timebase);
                }
            }
        }

        EventHandler beginDrag;

        public event EventHandler BeginDrag
        {
            add
            {
                this.beginDrag += value;
            }

            remove
            {
                this.beginDrag -= value;
            }
        }

        EventHandler endDrag;

        public event EventHandler EndDrag
        {
            add
            {
                this.endDrag += value;
            }

            remove
            {
                this.endDrag -= value;
            }
        }

        public void OnChannelsUpdated()
        {
        }

        /// <summary>
        /// Writes a GaugePanel element that holds the container as XML under Container, followed by
        /// the style index under Style; LoadFromXml reads the same layout.
        /// </summary>
        public void SaveToXml(XmlTextWriter xmlOut)
        {
            xmlOut.WriteStartElement(GaugePanel.PluginViewType);

            xmlOut.WriteStartElement("Container");
            // XML format is set here because the shared serializer may still be set to binary by
            // GetData or SetData.
            this.gc.Serializer.Format = SerializationFormat.Xml;
            this.gc.Serializer.Content = SerializationContent.TemplateAndValues;
            this.gc.Serializer.TemplateMode = false;
            this.gc.Serializer.Save(xmlOut);
            xmlOut.WriteEndElement();

            qualelia.View.Utility.XmlHelper.AddElement(xmlOut, "Style", style.Index);

            xmlOut.WriteEndElement();
        }

        public void LoadFromXml(XmlNode xmlIn)
        {
            // Cleared first so that a loaded view never opens the properties dialog on first
            // display.
            initShowProp = false;
            // Without a GaugePanel child, nothing is loaded and the style stays as it was.
            XmlNode gaugeNode = xmlIn[GaugePanel.PluginViewType];
            if (gaugeNode != null)
            {
                xmlIn = gaugeNode["Container"];

                if (xmlIn != null)
                {
                    this.gc.Serializer.Format = SerializationFormat.Xml;
                    this.gc.Serializer.Content = SerializationContent.TemplateAndValues;
                    this.gc.Serializer.TemplateMode = false;
                    // The inner XML of Container is the serializer output that SaveToXml wrote.
                    this.gc.Serializer.Load(new StringReader(xmlIn.InnerXml));

                    // Channel references are rebuilt from the names of the loaded input values.
                    this.UpdateChannels();
                }

                // 0 is passed as the default index.
                style.Index = qualelia.View.Utility.XmlHelper.LoadElementInt(gaugeNode, "Style", 0);
            }
        }

        public void AddChannel(string id)
        {
        }

        /// <summary>
        /// Appends the Ids of the current channels to the caller's list without clearing it.
        /// </summary>
        public void GetChannels(List<string> channels)
        {
            foreach (IChannelInfo chInfo in this.channels)
            {
                channels.Add(chInfo.Id);
            }
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// A right click shows a one-item menu; the item is disabled while the view is Locked.
        /// </summary>
        void gc_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                ContextMenuStrip menu = new ContextMenuStrip();
                // Disposal is posted with BeginInvoke so that the menu is not disposed inside its
                // own Closed event.
                menu.Closed += delegate { gc.BeginInvoke(new MethodInvoker(menu.Dispose)); };
                ToolStripItem item = new ToolStripMenuItem(Properties.Resources.Properties + "...", Properties.Resources.prop_small, OnShowProperties);
                item.Enabled = !locked;
                menu.Items.Add(item);
                menu.Show(gc, e.X, e.Y);
            }
        }

        /// <summary>
        /// Called by the menu item and by the first-show timer; the dialog's owner is the form that
        /// holds gc.
        /// </summary>
        void OnShowProperties(object sender, EventArgs e)
        {
            ShowProperties(gc.FindForm());
        }

        bool initShowProp = true;
        
        /// <summary>
        /// The dialog edits a duplicate container and a cloned style, so the view changes only
        /// through Apply events. The duplicate and the form are both disposed in finally, however
        /// the dialog ends.
        /// </summary>
        public void ShowProperties(IWin32Window parent)
        {
            this.propForm = new GaugePropertiesForm(Duplicate(this.gc), this.style.Clone(), this.host);
            this.propForm.StartPosition = FormStartPosition.CenterScreen;
            try
            {
                this.propForm.Apply += new EventHandler(this.OnApplyProperties);
                this.propForm.ShowDialog(parent);
                this.propForm.Apply -= new EventHandler(this.OnApplyProperties);
            }
            catch (Exception)
            { }
            finally
            {
                this.propForm.GaugeContainer.Dispose();
                this.propForm.Dispose();
            }
        }

        /// <summary>
        /// Assigned by ShowProperties; OnApplyProperties reads the edited container and style from
        /// it.
        /// </summary>
        GaugePropertiesForm propForm;

        /// <summary>
        /// Copies the dialog's container into gc by a binary round trip and restores gc's earlier
        /// Size so the view keeps its layout. The style is cloned so that further edits in the open
        /// dialog do not reach the view. Channels are reconciled again because gauge values may
        /// have been added, removed or renamed.
        /// </summary>
        public void OnApplyProperties(object sender, EventArgs e)
        {
            Size size = gc.Size;
            SetData(this.gc, GetData(this.propForm.GaugeContainer));
            this.style = this.propForm.Style.Clone();
            this.gc.Size = size;

            UpdateChannels();
        }

        public Size PixelSize
        {
            get
            {
                return gc.ClientSize;
            }
        }

        /// <summary>
        /// Swaps in the style's print background only for the print paint, then restores the
        /// on-screen color.
        /// </summary>
        public void Print(Graphics printGfx, Rectangle printRect)
        {
            Color back = gc.BackFrame.BackColor;
            gc.BackFrame.BackColor = style.PrintBack;
            gc.Printing.PrintPaint(printGfx, printRect);
            gc.BackFrame.BackColor = back;
        }
    }
}
