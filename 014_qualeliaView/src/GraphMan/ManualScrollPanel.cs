/*
 * Hosts a GraphManager child and scrolls it along one axis with its own scroll bars, moving the
 * child to negative offsets instead of using built-in autoscrolling. DoLayout asks the manager how
 * large it needs to be for the visible area. If the manager's layout is horizontal and the content
 * is too tall, only a vertical bar is shown; otherwise, if the content is too wide, only a
 * horizontal bar is shown. User scrolling, layout clamping and ScrollIntoView all pass through
 * HandleScroll, which moves the manager and calls its OnScroll. Resize and parent-change handling
 * starts only after SubscribeEvents is called, and both handlers call manager.DoLayout rather than
 * the panel's own DoLayout.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using qualelia.Client.View;

namespace qualelia.View.GraphMan {
	internal class ManualScrollPanel : Control, IPrintable {
		private GraphManager manager;		
		private HScrollBar hScroll;
		private VScrollBar vScroll;
		
		// Construct the control
		public ManualScrollPanel(GraphManager manager) {
			hScroll = new HScrollBar();
			hScroll.Visible = false;
			hScroll.SmallChange = 1;
			hScroll.LargeChange = 20;
			hScroll.Scroll += new ScrollEventHandler(HandleScroll);

			vScroll = new VScrollBar();
			vScroll.Visible = false;
			vScroll.SmallChange = 1;
			vScroll.LargeChange = 20;
			vScroll.Scroll += new ScrollEventHandler(HandleScroll);

			// The size and child control will be set by ManualScrollPanel_Resize
			Location = new Point(0, 0);
			Size = new Size(640, 300);

			AllowDrop = true;

			this.manager = manager;
			manager.Location = new Point(0, 0);
			manager.Size = Size;

			Controls.AddRange(new Control[] {hScroll, vScroll, manager});

			SetStyle(ControlStyles.Selectable, true);
		}

		private void ManualScrollPanel_Resize(object sender, EventArgs e) {
			if (manager != null) {
				manager.DoLayout();
			}
		}

		public void SubscribeEvents() {
			ParentChanged += new EventHandler(ManualScrollPanel_ParentChanged);
			Resize += new EventHandler(ManualScrollPanel_Resize);
		}



		
		
		private void ManualScrollPanel_ParentChanged(object sender, EventArgs e) {
			// The handler detaches itself, so only the first parent change triggers a layout.
			ParentChanged -= new EventHandler(ManualScrollPanel_ParentChanged);
			if (manager != null) {
				manager.DoLayout();
			}			
		}


		// This redoes the whole layout of the control and its subcontrols
		public void DoLayout() {
			Size innerSize = Size;
		
			// Don't do anything if the size is not correct
			if (innerSize.Width <= 0 || innerSize.Height <= 0) {
				return;
			}

			// The manager reports the size its content needs when given the current visible size.
			Size outerSize = manager.GetRequiredSize(innerSize);

			// Do the layout
			if (manager.IsLayoutHorizontal) {
				hScroll.Visible = false;
				manager.Left = 0;				
				if (innerSize.Height < outerSize.Height) {
					// The width is reduced by the bar's width so the vertical bar does not cover
					// the content.
					manager.Width = innerSize.Width - vScroll.Width;
					manager.Height = outerSize.Height;
					vScroll.Height = innerSize.Height;
					vScroll.Left = innerSize.Width - vScroll.Width;
					// With LargeChange equal to the viewport height and Maximum equal to the
					// content height, the highest reachable value is Maximum - LargeChange + 1;
					// for example, content 500 and viewport 300 gives 201.
					vScroll.LargeChange = innerSize.Height;
					vScroll.Maximum = outerSize.Height;
					// The current value is clamped to that highest reachable value and the manager
					// is repositioned, so a taller viewport does not leave content scrolled past
					// its end.
					HandleScroll(this, new ScrollEventArgs(ScrollEventType.ThumbPosition, Math.Min(vScroll.Value, vScroll.Maximum - vScroll.LargeChange + 1), ScrollOrientation.VerticalScroll));
					vScroll.Visible = true;
				} else {
					manager.Width = innerSize.Width;
					manager.Height = innerSize.Height;
					vScroll.Visible = false;
					// Resetting Top removes any offset left over from earlier scrolling.
					manager.Top = 0;
				}
			} else {
				vScroll.Visible = false;
				manager.Top = 0;				
				if (innerSize.Width < outerSize.Width) {
					manager.Width = outerSize.Width;
					manager.Height = innerSize.Height - hScroll.Height;
					hScroll.Width = innerSize.Width;
					hScroll.Top = innerSize.Height - hScroll.Height;
					hScroll.LargeChange = innerSize.Width;
					hScroll.Maximum = outerSize.Width;
					HandleScroll(this, new ScrollEventArgs(ScrollEventType.ThumbPosition, Math.Min(hScroll.Value, hScroll.Maximum - hScroll.LargeChange + 1), ScrollOrientation.HorizontalScroll));
					hScroll.Visible = true;
				} else {
					manager.Width = innerSize.Width;
					manager.Height = innerSize.Height;
					hScroll.Visible = false;
					manager.Left = 0;
				}
			}
		}



		// Handle the new scroll position
		private void HandleScroll(object sender, ScrollEventArgs e) {
			if (e.ScrollOrientation == ScrollOrientation.HorizontalScroll) {
				// The offset is negative: a value of 40 places the manager at -40, so its pixel 40
				// sits at the panel's edge.
				manager.Left = -e.NewValue;
			} else {
				manager.Top = -e.NewValue;
			}
			manager.OnScroll();
		}
		
		// Scrolls the control into view. This works for sub-sub-controls
		public void ScrollIntoView(Control control) {
			Rectangle screenRect;
			Rectangle innerRect;
			
			screenRect = control.RectangleToScreen(control.ClientRectangle);			
			innerRect = RectangleToClient(screenRect);
			// A 5-pixel margin keeps the target from touching the panel's edge.
			innerRect.Inflate(5, 5);

			int newVal;
			// DoLayout shows at most one bar, so only that axis is adjusted.
			if (hScroll.Visible) {
				newVal = hScroll.Value;
				if (innerRect.Left < 0) {
					// A negative overshoot moves the value back by that much; for example, Left
					// -30 at value 100 gives 70, clamped to the range 0 to Maximum.
					newVal = Math.Max(0, Math.Min(hScroll.Maximum, hScroll.Value + innerRect.Left));
				} else if (innerRect.Right >= ClientSize.Width) {
					// A right-side overshoot is added to the value, with the same clamping.
					newVal = Math.Max(0, Math.Min(hScroll.Maximum, hScroll.Value + innerRect.Right - ClientSize.Width));
				}
				
				if (newVal != hScroll.Value) {
					hScroll.Value = newVal;
					HandleScroll(hScroll, new ScrollEventArgs(ScrollEventType.ThumbPosition, hScroll.Value, ScrollOrientation.HorizontalScroll));
				}
			} else if (vScroll.Visible) {
				newVal = vScroll.Value;
				if (innerRect.Top < 0) {
					newVal = Math.Max(0, Math.Min(vScroll.Maximum, vScroll.Value + innerRect.Top));
				} else if (innerRect.Bottom >= ClientSize.Height) {
					newVal = Math.Max(0, Math.Min(vScroll.Maximum, vScroll.Value + innerRect.Bottom - ClientSize.Height));
				}
				
				if (newVal != vScroll.Value) {
					vScroll.Value = newVal;
					HandleScroll(vScroll, new ScrollEventArgs(ScrollEventType.ThumbPosition, vScroll.Value, ScrollOrientation.VerticalScroll));
				}
			}
		}



		#region IPrintable Members
		/// <summary>
		/// The size reported for printing is the visible client area, not the full content size.
		/// </summary>
		public Size PixelSize {
			get {
				return ClientSize;
			}
		}

		public void Print(Graphics printGfx, Rectangle printRect) {
			manager.Print(printGfx, printRect);
		}

		#endregion
	}
}
