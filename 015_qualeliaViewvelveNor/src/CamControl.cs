/*
 * A camera tile that hosts a tracker display control under an optional one-line info strip. It
 * switches the display between live and replay by writing the string commands "LIVE", "REPLAY" and
 * "PAUSE". It derives a CamState from the channel info, the network status, the live flag and the
 * recorded range. The owning view binds a channel with SetCamInfo, which always ends live, and
 * then calls AdvanceTime on each tick to refresh the state, the overlay value and the time text.
 * An optional Overlay label on the picture shows a signal value, and its channel reference is
 * added and removed through view.Provider in pairs. Layouts round-trip through SaveToXml and
 * LoadFromXml, and printing is armed by InitPrint for a single drawing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using qualelia.Client.Data;
using qualelia.View.Utility;
using qualelia.View.velveNor.Dialogs;

namespace qualelia.View.velveNor
{
    /// <summary>
    /// One camera tile of the camera view: the tracker display of the camera's image server, live or
    /// replaying, with an info line (name, mode, time, speed, key frames) above the picture and an
    /// optional text overlay showing a signal's value on the picture.
    /// </summary>
    [ToolboxItem(false)]
    internal class CamControl : Control
    {
        /// <summary>
        /// Busy is only the starting value: UpdateState never chooses it, so a tile stays Busy only
        /// until its first UpdateState call.
        /// </summary>
        public enum CamState
        {
            Busy,
            Live,
            Error,
            Replay,
            NoRecords,
        }

        /// <summary>
        /// Each Ctrl+left click doubles the zoom while it is below this value, so it goes from 1 to
        /// 2, 4 and 8 and then stops.
        /// </summary>
        private const int MaxZoom = 8;

        private CamView view;
        private AxZenriTec.AxCC21TrackerDisplay display;
        private CamState state = CamState.Busy;
        /// <summary>
        /// An empty camId means the tile has no camera. GetChannels, OnChannelUpdated and Dispose
        /// test its length before touching provider references.
        /// </summary>
        private string camId = "";
        private string sourceAddress = "";
        private string sourceName = "";
        private string displayName = "";
        /// <summary>
        /// True only when SetCamInfo got info that has a channel. Without it, NetworkOk is false
        /// and UpdateState reports Error.
        /// </summary>
        private bool hasInfo;
        private bool live = true;
        /// <summary>
        /// Kept while live as well, so JumpTo and a later replay reuse the last speed.
        /// </summary>
        private double replaySpeed = 1.0;
        private bool freeze;
        /// <summary>
        /// The command that was in force when freezing started. Unfreezing writes it back, so a
        /// replay resumes as a replay and a live tile resumes live.
        /// </summary>
        private string frozenCommand;

        private bool showModes, showTimes, showNames, showSpeeds, showKeys;
        private Font infoFont;

        /// <summary>
        /// These are non-null only between InitPrint and the next PrintTo, which resets them.
        /// OnPaint reads a non-null printBack as a pending print.
        /// </summary>
        private Brush printBack, printText;
        private Pen printBorder;

        /// <summary>
        /// Null when no overlay is shown. There is at most one, because SetOverlay removes the old
        /// one first.
        /// </summary>
        private Overlay overlay;

        /// <summary>
        /// Raised by UpdateState only when the computed state differs from the stored one, not on
        /// every tick.
        /// </summary>
        public event CamChangeEventHandler StateChanged;
        public event CamChangeEventHandler ZoomChanged;

        public CamControl(CamView view)
        {
            this.view = view;
            BackColor = Color.Black;
            ForeColor = Color.White;
            infoFont = new Font("Arial", 8);
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);

            // The display is added to Controls between BeginInit and EndInit, the usual sequence
            // for an ActiveX host, and only then are its own overlay and annotations switched off.
            display = new AxZenriTec.AxCC21TrackerDisplay();
            display.BeginInit();
            Controls.Add(display);
            display.EndInit();
            display.ShowOverlay(false, false);
            display.Annotations = ZenriTec.ANNOTATIONTYPE.ANNO_NONE;
            // A network change re-evaluates the state at once, so a failure shows as Error without
            // waiting for the next AdvanceTime.
            display.NetworkStatusChange += delegate { UpdateState(); };
            display.MouseDown += new MouseEventHandler(display_MouseDown);
            // Mouse-up on the picture is raised again on this control, in its own client
            // coordinates, so handlers attached to the tile also see clicks on the display.
            display.MouseUp += new MouseEventHandler(ForwardMouseUp);
        }

        #region properties

        public CamState State { get { return state; } }
        public string CamId { get { return camId; } }
        public string SourceAddress { get { return sourceAddress; } }
        public string SourceName { get { return sourceName; } }

        public double ReplaySpeed
        {
            get { return replaySpeed; }
            set
            {
                // While live, the speed is stored and passed on, but REPLAY is not sent, so the
                // live picture keeps running. In replay, REPLAY is sent again with the new speed.
                replaySpeed = value;
                display.ReplaySpeed = value;
                if (!live)
                    display.Command = "REPLAY";
                Invalidate(InfoRect);
            }
        }

        public bool KeyFramesOnly
        {
            get { return display.KeyFrameOnly; }
            set
            {
                display.KeyFrameOnly = value;
                Invalidate(InfoRect);
            }
        }

        public bool IsZoomed { get { return display.Zoom > 1.0; } }

        /// <summary>While frozen the picture stands still (export dialogs); unfreezing plays on.</summary>
        public bool Freeze
        {
            get { return freeze; }
            set
            {
                // The guard matters: a second freeze would otherwise overwrite frozenCommand with
                // "PAUSE", and unfreezing would then stay paused.
                if (value == freeze)
                    return;
                freeze = value;
                if (freeze)
                {
                    frozenCommand = display.Command;
                    display.Command = "PAUSE";
                }
                else
                    display.Command = frozenCommand;
            }
        }

        public bool NetworkOk { get { return hasInfo && !display.NetworkFailure; } }
        /// <summary>
        /// A time code of zero means no image has arrived yet, even when the network is fine.
        /// </summary>
        public bool VideoOk { get { return NetworkOk && display.CurrentTimeCode != 0; } }

        public DateTime CurrentTime
        {
            get
            {
                long tc = display.CurrentTimeCode;
                // Time codes are Windows file times, which DateTime.FromFileTime turns into local
                // time. Zero maps to DateTime.MinValue, which InfoText and SyncPrepareOffline read
                // as "no time".
                return tc == 0 ? DateTime.MinValue : DateTime.FromFileTime(tc);
            }
        }

        /// <summary>The recorded segments of the camera for the timeline.</summary>
        public LineData VideoSegments
        {
            get
            {
                LineData data = new LineData();
                data.Name = displayName;
                data.CurrentTime = CurrentTime;
                if (NetworkOk)
                {
                    // A zero maximum means ring 0 holds no recordings, the same test UpdateState
                    // uses for NoRecords. In that case the result carries only the name and the
                    // current time.
                    long min = display.MinTimeCodeRing0, max = display.MaxTimeCodeRing0;
                    if (max != 0)
                    {
                        ZenriTec.RECORD_SEGMENT[] segments;
                        display.GetRecordSegments(min, max, out segments);
                        foreach (ZenriTec.RECORD_SEGMENT s in segments)
                            data.AddNonIntersecting(new LineRange(DateTime.FromFileTime(s.start), DateTime.FromFileTime(s.End)));
                        // MinTempRing is set only when recordings exist; otherwise it keeps the
                        // LineData default.
                        data.MinTempRing = DateTime.FromFileTime(min);
                    }
                }
                return data;
            }
        }

        #endregion

        #region camera

        public void SetCamInfo(IChannelInfo info, string id)
        {
            // A null id is stored as "", which the rest of the class reads as "no camera".
            camId = id ?? "";
            hasInfo = info != null && info.Channel != null;
            // For a camera channel, the video server and camera name address the display. Any
            // other channel gets no address and its channel name as the source name.
            ICameraChannel cam = hasInfo ? info.Channel as ICameraChannel : null;
            if (cam != null)
            {
                sourceAddress = cam.VideoServer ?? "";
                sourceName = cam.Camera ?? "";
            }
            else
            {
                sourceAddress = "";
                sourceName = hasInfo ? info.Channel.Name : "";
            }
            // Without channel info, the info line and the timeline show the raw id instead of a
            // channel name.
            displayName = hasInfo ? info.Channel.Name : camId;
            display.ControlAddress = sourceAddress;
            display.SourceName = sourceName;
            GoLive();
        }

        private void UpdateState()
        {
            CamState s;
            // The order of the tests decides the result. Missing info or a network failure gives
            // Error even while live, and NoRecords can only occur in replay. For example, a
            // replaying tile with MaxTimeCodeRing0 == 0 shows NoRecords.
            if (!hasInfo || display.NetworkFailure)
                s = CamState.Error;
            else if (live)
                s = CamState.Live;
            else if (display.MaxTimeCodeRing0 == 0)
                s = CamState.NoRecords;
            else
                s = CamState.Replay;
            if (s != state)
            {
                state = s;
                Invalidate(InfoRect);
                if (StateChanged != null)
                    StateChanged(this);
            }
        }

        public void AdvanceTime(long timeRef)
        {
            // While frozen, nothing is refreshed, so the info line and the overlay keep the values
            // that belong to the frozen picture.
            if (freeze)
                return;
            UpdateState();
            if (overlay != null)
                overlay.Update(timeRef);
            // Only the time text changes on every tick, so the info strip is repainted per tick
            // only when times are shown.
            if (showTimes)
                Invalidate(InfoRect);
        }

        public void GoLive()
        {
            live = true;
            display.Command = "LIVE";
            UpdateState();
        }

        public void GoLiveOffset(double speed, TimeSpan offset)
        {
            // This is a replay, not live: with an offset of 30 s at speed 1, the tile plays 30 s
            // behind now and reports Replay or NoRecords.
            GoOffline(speed, DateTime.Now - offset, false);
        }

        /// <summary>Replays from the given time at the given speed (0 = paused there).</summary>
        public void GoOffline(double speed, DateTime dateTime, bool keepSpeed)
        {
            live = false;
            // With keepSpeed, the speed argument is ignored and the current replaySpeed is reused.
            // JumpTo relies on this.
            if (!keepSpeed)
                replaySpeed = speed;
            display.ReplaySpeed = replaySpeed;
            // ToFileTime puts the target in the same units that CurrentTime reads back.
            display.GotoTimeCode = dateTime.ToFileTime();
            display.Command = "REPLAY";
            UpdateState();
        }

        /// <summary>The time shown now, as the common start of a synchronised replay (MinValue: none).</summary>
        public DateTime SyncPrepareOffline()
        {
            if (!NetworkOk)
                return DateTime.MinValue;
            return CurrentTime;
        }

        public void SyncExecuteOffline(DateTime dateTime)
        {
            // Speed 0 leaves every synchronised tile paused on the same instant that
            // SyncPrepareOffline reported.
            GoOffline(0, dateTime, false);
        }

        public void JumpTo(DateTime dateTime)
        {
            GoOffline(replaySpeed, dateTime, true);
        }

        public void PrevImage()
        {
            // Steps one image backwards. The info strip is repainted because the shown time
            // changes.
            display.Seek(-1);
            Invalidate(InfoRect);
        }

        public void NextImage()
        {
            display.Seek(1);
            Invalidate(InfoRect);
        }

        #endregion

        #region zoom

        private void display_MouseDown(object sender, MouseEventArgs e)
        {
            // Ctrl must be the only modifier held, so Ctrl+Shift or Ctrl+Alt clicks do nothing
            // here.
            if (ModifierKeys != Keys.Control)
                return;
            if (e.Button == MouseButtons.Left && view.AllowZoom && display.Zoom < MaxZoom)
            {
                display.Zoom = display.Zoom * 2;
                // The click is mapped from display pixels to image pixels. For example, on a
                // display 400 wide showing an image 800 wide, a click at x = 100 centres on 200.
                // Math.Max avoids dividing by zero on a collapsed display.
                display.SetZoomCenter(e.X * display.ImageWidth / Math.Max(1, display.Width), e.Y * display.ImageHeight / Math.Max(1, display.Height));
                if (ZoomChanged != null)
                    ZoomChanged(this);
            }
            else if (e.Button == MouseButtons.Right && IsZoomed)
                ZoomOut();
        }

        public void ZoomOut()
        {
            ZoomClear();
            if (ZoomChanged != null)
                ZoomChanged(this);
        }

        /// <summary>
        /// Unlike ZoomOut, this does not raise ZoomChanged, so a caller can reset tiles without
        /// getting events back.
        /// </summary>
        public void ZoomClear()
        {
            display.Zoom = 1.0;
        }

        #endregion

        #region info line and layout

        public void ShowInfo(bool modes, bool times, bool names, bool speeds, bool keys)
        {
            showModes = modes;
            showTimes = times;
            showNames = names;
            showSpeeds = speeds;
            showKeys = keys;
            // Layout runs before repainting, because turning the strip on or off changes the
            // height left for the display.
            DoLayout();
            Invalidate();
        }

        private bool ShowsInfo
        {
            get { return showModes || showTimes || showNames || showSpeeds || showKeys; }
        }

        private Rectangle InfoRect
        {
            // The strip is the info font height plus 4 px. When nothing is selected it is empty,
            // so DoLayout gives the display the full height.
            get { return ShowsInfo ? new Rectangle(0, 0, Width, infoFont.Height + 4) : Rectangle.Empty; }
        }

        private string InfoText
        {
            get
            {
                List<string> parts = new List<string>();
                if (showNames)
                    parts.Add(displayName);
                if (showModes)
                    parts.Add(state.ToString());
                // The time is left out while there is no image, instead of printing
                // DateTime.MinValue.
                if (showTimes && CurrentTime != DateTime.MinValue)
                    parts.Add(CurrentTime.ToString("dd/MM/yyyy HH:mm:ss"));
                // The speed appears only in replay, with one decimal, so 0.5 gives "0.5x". The
                // parts are joined by two spaces, and nothing selected gives an empty string.
                if (showSpeeds && !live)
                    parts.Add(replaySpeed.ToString("f1") + "x");
                if (showKeys && KeyFramesOnly)
                    parts.Add(Properties.Resources.KeyFrames);
                return string.Join("  ", parts.ToArray());
            }
        }

        private void DoLayout()
        {
            Rectangle r = ClientRectangle;
            int top = InfoRect.Height;
            // Math.Max keeps the height at zero or above when the control is shorter than the info
            // strip.
            display.Bounds = new Rectangle(0, top, r.Width, Math.Max(0, r.Height - top));
            if (overlay != null)
                overlay.Place();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            DoLayout();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (printBack != null)
            {
                // Mono's DrawToBitmap paints instead of printing
                PrintTo(e.Graphics);
                return;
            }
            // The screen look: the base paint, then the info text over the strip area. The display
            // paints itself as a child control.
            base.OnPaint(e);
            if (ShowsInfo)
                TextRenderer.DrawText(e.Graphics, InfoText, infoFont, new Point(2, 2), ForeColor);
        }

        private void ForwardMouseUp(object sender, MouseEventArgs e)
        {
            // Going through screen coordinates works for any sender, whether the display or the
            // overlay label, whatever its offset inside this control.
            Point p = PointToClient(((Control)sender).PointToScreen(e.Location));
            OnMouseUp(new MouseEventArgs(e.Button, e.Clicks, p.X, p.Y, e.Delta));
        }

        #endregion

        #region overlay

        /// <summary>The text overlay: a signal's current value at a point of the picture.</summary>
        private class Overlay
        {
            public string Id;
            public IChannelInfo Info;
            /// <summary>
            /// For example, (0.5, 0.5) is the centre of the display at any size.
            /// </summary>
            public PointF Position; // relative to the picture (0..1)
            public StringAlignment AlignX, AlignY;
            public Label Label;
            private CamControl owner;

            public Overlay(CamControl owner, string id)
            {
                this.owner = owner;
                Id = id;
                Profiler p = CamViewPlugin.Profiler;
                Label = new Label();
                Label.AutoSize = true;
                // The font, colours and alignment come from the profile's top-level defaults,
                // falling back to the tile font, yellow on black, and Near/Near.
                Label.Font = p.ReadProfileFont("", "overlayFont", owner.Font);
                Label.ForeColor = p.ReadProfileColor("", "overlayFore", Color.Yellow);
                Label.BackColor = p.ReadProfileColor("", "overlayBack", Color.Black);
                AlignX = (StringAlignment)p.ReadProfileInt("", "overlayAlignX", (int)StringAlignment.Near);
                AlignY = (StringAlignment)p.ReadProfileInt("", "overlayAlignY", (int)StringAlignment.Near);
                Label.Text = "---";
                Label.MouseUp += new MouseEventHandler(owner.ForwardMouseUp);
                // The label is a child of the display, so its Bounds are in display coordinates.
                // InsideOverlay and PrintTo offset them by display.Location.
                owner.display.Controls.Add(Label);
            }

            public void Update(long timeRef)
            {
                string text = "---";
                // "---" stands for no info or invalid info. A text channel supplies its own
                // string. A numeric channel gives five significant digits and the unit, so
                // 12.345678 becomes "12.346" followed by the unit.
                if (Info != null && Info.Valid)
                {
                    ITextChannelInfo textInfo = Info as ITextChannelInfo;
                    if (textInfo != null)
                        text = textInfo.GetTextData().GetValue(timeRef);
                    else if (Info.Data != null)
                        text = Info.Data.GetValue(timeRef).ToString("G5") + " " + Info.Channel.Unit;
                }
                // Placement is redone only when the text changes, because the label's preferred
                // size depends on its text.
                if (Label.Text != text)
                {
                    Label.Text = text;
                    Place();
                }
            }

            /// <summary>Puts the label at its point, aligned to it as set.</summary>
            public void Place()
            {
                Size s = Label.PreferredSize;
                // For example, at Position (0.5, 0.5) on a 400×300 display, with a 60×20 label
                // aligned Center and Far, the label's corner lands at (170, 130).
                int x = (int)(Position.X * owner.display.Width);
                int y = (int)(Position.Y * owner.display.Height);
                if (AlignX == StringAlignment.Center) x -= s.Width / 2;
                else if (AlignX == StringAlignment.Far) x -= s.Width;
                if (AlignY == StringAlignment.Center) y -= s.Height / 2;
                else if (AlignY == StringAlignment.Far) y -= s.Height;
                Label.Bounds = new Rectangle(new Point(x, y), s);
            }

            public void Dispose()
            {
                owner.display.Controls.Remove(Label);
                Label.Dispose();
            }
        }

        public bool InsideOverlay(Point p)
        {
            if (overlay == null)
                return false;
            Rectangle r = overlay.Label.Bounds;
            // The label bounds are in display coordinates, so they are shifted into this control's
            // client coordinates before testing p.
            r.Offset(display.Location);
            return r.Contains(p);
        }

        /// <summary>Shows the signal id at the point (client coordinates), replacing any overlay.</summary>
        public void SetOverlay(string id, Point client)
        {
            // Removing first releases the previous overlay's provider reference before the new one
            // is added.
            RemoveOverlay();
            overlay = new Overlay(this, id);
            // The point is stored as a fraction of the display. For example, with the display at
            // top 18 and 400×300, a click at (100, 168) gives (0.25, 0.5).
            overlay.Position = new PointF((client.X - display.Left) / (float)Math.Max(1, display.Width),
                (client.Y - display.Top) / (float)Math.Max(1, display.Height));
            // One id goes in and its single info comes back.
            overlay.Info = view.Provider.AddReferences(new string[] { id })[0];
            overlay.Place();
        }

        private void RemoveOverlay()
        {
            if (overlay != null)
            {
                // The provider reference is released before the label leaves the display, so each
                // AddReferences is matched by exactly one RemoveReferences.
                view.Provider.RemoveReferences(new string[] { overlay.Id });
                overlay.Dispose();
                overlay = null;
            }
        }

        public void OnOverlayRemove(object sender, EventArgs e)
        {
            RemoveOverlay();
        }

        public void OnOverlaySettings(object sender, EventArgs e)
        {
            if (overlay == null)
                return;
            FormOverlay dlg = new FormOverlay(view.Host);
            dlg.SignalId = overlay.Id;
            dlg.Font = overlay.Label.Font;
            dlg.Fore = overlay.Label.ForeColor;
            dlg.Back = overlay.Label.BackColor;
            dlg.SetAlign(overlay.AlignX, overlay.AlignY);
            dlg.StartPosition = FormStartPosition.CenterParent;
            // Changes are applied only on OK, and the dialog is disposed whatever the result.
            if (dlg.ShowDialog(FindForm()) == DialogResult.OK)
                ApplyOverlay(dlg.SignalId, dlg.Font, dlg.Fore, dlg.Back, dlg.AlignX, dlg.AlignY);
            dlg.Dispose();
        }

        private void ApplyOverlay(string id, Font font, Color fore, Color back, StringAlignment alignX, StringAlignment alignY)
        {
            // Requires an existing overlay. An empty or unchanged id keeps the current reference.
            // A new id swaps the references inside one Begin/EndRemoveReferences bracket.
            if (!string.IsNullOrEmpty(id) && id != overlay.Id)
            {
                view.Provider.BeginRemoveReferences();
                view.Provider.RemoveReferences(new string[] { overlay.Id });
                overlay.Id = id;
                overlay.Info = view.Provider.AddReferences(new string[] { id })[0];
                view.Provider.EndRemoveReferences();
            }
            overlay.Label.Font = font;
            overlay.Label.ForeColor = fore;
            overlay.Label.BackColor = back;
            overlay.AlignX = alignX;
            overlay.AlignY = alignY;
            overlay.Place();
        }

        #endregion

        #region export

        public void ExportToImage(string dir, string file)
        {
            display.SaveJPEGFile(Path.Combine(dir, file), 90);
        }

        public void ExportToVideo(string dir, string file, long startFileTime, long stopFileTime)
        {
            // The finally block restores the cursor even when the save throws. The range uses the
            // same file-time units as CurrentTime.
            Cursor = Cursors.WaitCursor;
            try
            {
                display.SaveAVIFileRange(Path.Combine(dir, file), startFileTime, stopFileTime);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        #endregion

        #region print

        public void InitPrint(Brush back, Brush text, Pen border)
        {
            // These colours last for one PrintTo only; afterwards the screen look returns.
            printBack = back;
            printText = text;
            printBorder = border;
        }

        /// <summary>Drawn by PrintHelper.Print: the picture, the info line and the overlay in print colours.</summary>
        protected override void OnPrint(PaintEventArgs e)
        {
            PrintTo(e.Graphics);
        }

        /// <summary>Draws the print once after InitPrint (then the screen look returns).</summary>
        private void PrintTo(Graphics g)
        {
            // Without InitPrint, for example when OnPrint is called directly, the print is drawn
            // white with black text and border.
            g.FillRectangle(printBack ?? Brushes.White, ClientRectangle);
            // The bitmap is at least 1×1, so a collapsed display still gives a valid Bitmap. It is
            // drawn back into the display's bounds below the info strip.
            using (Bitmap bmp = new Bitmap(Math.Max(1, display.Width), Math.Max(1, display.Height)))
            {
                display.DrawToBitmap(bmp, new Rectangle(0, 0, bmp.Width, bmp.Height));
                g.DrawImage(bmp, display.Bounds);
            }
            if (ShowsInfo)
                g.DrawString(InfoText, infoFont, printText ?? Brushes.Black, 2, 2);
            if (overlay != null)
            {
                // The overlay is drawn from the label's text and colours at its bounds, shifted
                // into this control's coordinates.
                Rectangle r = overlay.Label.Bounds;
                r.Offset(display.Location);
                using (Brush b = new SolidBrush(overlay.Label.BackColor))
                    g.FillRectangle(b, r);
                using (Brush b = new SolidBrush(overlay.Label.ForeColor))
                    g.DrawString(overlay.Label.Text, overlay.Label.Font, b, r.Location);
            }
            // The border is inset by one pixel so that the right and bottom edges fall inside the
            // control.
            g.DrawRectangle(printBorder ?? Pens.Black, 0, 0, Width - 1, Height - 1);
            printBack = printText = null;
            printBorder = null;
        }

        #endregion

        #region channels and storage

        public void GetChannels(List<string> channels)
        {
            // Only non-empty ids are reported, with the camera first and then the overlay signal.
            if (camId.Length > 0)
                channels.Add(camId);
            if (overlay != null)
                channels.Add(overlay.Id);
        }

        /// <summary>The host's channel list changed: fetch the channels again.</summary>
        public void OnChannelUpdated()
        {
            if (camId.Length > 0)
            {
                // Removing before adding keeps the reference count balanced while fetching fresh
                // info. SetCamInfo also sends the tile back to live.
                view.Provider.RemoveReferences(new string[] { camId });
                SetCamInfo(view.Provider.AddReferences(new string[] { camId })[0], camId);
            }
            if (overlay != null)
            {
                view.Provider.RemoveReferences(new string[] { overlay.Id });
                overlay.Info = view.Provider.AddReferences(new string[] { overlay.Id })[0];
            }
        }

        public void SaveToXml(XmlTextWriter xmlOut)
        {
            // The element names here must match those read in LoadFromXml.
            xmlOut.WriteStartElement("CamControl");
            XmlHelper.AddElement(xmlOut, "ChannelId", camId);
            XmlHelper.AddElement(xmlOut, "KeyFramesOnly", KeyFramesOnly);
            if (overlay != null)
            {
                xmlOut.WriteStartElement("Overlay");
                XmlHelper.AddElement(xmlOut, "ChannelId", overlay.Id);
                // The position is saved as fractions of the display, so a layout restores
                // correctly on a tile of another size.
                XmlHelper.AddElement(xmlOut, "X", (double)overlay.Position.X);
                XmlHelper.AddElement(xmlOut, "Y", (double)overlay.Position.Y);
                XmlHelper.AddElement(xmlOut, "Font", overlay.Label.Font);
                XmlHelper.AddElement(xmlOut, "Fore", overlay.Label.ForeColor);
                XmlHelper.AddElement(xmlOut, "Back", overlay.Label.BackColor);
                XmlHelper.AddElement(xmlOut, "AlignX", (int)overlay.AlignX);
                XmlHelper.AddElement(xmlOut, "AlignY", (int)overlay.AlignY);
                xmlOut.WriteEndElement();
            }
            xmlOut.WriteEndElement();
        }

        public static CamControl LoadFromXml(XmlNode xmlIn, CamView view)
        {
            CamControl cc = new CamControl(view);
            string id = XmlHelper.LoadElementString(xmlIn, "ChannelId", "");
            // With an empty id, SetCamInfo is not called, so the tile stays Busy until an
            // UpdateState call turns it into Error.
            if (id.Length > 0)
                cc.SetCamInfo(view.Provider.AddReferences(new string[] { id })[0], id);
            cc.KeyFramesOnly = XmlHelper.LoadElementBool(xmlIn, "KeyFramesOnly", false);
            XmlNode xo = xmlIn["Overlay"];
            if (xo != null)
            {
                string oid = XmlHelper.LoadElementString(xo, "ChannelId", "");
                // SetOverlay creates the label and adds the reference. Its position is then
                // overwritten with the stored fractions.
                cc.SetOverlay(oid, Point.Empty);
                cc.overlay.Position = new PointF((float)XmlHelper.LoadElementDouble(xo, "X", 0), (float)XmlHelper.LoadElementDouble(xo, "Y", 0));
                // Passing the same id skips the reference swap in ApplyOverlay. A missing font or
                // colour falls back to the profile defaults just read, and a missing alignment
                // falls back to 0, which is StringAlignment.Near.
                cc.ApplyOverlay(oid, XmlHelper.LoadElementFont(xo, "Font", cc.overlay.Label.Font),
                    XmlHelper.LoadElementColor(xo, "Fore", cc.overlay.Label.ForeColor),
                    XmlHelper.LoadElementColor(xo, "Back", cc.overlay.Label.BackColor),
                    (StringAlignment)XmlHelper.LoadElementInt(xo, "AlignX", 0), (StringAlignment)XmlHelper.LoadElementInt(xo, "AlignY", 0));
            }
            return cc;
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Releases the camera and overlay references this tile added, before the font is
                // disposed.
                if (camId.Length > 0)
                    view.Provider.RemoveReferences(new string[] { camId });
                RemoveOverlay();
                infoFont.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
