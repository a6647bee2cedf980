/*
 * Combines a DateTimePicker, a go button and a drop-down button into one control; TimePickerStrip
 * wraps it so it can sit on a ToolStrip. The drop-down shows a TimeLine inside a
 * ToolStripDropDown. Opening it moves the timeline marker to the picker's time, and moving the
 * marker writes the time back to the picker, clamped to the picker's range, before raising
 * ValueUpdated. ValueUpdated carries no time, so handlers read Value. The owner supplies the
 * timeline's lines and times through UpdateTimeline and SetTimeData.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace qualelia.View.velveNor
{
    /// <summary>
    /// Date/time picker of the toolbar with a drop-down timeline of the recorded segments. Enter in
    /// the picker, the arrow button or a click on the timeline reports the time (ValueUpdated).
    /// </summary>
    [ToolboxItem(false)]
    internal class TimePicker : Control
    {
        private DateTimePicker picker;
        private Button btnGo, btnDrop;
        private TimeLine timeLine;
        private ToolStripDropDown dropDown;
        /// <summary>
        /// Lets the owner turn off the drop-down alone; the drop button is enabled only when both
        /// this flag and Enabled are true.
        /// </summary>
        private bool dropDownEnabled = true;

        public event EventHandler ValueUpdated;
        public event EventHandler TimelineShown;
        public event EventHandler TimelineHidden;

        public TimePicker()
        {
            picker = new DateTimePicker();
            picker.Format = DateTimePickerFormat.Custom;
            picker.CustomFormat = "dd/MM/yyyy HH:mm:ss";
            picker.ShowUpDown = true;
            picker.Bounds = new Rectangle(0, 0, 160, 20);
            // Only Enter reports the time; stepping the fields changes Value without raising
            // ValueUpdated.
            picker.KeyDown += delegate(object s, KeyEventArgs e) { if (e.KeyCode == Keys.Enter) OnValueUpdated(); };

            btnGo = new Button();
            btnGo.Text = ">";
            btnGo.Bounds = new Rectangle(161, 0, 20, 20);
            btnGo.Click += delegate { OnValueUpdated(); };

            btnDrop = new Button();
            btnDrop.Text = "v";
            btnDrop.Bounds = new Rectangle(182, 0, 20, 20);
            btnDrop.Click += new EventHandler(btnDrop_Click);

            timeLine = new TimeLine();
            timeLine.MarkerChanged += delegate
            {
                // Setting picker.Value does not raise ValueUpdated; the explicit call after it
                // does.
                picker.Value = ClampToPicker(timeLine.MarkerTime);
                OnValueUpdated();
            };
            ToolStripControlHost host = new ToolStripControlHost(timeLine);
            // With AutoSize off, UpdateTimeline can set the host's size directly.
            host.AutoSize = false;
            host.Margin = Padding.Empty;
            host.Padding = Padding.Empty;
            dropDown = new ToolStripDropDown();
            dropDown.Padding = Padding.Empty;
            dropDown.Items.Add(host);
            dropDown.Opened += delegate { if (TimelineShown != null) TimelineShown(this, EventArgs.Empty); };
            dropDown.Closed += delegate { if (TimelineHidden != null) TimelineHidden(this, EventArgs.Empty); };

            Controls.Add(picker);
            Controls.Add(btnGo);
            Controls.Add(btnDrop);
            Size = new Size(203, 20);
        }

        /// <summary>
        /// Clamping matters because DateTimePicker.Value throws for dates outside MinDate..MaxDate.
        /// </summary>
        private DateTime ClampToPicker(DateTime dt)
        {
            if (dt < picker.MinDate) return picker.MinDate;
            if (dt > picker.MaxDate) return picker.MaxDate;
            return dt;
        }

        private void OnValueUpdated()
        {
            if (ValueUpdated != null)
                ValueUpdated(this, EventArgs.Empty);
        }

        private void btnDrop_Click(object sender, EventArgs e)
        {
            // The drop button toggles, so a second click closes the open timeline.
            if (dropDown.Visible)
                dropDown.Close();
            else
            {
                timeLine.MarkerTime = picker.Value;
                // Opens just below the control, aligned with its left edge.
                dropDown.Show(this, new Point(0, Height));
            }
        }

        public TimeLine TimeLine
        {
            get { return timeLine; }
        }

        public DateTime Value
        {
            get { return picker.Value; }
            set { picker.Value = ClampToPicker(value); }
        }

        /// <summary>
        /// Hides Control.Enabled and switches only the child controls; an open drop-down is closed
        /// when its button becomes disabled, so the timeline doesn't stay up.
        /// </summary>
        public new bool Enabled
        {
            get { return picker.Enabled; }
            set
            {
                picker.Enabled = btnGo.Enabled = value;
                btnDrop.Enabled = value && dropDownEnabled;
                if (!btnDrop.Enabled && dropDown.Visible)
                    dropDown.Close();
            }
        }

        public bool DropDownEnabled
        {
            get { return dropDownEnabled; }
            set
            {
                dropDownEnabled = value;
                // Re-applies the current enabled state so the drop button and any open drop-down
                // follow the new flag at once.
                Enabled = picker.Enabled;
            }
        }

        /// <summary>Gives the drop-down timeline its lines; it is as wide as the view (screen rectangle).</summary>
        public void UpdateTimeline(LineData[] data, int[] order, Rectangle screenBounds)
        {
            ToolStripItem host = dropDown.Items[0];
            // At least 200 by 60: a 150-pixel-wide view still gets a 200-pixel timeline, and a
            // timeline taller than 60 keeps its own height.
            Size size = new Size(Math.Max(200, screenBounds.Width), Math.Max(60, timeLine.Height));
            // The host and timeline are resized only when the size actually changes.
            if (host.Size != size)
            {
                host.Size = size;
                timeLine.Size = size;
            }
            timeLine.SetData(data, order);
        }

        public void SetTimeData(DateTime[] times)
        {
            timeLine.SetTimeData(times);
        }

        protected override void Dispose(bool disposing)
        {
            // The drop-down is not among Controls, so it has to be disposed here explicitly.
            if (disposing)
                dropDown.Dispose();
            base.Dispose(disposing);
        }
    }

    [ToolboxItem(false)]
    internal class TimePickerStrip : ToolStripControlHost
    {
        private TimePicker picker;

        public TimePickerStrip()
            : base(new TimePicker())
        {
            // Keeps the typed picker so the Control property can return it without a cast.
            picker = (TimePicker)base.Control;
        }

        /// <summary>
        /// Hides ToolStripControlHost.Control with the typed TimePicker.
        /// </summary>
        public new TimePicker Control
        {
            get { return picker; }
        }
    }
}
