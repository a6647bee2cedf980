/*
 * Shows a configurable button that runs one action, chosen by its settings, when it is clicked or
 * when a watched channel's value rises from 0 to 1: close, switch layout, start a command line,
 * bring another process's window forward, print the enclosing PlrSurface, or pulse a digital
 * channel. Settings live in CommandButtonSettings, and ApplySettings copies them onto the
 * PrintableButton and binds or releases the watched channel through the host's DataProvider. The
 * host calls AdvanceTime repeatedly, and each call reads the channel data from the last processed
 * time up to the new time reference. Every action looks up its host service through IViewHost3 and
 * quietly does nothing if the service is missing.
 */
namespace qualelia.Client.View.Plr.ViewObjects
{
    #region Namespaces

    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Diagnostics;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Windows.Forms;
    using System.Xml;
    using qualelia.Client.Data;
    using qualelia.View.Utility;
    using qualelia.Client.View.Plr.Utility;

    #endregion

    class CommandButtonViewObject : IView, IViewWithProperties
    {
        #region Private Members

        private IViewHost host;
        /// <summary>
        /// When set, ShowProperties returns without opening the dialog.
        /// </summary>
        private bool bLocked;
        private EventHandler BeginDragEvent, EndDragEvent;

        private CommandButtonSettings settings;

        /// <summary>
        /// At most one channel is referenced at a time; AddChannel releases the previous one first.
        /// </summary>
        private IChannelInfo channel;
        /// <summary>
        /// Time up to which channel data has been processed; -1 means the next AdvanceTime only
        /// records a starting point.
        /// </summary>
        private long currentX;
        /// <summary>
        /// Last non-NaN value seen; -1 is neither 0 nor 1, so the first value read after a reset
        /// can never count as a rising edge.
        /// </summary>
        private float currentVal;
        private string viewName = Properties.Resources.CommandButtonDescription;

        private PrintableButton button;
        private ToolStripItem propMenu;
        private ContextMenuStrip contextMenu;

        
        private bool bIgnoreTextChange;

        /// <summary>
        /// Value returned by ViewType for this object.
        /// </summary>
        public static readonly string PluginViewType = "CloseButton";

        #endregion

        #region Constructors

        public CommandButtonViewObject(IViewHost host)
        {
            this.host = host;

            settings = new CommandButtonSettings();

            channel = null;
            currentVal = -1.0f;
            currentX = -1;
            button = new PrintableButton();
            button.Click += new EventHandler(button_Click);
            // Paired with the IgnoreTextChange flag so that any text change not made by
            // ApplySettings is reverted.
            button.TextChanged += new EventHandler(button_TextChanged);
            
            contextMenu = new ContextMenuStrip();
            propMenu = contextMenu.Items.Add(Properties.Resources.Properties + "...",
                Properties.Resources.ShowProperties, new EventHandler(OnShowProperties));
            button.ContextMenuStrip = contextMenu;

            // Runs last, because it configures the button and may add a channel reference through
            // the host.
            ApplySettings();
        }

        #endregion

        #region IView Members

        public System.Windows.Forms.Control MainControl
        {
            get { return button; }
        }

        public string ViewType
        {
            get { return PluginViewType; }
        }

        public string ViewName
        {
            get { return viewName; }
            set { viewName = value; }
        }

        public bool Locked
        {
            get { return bLocked; }
            set { bLocked = value; }
        }

        public bool Hidden
        {
            get { return false; }
            set {}
        }

        public bool Realtime
        {
            get { return true; }
            set { }
        }

        public TimeSpan UpdateTime
        {
            get { return TimeSpan.FromMilliseconds(500);}
        }

