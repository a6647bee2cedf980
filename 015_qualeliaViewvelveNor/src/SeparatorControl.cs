/*
 * AASeparator stores where a divider sits inside a group, as a fraction of the group's width or
 * height plus its current pixel bounds. SeparatorControl is an overlay that PopUp places over one
 * separator of a group. A mouse press computes drag limits from the group edges and neighbouring
 * separators. Moves are clamped to those limits. Mouse up converts the final position back into
 * the separator's fraction and asks the group to lay out again. Escape or leaving the control
 * hides it, and Escape also leaves the separator unchanged.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace qualelia.View.velveNor
{
	//**************************************************************************
	internal class AASeparator
	{
		/// <summary>
		/// Fraction of the group's width (horizontal) or height (vertical), measured from its left
		/// or top edge, at which the separator starts; SeparatorControl writes it when a drag ends.
		/// </summary>
		public float Percentage;
		/// <summary>
		/// Pixel rectangle of the separator; PopUp copies it to the overlay's bounds.
		/// </summary>
		public Rectangle Bounds;

		//----------------------------------------------------------------------
		public AASeparator()
			: this(0.5f)
		{
		}

		//----------------------------------------------------------------------
		public AASeparator(float percentage)
			: base()
		{
			this.Percentage = percentage;
			this.Bounds = new Rectangle();
		}
	}

	//**************************************************************************
	internal class SeparatorControl : Control
	{
		/// <summary>
		/// Minimum pixel gap kept between a dragged separator and the group edge or neighbouring
		/// separators.
		/// </summary>
		public const int SPACE = 15;

		/// <summary>
		/// Recreated whenever ForeColor changes so painting uses the current colour; disposed with
		/// the control.
		/// </summary>
		private Brush borderBrush;

		private AAGroup group;
		private AASeparator sep;

		private bool moving;
		/// <summary>
		/// Drag limits on the control's left (or top) position, set in OnMouseDown in the same
		/// coordinates as Location and group.Bounds.
		/// </summary>
		private int min, max;
		/// <summary>
		/// Press point in client coordinates; OnMouseMove subtracts it so the spot that was grabbed
		/// stays under the cursor.
		/// </summary>
		private Point mouseDown;
		//--------------------------------------------------------------------------
		public SeparatorControl()
		{
			this.borderBrush = new SolidBrush(this.ForeColor);
		}

		//--------------------------------------------------------------------------
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			this.borderBrush.Dispose();
		}

		//--------------------------------------------------------------------------
		public override Color ForeColor
		{
			get { return base.ForeColor; }
			set
			{
				base.ForeColor = value;
				this.borderBrush.Dispose();
				this.borderBrush = new SolidBrush(value);
				this.Invalidate();
			}
		}

		//--------------------------------------------------------------------------
		public void PopUp(AASeparator sep, AAGroup group)
		{
			this.sep = sep;
			this.group = group;
			this.Bounds = sep.Bounds;
			this.Visible = true;
		}

		//--------------------------------------------------------------------------
		protected override void OnMouseEnter(EventArgs e)
		{
			// The resize cursor matches the drag axis: left-right for horizontal groups and
			// up-down for vertical ones.
			this.Cursor = (group.Alignment == Align.Horizontal) ?
				Cursors.SizeWE : Cursors.SizeNS;
		}

		//--------------------------------------------------------------------------
		protected override void OnMouseLeave(EventArgs e)
		{
			this.Cursor = Cursors.Arrow;
			this.Visible = false;
		}

		//--------------------------------------------------------------------------
		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (group != null && sep != null)
			{
				// A separator that is no longer in the group's list starts no drag.
				int thisIdx = group.Separators.IndexOf(sep);
				if (thisIdx == -1)
					return;
				if (!this.Focused)
					this.Focus();
				// Limits come from the group edges inset by SPACE, or from the neighbouring
				// separators' facing edges plus or minus SPACE. For example, a single separator in
				// a horizontal group spanning 0 to 300 gets min 15 and max 285.
				if (group.Separators.Count == 1)
				{
					if (group.Alignment == Align.Horizontal)
					{
						min = group.Bounds.Left + SPACE;
						max = group.Bounds.Right - SPACE;
					}
					else
					{
						min = group.Bounds.Top + SPACE;
						max = group.Bounds.Bottom - SPACE;
					}
				}
				else if (thisIdx == 0)
				{
					if (group.Alignment == Align.Horizontal)
					{
						min = group.Bounds.Left + SPACE;
						max = group.Separators[thisIdx + 1].Bounds.Left - SPACE;
					}
					else
					{
						min = group.Bounds.Top + SPACE;
						max = group.Separators[thisIdx + 1].Bounds.Top - SPACE;
					}
				}
				else if (thisIdx == group.Separators.Count - 1)
				{
					if (group.Alignment == Align.Horizontal)
					{
						min = group.Separators[thisIdx - 1].Bounds.Right + SPACE;
						max = group.Bounds.Right - SPACE;
					}
					else
					{
						min = group.Separators[thisIdx - 1].Bounds.Bottom + SPACE;
						max = group.Bounds.Bottom - SPACE;
					}
				}
				else
				{
					if (group.Alignment == Align.Horizontal)
					{
						min = group.Separators[thisIdx - 1].Bounds.Right + SPACE;
						max = group.Separators[thisIdx + 1].Bounds.Left - SPACE;
					}
					else
					{
						min = group.Separators[thisIdx - 1].Bounds.Bottom + SPACE;
						max = group.Separators[thisIdx + 1].Bounds.Top - SPACE;
					}
				}
				// A drag starts only if there is room between the limits; otherwise the press is
				// ignored.
				if (min < max)
				{
					this.mouseDown = e.Location;
					this.moving = true;
					this.Invalidate();
				}
			}
		}

		//--------------------------------------------------------------------------
		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (moving)
			{
				if (group.Alignment == Align.Horizontal)
				{
					// New left is the current X plus the mouse movement since the press. It is
					// clamped so the whole control stays in [min, max]: with min 15, max 285 and
					// width 4, left lies between 15 and 281.
					int left = Location.X + e.X - mouseDown.X;
					if (left < min)
						left = min;
					else if (left + Width > max)
						left = max - Width;
					Location = new Point(left, Location.Y);
				}
				else
				{
					int top = Location.Y + e.Y - mouseDown.Y;
					if (top < min)
						top = min;
					else if (top + Height > max)
						top = max - Height;
					
					Location = new Point(Location.X, top);
				}
			}
		}

		//--------------------------------------------------------------------------
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			// Escape cancels the drag by hiding the control without touching Percentage or the
			// layout.
			if (moving && e.KeyData == Keys.Escape)
			{
				this.Cursor = Cursors.Arrow;
				this.Visible = false;
				this.moving = false;
			}
		}

		//--------------------------------------------------------------------------
		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (moving)
			{
				// The fraction is taken from the overlay's left or top edge; X 150 in a group at X
				// 0 with width 300 gives 0.5.
				if (group.Alignment == Align.Horizontal)
					sep.Percentage = (float)(Bounds.X - group.Bounds.X) / group.Bounds.Width;
				else
					sep.Percentage = (float)(Bounds.Y - group.Bounds.Y) / group.Bounds.Height;
				// The group lays out again from the updated percentages.
				group.DoLayout();
				Visible = false;
				moving = false;
			}
		}

		//--------------------------------------------------------------------------
		protected override void OnPaint(PaintEventArgs e)
		{
			// A bar is drawn only while dragging, inset 2 pixels across its thickness.
			if (moving)
			{
				if (group.Alignment == Align.Horizontal)
					e.Graphics.FillRectangle(borderBrush, new Rectangle(0, 2, Width, Height - 4));
				else
					e.Graphics.FillRectangle(borderBrush, new Rectangle(2, 0, Width - 4, Height));
			}
		}
	}
}
