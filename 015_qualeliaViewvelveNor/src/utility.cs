/*
 * Embeds a live-or-replay camera display in a small letterboxed control and uses two of them in a
 * dialog where the user picks the start and stop of a video export. The dialog keeps local bounds
 * of the recorded range (min and max, in FILETIME ticks). A one-second timer moves those bounds
 * forward and re-reads them from the display every sixth tick. Each picker change is clamped to
 * those bounds and kept one second apart. When an up/down step wraps a field, the change is
 * carried into the next larger unit. The accepted value is then sent to that picker's display as a
 * goto time code.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;

using qualelia.View.velveNor.Properties;

namespace qualelia.View.velveNor
{
    /// <summary>
    /// Small copy of the picture control showing the images in a stream
    /// </summary>
    [ToolboxItem(false)]
    class MiniCamControl : Control
    {
        /// <summary>
        /// Stays null when the embedded control could not be created; ExportForm checks the Display
        /// property for null to decide whether the pickers can be used.
        /// </summary>
        AxZenriTec.AxCC21TrackerDisplay display;

        /// <summary>
        /// Creates a new instance of the MiniCamControl class
        /// </summary>
        /// <param name="host">Specification of the host system: hostname or IP-address with port number</param>
        /// <param name="camName">Camera name as it is known on the host system</param>
        public MiniCamControl(string host, string camName)
        {
            // Black shows as the letterbox bars around the display, which OnResize centres inside
            // this control.
            BackColor = Color.Black;

            // Creating or configuring the embedded control can throw, for instance when its
            // component is unavailable; the catch then discards it.
            try
            {
                display = new AxZenriTec.AxCC21TrackerDisplay(); //create new display control
                display.BeginInit(); //initialize control with default parameters
                Controls.Add(display); //display embedded into the control
                display.EndInit();
                //Configure the control - video image only, no overlaid annotations, initialize to live position
                display.ReversePlay = true;
                // Together with ReversePlay, this sets up replay so that seeking to a time code
                // shows a still frame there.
                display.KeyFrameOnly = true;
                display.ShowOverlay(false, false);
                display.Annotations = ZenriTec.ANNOTATIONTYPE.ANNOTATION_ALL;
                // The host string and the camera name both come straight from the ExportForm
                // constructor.
                display.ControlAddress = host;
                display.SourceName = camName;
            }
            catch (Exception)
            {
                //find oleSite field
                System.Reflection.FieldInfo fi = typeof(AxHost).GetField("oleSite", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                //retrieve value
                object olesite = fi.GetValue(display);
                //Workaround
                GC.SuppressFinalize(olesite);
                // After the private site object of the failed wrapper has been kept from
                // finalization, the wrapper is detached and disposed, and the null field marks the
                // camera as unusable.
                Controls.Remove(display); //display embedded into the control
                display.Dispose();
                display = null;
            }
        }

        /// <summary>
        /// Reference to the inner AxCC21TrackerDisplay control
        /// </summary>
        public AxZenriTec.AxCC21TrackerDisplay Display
        {
            get
            {
                // May return null, so callers must check it before use.
                return display;
            }
        }

        /// <summary>
        /// Fits the display inside this control while keeping the image aspect ratio, and centres
        /// it along the leftover axis.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            if (display != null)
            {
                double ratio;

                // The smaller of the two scale factors decides which side fills the control.
                double ratioW = Width / (double)display.ImageWidth;
                double ratioH = Height / (double)display.ImageHeight;

                // Example: a 400x400 control and a 640x480 image give ratioW 0.625 and ratioH
                // 0.833, so the width fills. ratio is 0.75, the size is 400x300 and the top offset
                // is (400-300)/2 = 50.
                if (ratioW <= ratioH) //width will be minimum
                {
                    ratio = display.ImageHeight / (double)display.ImageWidth;
                    display.Size = new Size(Width, (int)(Width * ratio));
                    display.Location = new Point(0, (Height-display.Height)/2);
                }
                else //height will be minimum, switch height and width in ratio calc
                {
                    ratio = display.ImageWidth / (double)display.ImageHeight;
                    display.Size = new Size((int)(Height * ratio), Height);
                    display.Location = new Point((Width - display.Width) / 2, 0);
                }
            }
        }
    }

    /// <summary>
    /// Form used for movie export configuration
    /// </summary>
    [ToolboxItem(false)]
    class ExportForm : Form
    {
        Button btnOk;
        GroupBox gbStart, gbStop;
        MiniCamControl startCam, stopCam;
        DateTimePicker startPicker, stopPicker;
        /// <summary>
        /// Bounds of the replayable range as FILETIME values. min is the earliest stored frame plus
        /// one minute, and max is the latest frame.
        /// </summary>
        long min, max;
        /// <summary>
        /// False once a network failure or a failed bound read is seen; while false, picker changes
        /// are not checked or sent to the displays.
        /// </summary>
        bool active;
        System.Windows.Forms.Timer advanceTimer;
        /// <summary>
        /// Counts the local one-second advances since the last re-read of the bounds.
        /// </summary>
        int advanceCounter;

        /// <summary>
        /// Set while this class itself assigns a picker value, so the nested ValueChanged event
        /// only pushes the value to the display and records it as previous.
        /// </summary>
        bool internalValueChanged;
        /// <summary>
        /// Set by PickerKeyDown and cleared by the next PickerValueChanged, which uses them to
        /// learn what caused the change.
        /// </summary>
        bool keyUp, keyDown, keyNr;
        /// <summary>
        /// Direction of the last arrow key or spin click, used to tell a wrapped field from a real
        /// change.
        /// </summary>
        bool increasing;
        bool skipRippleCheck;
        /// <summary>
        /// Last accepted value of each picker; CheckRippleThrough compares against these to detect
        /// a wrapped field.
        /// </summary>
        DateTime prevStartTime, prevStopTime;

        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr hIcon);

        public ExportForm(string host, string camName)
        {
            Text = Resources.VideoExport;
            // GetHicon creates an unmanaged icon handle; the form keeps a managed clone, so the
            // handle can be destroyed and the bitmap disposed right after.
            Bitmap bmp = new Bitmap(Resources.save_small);
            IntPtr hIcon = bmp.GetHicon();
            using (Icon tmpIcon = Icon.FromHandle(hIcon))
                Icon = (Icon)tmpIcon.Clone();
            if (Environment.OSVersion.Platform == PlatformID.Win32NT) // Mono has no user32 DestroyIcon
                DestroyIcon(hIcon);
            bmp.Dispose();

            MaximizeBox = false;
            MinimizeBox = false;

            gbStart = new GroupBox();
            gbStart.Location = new Point(4, 4);
            gbStart.Text = Resources.Start;
            Controls.Add(gbStart);

            gbStop = new GroupBox();
            gbStop.Text = Resources.Stop;
            Controls.Add(gbStop);

            startPicker = new DateTimePicker();
            startPicker.Width = 130;
            startPicker.ShowUpDown = true;
            startPicker.Location = new Point(15, 15);
            startPicker.CustomFormat = "dd/MM/yyyy HH:mm:ss";
            startPicker.Format = DateTimePickerFormat.Custom;
            startPicker.KeyDown += new KeyEventHandler(PickerKeyDown);
            gbStart.Controls.Add(startPicker);

            stopPicker = new DateTimePicker();
            stopPicker.Width = 130;
            stopPicker.ShowUpDown = true;
            stopPicker.Location = new Point(15, 15);
            stopPicker.CustomFormat = "dd/MM/yyyy HH:mm:ss";
            stopPicker.Format = DateTimePickerFormat.Custom;
            stopPicker.KeyDown += new KeyEventHandler(PickerKeyDown);
            gbStop.Controls.Add(stopPicker);
           

            btnOk = new Button();
            // The default client size is used here; the bottom-right anchor keeps the button in
            // the corner when OnResize grows the form.
            btnOk.Location = new Point(ClientSize.Width - btnOk.Width - 12, ClientSize.Height - btnOk.Height - 6);
            btnOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnOk.Text = Resources.Ok;
            btnOk.DialogResult = DialogResult.OK;
            Controls.Add(btnOk);

            Button btnCancel = new Button();
            btnCancel.Location = new Point(btnOk.Left - btnCancel.Width - 6, btnOk.Location.Y);
            btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnCancel.Text = Resources.Cancel;
            btnCancel.DialogResult = DialogResult.Cancel;
            Controls.Add(btnCancel);

            startCam = new MiniCamControl(host, camName);
            startCam.Location = new Point(15, startPicker.Bottom + 8);
            gbStart.Controls.Add(startCam);

            stopCam = new MiniCamControl(host, camName);
            stopCam.Location = new Point(15, stopPicker.Bottom + 8);
            gbStop.Controls.Add(stopCam);

            advanceTimer = new System.Windows.Forms.Timer();
            advanceTimer.Interval = 1000;
            advanceTimer.Tick += new EventHandler(AdvanceTimerTick);

            // A null Display means the embedded control failed in MiniCamControl, so the whole
            // dialog is left unusable.
            if(startCam.Display == null || stopCam.Display == null) //camera's not ok, disable pickers
            {
                startPicker.Enabled = false;
                stopPicker.Enabled = false;
                btnOk.Enabled = false;
            }
            else
            {
                // Both displays must report a working network; a later failure event also clears
                // this flag.
                active = !startCam.Display.NetworkFailure && !stopCam.Display.NetworkFailure;
                startCam.Display.NetworkStatusChange += new AxZenriTec._IC21TrackerDisplayEvents_NetworkStatusChangeEventHandler(NetworkStatusChange);
                stopCam.Display.NetworkStatusChange += new AxZenriTec._IC21TrackerDisplayEvents_NetworkStatusChangeEventHandler(NetworkStatusChange);

                if (active)
                    active = UpdateMinMax();

                if (active)
                {
                    //init start picker
                    startCam.Display.ReplaySpeed = 0; //needed for 5.2
                    // Starts the proposed range ten minutes before the latest recorded frame. The
                    // ValueChanged handlers are not attached yet, so these assignments do not run
                    // the checks.
                    startPicker.Value = DateTime.FromFileTime(max - TimeSpan.FromMinutes(10).Ticks);
                    startCam.Display.ReplaySpeed = 0; //dummyfire, needed for 5.2
                    // Seeks the start preview to the chosen instant, then switches it into replay
                    // at that point.
                    startCam.Display.GotoTimeCode = startPicker.Value.ToFileTime();
                    startCam.Display.Command = "REPLAY";

                    //init stop picker
                    stopCam.Display.ReplaySpeed = 0; //needed for 5.2
                    // The stop preview starts at the newest recorded frame, max.
                    stopPicker.Value = DateTime.FromFileTime(max);
                    stopCam.Display.ReplaySpeed = 0; //dummyfire, needed for 5.2
                    stopCam.Display.GotoTimeCode = stopPicker.Value.ToFileTime();
                    stopCam.Display.Command = "REPLAY";

                    //fill prevs for ripple control
                    prevStartTime = startPicker.Value;
                    prevStopTime = stopPicker.Value;
                }
                else
                {
                    startPicker.Enabled = false;
                    stopPicker.Enabled = false;
                    btnOk.Enabled = false;
                }

                // The timer runs even when the range is inactive; its tick handler does nothing
                // then.
                advanceTimer.Start();
            }

            // Attached only after the initial values are set, so the initial setup never triggers
            // clamping or ripple handling.
            startPicker.ValueChanged += new EventHandler(PickerValueChanged);
            stopPicker.ValueChanged += new EventHandler(PickerValueChanged);

            // Set only after every child control exists, because OnResize lays them out.
            MinimumSize = new Size(600, 400);
        }

        void NetworkStatusChange(object sender, AxZenriTec._IC21TrackerDisplayEvents_NetworkStatusChangeEvent e)
        {
            // Only failures are handled: a later recovery report does not re-enable the dialog.
            if (e.failure) //disable controls
            {
                active = false;
                startPicker.Enabled = false;
                stopPicker.Enabled = false;
                btnOk.Enabled = false;
            }
        }

        /// <summary>
        /// Reads the recorded range from the start display and returns whether it succeeded. When
        /// the form is already inactive it reads nothing and returns true.
        /// </summary>
        bool UpdateMinMax()
        {
            if (active)
            {
                try
                {
                    // The one-minute margin keeps the start away from the oldest frame in the
                    // recording.
                    min = startCam.Display.MinTimeCodeRing0 + TimeSpan.FromMinutes(1).Ticks;
                    max = startCam.Display.MaxTimeCodeRing0;
                }
                catch
                {
                    // On a failed read, both previews are sent back to live view and the caller
                    // gets false.
                    startCam.Display.Command = "LIVE";
                    stopCam.Display.Command = "LIVE";
                    return false;
                }
            }
            return true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && advanceTimer != null)
            {
                advanceTimer.Stop();
                advanceTimer.Dispose();
            }
            base.Dispose(disposing);
        }

        void AdvanceTimerTick(object sender, EventArgs e)
        {
            if (active)
            {
                // Ticks 1 to 5 each shift the bounds by one second locally; on tick 6 the counter
                // resets and the bounds are re-read from the display instead.
                if (advanceCounter > 4)
                {
                    advanceCounter = 0;
                    UpdateMinMax();
                    return;
                }

                advanceCounter++;

                // Both bounds slide forward with real time, so the oldest allowed start also moves
                // as the recording ages.
                max += TimeSpan.FromSeconds(1).Ticks;
                min += TimeSpan.FromSeconds(1).Ticks;
            }
        }

        /// <summary>
        /// Records the key only; the matching ValueChanged, which fires after the key is handled,
        /// reads and clears the flag.
        /// </summary>
        void PickerKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Up)
            {
                keyUp = true;
            }
            else if (e.KeyCode == Keys.Down)
            {
                keyDown = true;
            }
            else if (e.KeyCode >= Keys.D0 && e.KeyCode <= Keys.D9 || e.KeyCode >= Keys.NumPad0 && e.KeyCode <= Keys.NumPad9)
            {
                keyNr = true;
            }
        }

        /// <summary>
        /// Clamps both pickers into the valid window and returns false if anything had to change.
        /// Start is limited to [min, max-1s], stop to [min+1s, max], and start is forced at least
        /// one second before stop.
        /// </summary>
        bool CheckPickerValues()
        {
            bool result = true;
            // Each assignment below raises ValueChanged again; this flag makes that nested call
            // only update the display and the previous value.
            internalValueChanged = true;
            long sec = TimeSpan.FromSeconds(1).Ticks;

            if (startPicker.Value.ToFileTime() < min) //start before cam started
            {
                result = false;
                startPicker.Value = DateTime.FromFileTime(min);
            }
            else if (startPicker.Value.ToFileTime() > max - sec) //start in the future
            {
                result = false;
                startPicker.Value = DateTime.FromFileTime(max-sec);
            }

            if (stopPicker.Value.ToFileTime() < min + sec) //stop before start
            {
                result = false;
                stopPicker.Value = DateTime.FromFileTime(min + sec);
            }
            else if (stopPicker.Value.ToFileTime() > max) //stop in the future
            {
                result = false;
                stopPicker.Value = DateTime.FromFileTime(max);
            }

            // Example: with stop at 10:00:00 and start at 10:00:00, start becomes 09:59:59.
            if (startPicker.Value >= stopPicker.Value - TimeSpan.FromSeconds(1)) //reorder
            {
                result = false;
                startPicker.Value = stopPicker.Value - TimeSpan.FromSeconds(1);
            }

            if (!result)
            {
                // The value was just corrected, so the outer handler must not also treat it as a
                // wrapped field.
                skipRippleCheck = true;
            }

            internalValueChanged = false;
            return result;
        }

        /// <summary>
        /// Detects an up/down step that moved the value in the opposite direction, which the picker
        /// does when a field wraps. In that case it carries the step into the next larger unit and
        /// returns false.
        /// </summary>
        bool CheckRippleThrough(DateTimePicker picker)
        {
            bool result = true;
            internalValueChanged = true;

            DateTime prev = (picker == startPicker) ? prevStartTime : prevStopTime;

            // Example: pressing up on the seconds of 10:15:59 gives 10:15:00, which is below prev.
            // The span is 59 seconds, so one minute is added and the result is 10:16:00.
            if(increasing && picker.Value < prev) //correct ripple through
            {
                result = false;
                MakeRippleThrough(picker, picker.Value - prev, increasing);
            }
            else if(!increasing && picker.Value > prev)//correct ripple through
            {
                result = false;
                MakeRippleThrough(picker, picker.Value - prev, increasing);
            }

            internalValueChanged = false;
            return result;
        }

        /// <summary>
        /// Picks the unit to carry from the size of the wrap. A wrap under one minute was a seconds
        /// field, under an hour a minutes field, and so on. Month and year steps use the real
        /// length of the current month or year. Spans of 366 days or more change nothing.
        /// </summary>
        void MakeRippleThrough(DateTimePicker picker, TimeSpan span, bool increase)
        {
            if (span < TimeSpan.FromTicks(0))
                span = -span;

            if (span < TimeSpan.FromMinutes(1))
            {
                picker.Value += increase ? TimeSpan.FromMinutes(1) : -TimeSpan.FromMinutes(1);
            }
            else if (span < TimeSpan.FromHours(1))
            {
                picker.Value += increase ? TimeSpan.FromHours(1) : -TimeSpan.FromHours(1);
            }
            else if (span < TimeSpan.FromDays(1))
            {
                picker.Value += increase ? TimeSpan.FromDays(1) : -TimeSpan.FromDays(1);
            }
            else if (span < TimeSpan.FromDays(31))
            {
                // A wrapped day field spans up to a month, so the carry is the length of the
                // picker's current month, for example 29 days in a leap-year February.
                span = TimeSpan.FromDays(DateTime.DaysInMonth(picker.Value.Year, picker.Value.Month));
                picker.Value += increase ? span : -span;
            }
            else if (span < TimeSpan.FromDays(366))
            {
                span = TimeSpan.FromDays(DateTime.IsLeapYear(picker.Value.Year) ? 366 : 365);
                picker.Value += increase ? span : -span;
            }
        }

        private void PickerValueChanged(object sender, EventArgs e)
        {
            // Shared by both pickers; the sender tells which one changed.
            DateTimePicker picker = sender as DateTimePicker;

            // A value set by CheckPickerValues or MakeRippleThrough is already valid and only
            // needs to reach the display.
            if (internalValueChanged)
            {
                if (picker == startPicker)
                {
                    startCam.Display.GotoTimeCode = startPicker.Value.ToFileTime();
                    prevStartTime = startPicker.Value;
                }
                else
                {
                    stopCam.Display.GotoTimeCode = stopPicker.Value.ToFileTime();
                    prevStopTime = stopPicker.Value;
                }
                return;
            }

            //get updown direction
            if (keyUp)
            {
                keyUp = false;
                increasing = true;
                skipRippleCheck = false;
            }
            else if (keyDown)
            {
                keyDown = false;
                increasing = false;
                skipRippleCheck = false;
            }
            else if (keyNr) //number is typed
            {
                keyNr = false;
                // A typed digit sets a field directly, so a smaller value is intended and is not a
                // wrap.
                skipRippleCheck = true; //ripple check not needed
            }
            else
            {
                // Without a key flag the change came from the mouse. The spin area is taken as a
                // rectangle starting 110 pixels into the picker, in form client coordinates.
                Point mouse = PointToClient(System.Windows.Forms.Cursor.Position); //talking about mouse
                Point loc = (picker == startPicker) ? gbStart.Location : gbStop.Location;
                Rectangle rect = new Rectangle(loc.X + picker.Location.X + 110, loc.Y + picker.Location.Y, picker.Width, picker.Height);

                if (rect.Contains(mouse) && (System.Windows.Forms.Control.MouseButtons & MouseButtons.Left) != 0)
                {
                    skipRippleCheck = false;
                    // A click in the upper half of that rectangle counts as the up arrow.
                    increasing = (mouse.Y < rect.Y + picker.Height / 2);
                }
            }

            // A false result from CheckPickerValues means the value was corrected, and the nested
            // events have already updated the display.
            if (active && CheckPickerValues())
            {
                //check ripple on change by mouse or arrowkey
                if (skipRippleCheck || CheckRippleThrough(picker))
                {
                    if (picker == startPicker)
                    {
                        startCam.Display.GotoTimeCode = startPicker.Value.ToFileTime();
                        prevStartTime = startPicker.Value;
                    }
                    else
                    {
                        stopCam.Display.GotoTimeCode = stopPicker.Value.ToFileTime();
                        prevStopTime = stopPicker.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Splits the client area into two equal group boxes side by side. 36 pixels are left at
        /// the bottom for the buttons, and each preview fills its box below the picker with a
        /// 15-pixel margin on both sides.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            int middle = ClientSize.Width / 2;

            gbStart.Size = new Size(middle - 6, ClientSize.Height - 36);
            gbStop.Location = new Point(middle + 2, 4);
            gbStop.Size = new Size(middle - 6, ClientSize.Height - 36);
            startPicker.Location = new Point((gbStart.ClientSize.Width - startPicker.Width) / 2, 15);
            stopPicker.Location = new Point((gbStop.ClientSize.Width - stopPicker.Width) / 2, 15);
            startCam.Size = new Size(gbStart.Width - 30, gbStart.Height - startCam.Location.Y - 4);
            stopCam.Size = new Size(gbStop.Width - 30, gbStop.Height - stopCam.Location.Y - 4);

        }

        /// <summary>
        /// Local time, as shown in the picker. It is only bounded by the recorded range when the
        /// dialog was active.
        /// </summary>
        public DateTime StartTime
        {
            get 
            { 
                return startPicker.Value; 
            }
        }

        public DateTime StopTime
        {
            get 
            { 
                return stopPicker.Value; 
            }
        }
    }
}