       /// <summary>
       /// The first call after a reset only records the start time (timeRef minus the channel
       /// Timebase) and the value there, so no click happens. Later calls walk the samples from
       /// currentX to timeRef and fire button_Click on a change from exactly 0 to exactly 1. For
       /// example, the samples 0, 1, 0, 1 in one call give one click, and currentVal ends at 1.
       /// </summary>
       public void AdvanceTime(long timeRef, bool bTimeResync)
        {
            if (channel == null || channel.Data == null)
                return;

            if (currentX < 0)
            {
                currentX = timeRef - channel.Data.Timebase;
                currentVal = channel.Data.GetValue(currentX);
                return;
            }
            bool hasBeenClicked = false;

            TimeRange range = new TimeRange(currentX, timeRef);

            // Read takes the range by ref; its End after the call, not timeRef, becomes the next
            // start.
            IChannelDataIterator chIterator = channel.Data.Read(ref range);
            if (chIterator == null || range.IsEmpty)
                return;
            while (!chIterator.IsEob())
            {
                float val = chIterator.CurrentValue;
                // NaN samples are skipped without changing currentVal, so 0, NaN, 1 still counts
                // as a rising edge.
                if (!float.IsNaN(val) && val != currentVal)
                {
                    // Only one click per call, so a backlog of several pulses that arrives late
                    // does not run the action several times.
                    if (( val == 1.0f )  && ( currentVal == 0.0f )&& (!hasBeenClicked))
                    {
                        button_Click(this, EventArgs.Empty);
                        hasBeenClicked = true; //when it is clicked once prevent it from being executed later (if running late) leading to executing twice
                    }
                    currentVal = val;
                }
                chIterator.Next();
            }
            currentX = range.End;
        }

        public void HandleBeginDrag()
        {
        }

        public void HandleEndDrag()
        {
        }   

        public event EventHandler BeginDrag
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { BeginDragEvent += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { BeginDragEvent -= value; }
        }

        public event EventHandler EndDrag
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { EndDragEvent += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { EndDragEvent -= value; }
        }

        /// <summary>
        /// Resetting the sentinels makes the next AdvanceTime take a fresh starting point instead
        /// of reading across the change.
        /// </summary>
        public void OnChannelsUpdated()
        {
            currentX = -1;
            currentVal = -1.0f;
        }

        public void SaveToXml(XmlTextWriter xmlOut)
        {
            settings.SaveToXml(xmlOut);
        }

        public void LoadFromXml(XmlNode xmlIn)
        {
            settings.LoadFromXml(xmlIn);
            // Applying after loading makes the button's look and its channel binding follow the
            // loaded values.
            ApplySettings();
        }

        /// <summary>
        /// Adding the id already bound does nothing. Otherwise the old reference is released first,
        /// and if the provider returns no info the object is left with no channel.
        /// </summary>
        public void AddChannel(string id)
        {
            if (channel != null && channel.Id == id)
                return;

            if (channel != null)
                RemoveChannel();

            IChannelInfo[] chInfo = host.DataProvider.AddReferences(new string[] { id });
            if (chInfo != null && chInfo.Length > 0)
            {
                channel = chInfo[0];
            }
        }

        private void RemoveChannel()
        {
            if (channel == null)
                return;

            // Drops the DataProvider reference taken in AddChannel, and then resets the read
            // position so a later channel starts fresh.
            host.DataProvider.RemoveReferences(new string[] { channel.Id });

            channel = null;
            currentVal = -1.0f;
            currentX = -1;
        }

        /// <summary>
        /// Reports the configured channel id, even when no channel is currently bound.
        /// </summary>
        public void GetChannels(List<string> channels)
        {
            if (!String.IsNullOrEmpty(settings.ChannelID))
                channels.Add(settings.ChannelID);
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            // Releases the channel reference before disposing the controls.
            RemoveChannel();
            if (!button.Disposing) button.Dispose();
            contextMenu.Dispose();
        }

        #endregion

        #region IViewWithProperties Members

        private void OnShowProperties(object sender, EventArgs e)
        {
            ShowProperties(FormHelper.FindForm(button));
        }

        /// <summary>
        /// Opens a modal dialog whose settings control edits this object's own settings instance.
        /// Its Save event calls ApplySettings, and the handler is detached after the dialog closes;
        /// removing works because delegates with the same target and method compare equal.
        /// </summary>
        public void ShowProperties(IWin32Window parent)
        {
            if (bLocked) return;

            GenericViewProperties props = new GenericViewProperties();
            props.AddNode(Properties.Resources.CommandButtonDescription, Properties.Resources.close_small,
                new CommandButtonSettingsControl(settings, host), null);

            props.Save += new EventHandler(OnApplyProperties);
            ViewPropertiesForm viewProps = new ViewPropertiesForm(props);
            viewProps.ShowDialog(parent);
            viewProps.Dispose();
      
            props.Save -= new EventHandler(OnApplyProperties);
        }

