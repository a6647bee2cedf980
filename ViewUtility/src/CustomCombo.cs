/*
 * A combo-like control: an image area, a borderless edit box and a drop-down button. The derived
 * class supplies the control to drop down. A mouse press opens it in a borderless owned window
 * placed below the combo. While it is open, an application-wide message filter watches mouse
 * presses, so a click elsewhere closes it. Deactivating the window closes it too. ValueChanged is
 * raised only when a derived class calls OnValueChanged; setting Value does not raise it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace qualelia.View.Utility
{
    /// <summary>
    /// A combo-like control: an image, an edit box and a drop-down button. What drops down is
    /// decided by the derived class (<see cref="GetDropDownControl"/>).
    /// </summary>
    public class CustomCombo : Control, IMessageFilter
    {
        public class EventArgsValueChanged : EventArgs
        {
            private readonly string oldValue;
            private readonly string newValue;

            public EventArgsValueChanged(string oldValue, string newValue)
            {
                this.oldValue = oldValue;
                this.newValue = newValue;
            }

            public string OldValue { get { return oldValue; } }
            public string NewValue { get { return newValue; } }
        }

        public delegate void ValueChangedHandler(object sender, EventArgsValueChanged e);

        public event ValueChangedHandler ValueChanged;

        protected TextBox m_editbox;
        protected Image displayImage;
        private Form dropDown;
        private const int ButtonWidth = 16;
        private const int ImageWidth = 18;

        public CustomCombo()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            m_editbox = new TextBox();
            m_editbox.BorderStyle = BorderStyle.None;
            Controls.Add(m_editbox);
            BackColor = SystemColors.Window;
            Size = new Size(150, 21);
        }

        public string Value
        {
            get { return m_editbox.Text; }
            set { m_editbox.Text = value; Invalidate(); }
        }

        public bool ReadOnly
        {
            get { return m_editbox.ReadOnly; }
            // A read-only TextBox would otherwise take the control colour, so the window colour is
            // set again to match the combo.
            set { m_editbox.ReadOnly = value; m_editbox.BackColor = SystemColors.Window; }
        }

        protected virtual void OnValueChanged(string oldValue, string newValue)
        {
            if (ValueChanged != null)
                ValueChanged(this, new EventArgsValueChanged(oldValue, newValue));
        }

        /// <summary>The control shown below the combo when the button is pressed.</summary>
        protected virtual Control GetDropDownControl()
        {
            return null;
        }

        protected void ShowDropDown()
        {
            Control c = GetDropDownControl();
            if (c == null)
                return;
            // The window is built once and reused; its size, at least 200x300, is fixed when it is
            // built.
            if (dropDown == null)
            {
                // a borderless owned window: Mono's ToolStripDropDown neither paints nor hands input to a hosted control
                dropDown = new Form();
                dropDown.FormBorderStyle = FormBorderStyle.None;
                dropDown.ShowInTaskbar = false;
                dropDown.StartPosition = FormStartPosition.Manual;
                dropDown.Size = new Size(Math.Max(Width, 200), 300);
                c.Dock = DockStyle.Fill;
                dropDown.Controls.Add(c);
                dropDown.Deactivate += delegate { CloseDropDown(); };
            }
            // Owner and position are set on each opening, since the combo may have moved or
            // changed form.
            dropDown.Owner = FindForm();
            dropDown.Location = PointToScreen(new Point(0, Height));
            dropDown.Show();
            // From here on, every mouse press in the application passes through PreFilterMessage
            // until CloseDropDown removes the filter.
            Application.AddMessageFilter(this);
        }

        protected void CloseDropDown()
        {
            Application.RemoveMessageFilter(this);
            if (dropDown != null)
                dropDown.Hide();
        }

        /// <summary>A click outside the drop-down closes it; one on the combo itself doesn't open it again.</summary>
        bool IMessageFilter.PreFilterMessage(ref Message m)
        {
            const int WM_NCLBUTTONDOWN = 0xA1, WM_LBUTTONDOWN = 0x201;
            Control target = Control.FromHandle(m.HWnd);
            // Messages other than left mouse presses, and presses inside the drop-down window,
            // pass on untouched.
            if ((m.Msg != WM_LBUTTONDOWN && m.Msg != WM_NCLBUTTONDOWN) || (target != null && target.TopLevelControl == dropDown))
                return false;
            CloseDropDown();
            // Any other press closes the drop-down; a press on the combo itself is swallowed, so
            // OnMouseDown does not open it again at once.
            return target == this;
        }

        private Rectangle ButtonRectangle
        {
            // A 16-pixel strip at the right, inset by one pixel for the border; at 150x21 it is x
            // 133, y 1, 16x19.
            get { return new Rectangle(ClientSize.Width - ButtonWidth - 1, 1, ButtonWidth, ClientSize.Height - 2); }
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            int h = m_editbox.PreferredHeight;
            // The edit box lies between the 18-pixel image area and the button and is centred
            // vertically; at 150x21 it is 112 pixels wide starting at x 20.
            m_editbox.Bounds = new Rectangle(ImageWidth + 2, Math.Max(1, (ClientSize.Height - h) / 2),
                Math.Max(0, ClientSize.Width - ImageWidth - ButtonWidth - 4), h);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle rc = ClientRectangle;
            // DrawRectangle covers width+1 by height+1 pixels, so the border is shrunk to stay
            // inside the client area.
            rc.Width--; rc.Height--;
            e.Graphics.DrawRectangle(SystemPens.ControlDark, rc);
            if (displayImage != null)
            {
                // At most 16 pixels, with 2 pixels to spare above and below: at height 21 the
                // image is 16x16 at y 2.
                int size = Math.Min(16, ClientSize.Height - 4);
                e.Graphics.DrawImage(displayImage, new Rectangle(2, (ClientSize.Height - size) / 2, size, size));
            }
            Rectangle btn = ButtonRectangle;
            ControlPaint.DrawComboButton(e.Graphics, btn, Enabled ? ButtonState.Normal : ButtonState.Inactive);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Left && Enabled)
                ShowDropDown();
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            Invalidate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && dropDown != null)
            {
                Application.RemoveMessageFilter(this);
                // Clearing first keeps the hosted control, which the derived class owns, from
                // being disposed with the window.
                dropDown.Controls.Clear();
                dropDown.Dispose();
                dropDown = null;
            }
            base.Dispose(disposing);
        }
    }
}