        private void OnApplyProperties(object sender, EventArgs e)
        {
            ApplySettings();
        }

        static public IViewPreferencesNode CreatePreferencesNode(IViewHost host)
        {
            // Builds the settings control on demand with the host as its constructor argument, for
            // use in the preferences dialog.
            return new DynamicViewPropertiesNode(Properties.Resources.CommandButtonDescription, Properties.Resources.close_small,
                typeof(CommandButtonSettingsControl), new object[] { host });
        }

        #endregion

        #region Implementation

        private void ApplySettings()
        {
            button.SuspendLayout();
            // The flag stops button_TextChanged from reacting to this assignment.
            button.IgnoreTextChange = true;
            button.Text = settings.Text;
            button.IgnoreTextChange = false;
            button.TextAlign = settings.TextAlign;
            button.Font = settings.Font;
            button.Image = settings.Image;
            button.ImageAlign = settings.ImageAlign;
            button.TextImageRelation = settings.TextImageRelation;
            button.ShowButton = settings.Visible;
            button.ResumeLayout(true);

            // An empty channel id releases any bound channel; otherwise the configured id is
            // bound, which is a no-op when it is already bound.
            if (settings.ChannelID == "") RemoveChannel();
            else AddChannel(settings.ChannelID);
                
        }

        /// <summary>
        /// Runs both for user clicks and for rising edges detected in AdvanceTime. Any CommandType
        /// not listed returns without acting.
        /// </summary>
        private void button_Click(object sender, EventArgs e)
        {
            IViewHost3 host3 = host as IViewHost3;
            if (host3 == null) return;

            IHostCommand command = host3.GetService(typeof(IHostCommand)) as IHostCommand;
            if (command == null) return;
            switch (settings.CommandType)
            {
                default: return;

                case CommandButtonType.Close: 
                    command.DoCommand(HostCommand.Close, null);
                    break;

                case CommandButtonType.SwitchLayout:
                    command.DoCommand(HostCommand.SwitchLayout, settings.Layout);
                    break;

                case CommandButtonType.CmdLine:
                    ExecuteCommandLine(settings.CmdLine);
                    break;

                case CommandButtonType.ActivateApp:
                    ActivateApplication(settings.Application);
                    break;

                case CommandButtonType.Print:
                    ExecutePrintCommand();
                    break;

                case CommandButtonType.PulseDigChannel:
                    PulseDigitalChannel();
                    break;
            }
        }

        /// <summary>
        /// Puts settings.Text back after any outside change; the flag is raised first because
        /// setting Text raises TextChanged again.
        /// </summary>
        private void button_TextChanged(object sender, EventArgs e)
        {
            if (button.IgnoreTextChange) return;

            button.IgnoreTextChange = true;
            button.Text = settings.Text;
            button.IgnoreTextChange = false;
        }

        /// <summary>
        /// Splits the command into a program and its arguments. A quoted program ends at the next
        /// quote, so "\"my app.exe\" -v" gives "my app.exe" and "-v". Otherwise the program ends at
        /// the first space, so "notepad a.txt" gives "notepad" and "a.txt". If the closing quote is
        /// missing, the whole trimmed string, leading quote included, is used as the program.
        /// </summary>
        public static void ExecuteCommandLine(string cmdLine)
        {
            if (String.IsNullOrEmpty(cmdLine))
                return;

            string strApp = "";
            string strArgs = "";

            // Decode command
            cmdLine = cmdLine.Trim();
            if (cmdLine.StartsWith("\""))
            {
                int iIndex = cmdLine.IndexOf('"', 1);
                if (iIndex > 0)
                {
                    strApp = cmdLine.Substring(1, iIndex - 1);
                    strArgs = cmdLine.Remove(0, iIndex + 1);
                }
                else
                {
                    strApp = cmdLine;
                    strArgs = "";
                }
            }
            else
            {
                int iIndex = cmdLine.IndexOf(' ', 0);
                if (iIndex > 0)
                {
                    strApp = cmdLine.Substring(0, iIndex);
                    strArgs = cmdLine.Remove(0, iIndex);
                }
                else
                {
                    strApp = cmdLine;
                    strArgs = "";
                }
            }

            strArgs = strArgs.Trim();

            try
            {
                // The new process is not awaited; its handle is closed at once. Start failures are
                // shown to the user in a message box.
                Process ps = Process.Start(strApp, strArgs);
                if (ps != null)
                    ps.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Accepts a process name, optionally followed by " - \"window title\"". For "app.exe -
        /// \"Main\"", the separator is at 7, the title is Substring(11, 16 - 7 - 5), which is
        /// "Main" without its closing quote, and the name becomes "app".
        /// </summary>
        public static void ActivateApplication(string application)
        {
            if (String.IsNullOrEmpty(application)) return;

            try
            {
                string mwTitle = "";
                int index = application.IndexOf(" - \"");
                if (index > 0)
                {
                    mwTitle = application.Substring(index + 4, application.Length - index - 5);
                    application = Path.GetFileNameWithoutExtension(application.Remove(index));
                }

                Process[] ps = Process.GetProcessesByName(application);
                if (ps == null || ps.Length == 0) return;

                // Uses the first process with the given name unless one of them has a main window
                // title equal to the requested title, which is empty when no title was given.
                Process p = ps[0];
                foreach (Process process in ps)
                {
                    if (process.MainWindowTitle == mwTitle)
                    {
                        p = process;
                        break;
                    }
                }

                if (FormStateSerializer.IsWindowMinimized(p.MainWindowHandle))
                {
                    ShowWindow(p.MainWindowHandle, 0x9 /*SW_RESTORE*/);
                }
                SetForegroundWindow(p.MainWindowHandle);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", System.Windows.Forms.MessageBoxButtons.OK, 
                                                System.Windows.Forms.MessageBoxIcon.Error);
            }
        }

        private void ExecutePrintCommand()
        {
            // Printing needs an enclosing PlrSurface, an IViewHost3 and an IPrinter service; if
            // any of them is missing, nothing happens.
            PlrSurface surface = FindSurface();
            if (surface == null) return;

            IViewHost3 host3 = host as IViewHost3;
            if (host3 == null) return;

            IPrinter printer = host3.GetService(typeof(IPrinter)) as IPrinter;
            if (printer == null) return;

            string title = settings.PrintTitle;
            // An empty print title falls back to the name of the surface's PlrView.
            if (String.IsNullOrEmpty(title))
                title = surface.PlrView.ViewName;

            printer.Print(surface, title, settings.ShowPrintSetup);
        }

        [DllImport("user32", EntryPoint = "SetForegroundWindow")]
        private static extern int SetForegroundWindow(IntPtr hwnd);
        [DllImport("user32", EntryPoint = "ShowWindow")]
        private static extern int ShowWindow(IntPtr hwnd, int nCmdShow);

        /// <summary>
        /// Walks up from the button's parent and returns the nearest PlrSurface ancestor, or null
        /// if there is none.
        /// </summary>
        public PlrSurface FindSurface()
        {
            Control parentControl = button;

            while (parentControl.Parent != null)
            {
                parentControl = parentControl.Parent;
                if (parentControl is PlrSurface)
                    return parentControl as PlrSurface;
            }

            return null;
        }

        private void PulseDigitalChannel()
        {
            // Captured in a local, so the later write of 0 goes to the same channel even if the
            // settings change during the 500 ms.
            string channelID = settings.PulseDigChannelID;

            WriteChannel(channelID, 1);
            System.Windows.Forms.Timer t = new System.Windows.Forms.Timer();
            t.Interval = 500;
            // A Windows Forms timer raises Tick on the UI thread. Disposing it in the first Tick
            // stops it, so the reset to 0 is written once, and each click gets its own timer.
            t.Tick += delegate(object sender, EventArgs e) { WriteChannel(channelID, 0); t.Dispose(); };
            t.Start();
        }

        /// <summary>
        /// Does nothing if the host service is missing, and swallows any exception from the write.
        /// </summary>
        private void WriteChannel(string channelId, float val)
        {
            IViewHost3 host3 = host as IViewHost3;
            if (host3 == null) return;

            IChannelDataWriter dataWriter = host3.GetService(typeof(IChannelDataWriter)) as IChannelDataWriter;
            if (dataWriter == null) return;

            try
            {
                dataWriter.WriteChannelValue(channelId, val);
            }
            catch (Exception) { }
        }

        #endregion
    }
}
