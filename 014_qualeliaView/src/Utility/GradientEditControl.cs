/*
 * Lets the user edit a color gradient as a row of pegs, each holding a position from 0 to 1 and a
 * color, drawn under a horizontal gradient bar. The pegs list is kept sorted by position through
 * Peg.CompareTo, and Blend turns it into a ColorBlend that OnPaint uses to fill the bar. Dragging
 * moves an interior peg, double-click recolors a peg or adds one, and Delete removes the selected
 * interior peg; these edits raise ValueChanged. The gradientRect set in OnSizeChanged drives
 * painting, hit testing and the mapping from pixel to position.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using qualelia.View.Utility;
using System.Collections.Generic;

namespace qualelia.View.Utility
{
	public class GradientEditControl : System.Windows.Forms.Control
	{
		/// <summary>
		/// Holds Peg objects sorted by Location; the constructor seeds end pegs at 0 and 1, which
		/// Delete and dragging never remove or move.
		/// </summary>
		private System.Collections.ArrayList pegs;
        private ColorDialog colorDlg;
		/// <summary>
		/// Drawn with a black triangle; it is the peg that dragging and Delete act on.
		/// </summary>
		private Peg selectedPeg;
		private Rectangle gradientRect;
		private bool bDragging;
		public GradientEditControl()
		{
			pegs = new System.Collections.ArrayList();
			pegs.Add(new Peg(0.0f, Color.White));
			pegs.Add(new Peg(1.0f, Color.White));
			selectedPeg = (Peg) pegs[0];
			colorDlg = new ColorDialog();
            colorDlg.AnyColor = true;
            colorDlg.FullOpen = true;

			// Double buffering with all painting in WM_PAINT avoids flicker, and ResizeRedraw
			// repaints the whole control when it is resized.
			SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
		}

		public System.Drawing.Drawing2D.ColorBlend Blend
		{
			get
			{
				// Positions come out in list order, so sorting keeps them ascending; for example,
				// pegs at 0 white, 0.5 red and 1 white give Positions {0, 0.5, 1}.
				ColorBlend blend = new ColorBlend(pegs.Count);
				for (int i=0; i<pegs.Count; i++)
				{
					Peg peg = (Peg) pegs[i];
					blend.Colors[i] = peg.Color;
					blend.Positions[i] = peg.Location;
				}
				return blend;
			}
			set
			{
				// Replaces every peg with the given blend's entries, taking positions as given
				// without sorting them.
				ColorBlend blend = value;
                pegs.Clear();
				for (int i = 0; i < blend.Colors.Length; i++)
				{
					pegs.Add(new Peg(blend.Positions[i], blend.Colors[i]));
				}
				Invalidate();
			}
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			// A 200x40 client area gives a bar at (6,2) of size 188x19, whose bottom edge at 21
			// leaves room for the 15-pixel pegs below it.
			gradientRect = new Rectangle(6, 2, ClientSize.Width - 8 - 4, ClientSize.Height - 15 - 2 - 4);
			base.OnSizeChanged(e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Brush brush = new SolidBrush(this.BackColor);
			e.Graphics.FillRectangle(brush, e.ClipRectangle);
			brush.Dispose();
            // The two Black colors are placeholders overridden by InterpolationColors, and the
            // angle of 0 makes the gradient run left to right.
            LinearGradientBrush gradientBrush = new LinearGradientBrush(gradientRect, Color.Black, Color.Black, 0f, false);
			gradientBrush.InterpolationColors = this.Blend;
			e.Graphics.FillRectangle(gradientBrush, gradientRect);
			e.Graphics.DrawRectangle(Pens.Black, gradientRect);
			gradientBrush.Dispose();
			Point pegLocation = new Point(2, gradientRect.Bottom + 2);
			foreach(Peg peg in pegs)
			{
				// Offsetting by 2 puts the triangle tip (X+4) at gradientRect.X + width*Location;
				// with a width of 188, a peg at 0.5 starts at x 96.
				pegLocation.X = (int) (2 + gradientRect.Width * peg.Location);
				peg.Paint(e.Graphics, pegLocation, peg == selectedPeg);
			}
		}


		private Peg HitTest(Point location)
		{
			// Uses the same geometry as painting and returns the first peg, in sorted order, whose
			// box contains the point.
			Rectangle hitRect = new Rectangle(2, gradientRect.Bottom + 2, Peg.PegWidth, Peg.TotalPegHeight);
			foreach(Peg peg in pegs)
			{
				hitRect.X = (int) (2 + gradientRect.Width * peg.Location);
                if (hitRect.Contains(location))
                    return peg;
			}
			return null;
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			Point location = new Point(e.X, e.Y);
			Peg hitPeg = this.HitTest(location);
			if(hitPeg != null)
			{
				selectedPeg = hitPeg;
				// End pegs can be selected but not dragged.
				if(selectedPeg.Location != 0.0f && selectedPeg.Location != 1.0f)
				{
					bDragging = true;
					// Mouse capture keeps move and up events coming while the pointer is outside
					// the control.
					Capture = true;
				}
				Invalidate();
			}
			base.OnMouseDown(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			if(bDragging)
			{
				bDragging = false;
				Capture = false;
				Point location = new Point(e.X, e.Y);
				// This reverses the pixel mapping: with the bar at x 6 and a width of 188, a
				// release at x 100 gives 0.5.
				float loc = ((float)(location.X - gradientRect.X))/gradientRect.Width;
				// A release outside the open range keeps the last position set during the move,
				// and ValueChanged is still raised.
				if(this.ClientRectangle.Contains(location) && loc > 0.0f && loc < 1.0f)
				{
					selectedPeg.Location = loc;
					// Sorting again keeps the list ordered when a peg is dragged past a neighbour.
					pegs.Sort();
					Invalidate();
				}
                OnValueChanged();
            }
			base.OnMouseUp(e);
            // Taking focus lets the Delete key reach OnKeyDown.
            Focus();
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			if(bDragging)
			{
				Point location = new Point(e.X, e.Y);
                // Leaving the control horizontally ends the drag where it stands.
                if (location.X <= this.ClientRectangle.X || location.X >= this.ClientRectangle.Right)
                {
                    bDragging = false;
                    Capture = false;
                    OnValueChanged();
                    return;
                }
				float loc = ((float)(location.X - gradientRect.X))/gradientRect.Width;
				if(loc > 0.0f && loc < 1.0f)
				{
					selectedPeg.Location = loc;
					pegs.Sort();
					Invalidate();
				}
			}
			base.OnMouseMove(e);
		}

		protected override void OnDoubleClick(EventArgs e)
		{
			// DoubleClick carries no coordinates, so the cursor position is converted to client
			// coordinates.
			Point location = PointToClient(Cursor.Position);
			Peg hitPeg = this.HitTest(location);
			if(hitPeg != null)
			{
                colorDlg.Color = hitPeg.Color;
                if (colorDlg.ShowDialog(this) == DialogResult.OK)
				{
                    hitPeg.Color = colorDlg.Color;
					Invalidate();
                    OnValueChanged();
                }
			}
			else if(location.X > gradientRect.X && location.X < gradientRect.Right)
			{
				//create new peg
				float pegLoc = ((float)(location.X - gradientRect.X))/gradientRect.Width;
				// The new peg takes the color already shown at that spot, so the gradient looks
				// the same until it is recolored; the peg stays if the dialog is cancelled.
				Peg peg = new Peg(pegLoc, GetColor(pegLoc));
				pegs.Add(peg);
				pegs.Sort();
				Invalidate();
                colorDlg.Color = peg.Color;
                if (colorDlg.ShowDialog(this) == DialogResult.OK)
				{
                    peg.Color = colorDlg.Color;
					Invalidate();
                    OnValueChanged();
                }
			}
			base.OnDoubleClick (e);
		}

		private Color GetColor(float location)
		{
			// Renders the current blend across a bitmap the size of the client area and samples
			// row 0 at location*width; for a width of 200, location 0.5 reads pixel 100.
			Rectangle rect = new Rectangle(0, 0, ClientSize.Width, ClientSize.Height);
			LinearGradientBrush gradientBrush = new LinearGradientBrush(rect, Color.Black, Color.Black, 0f, false);
			gradientBrush.InterpolationColors = this.Blend;
			Bitmap bitmap = new Bitmap(rect.Width, rect.Height, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
			Graphics g = Graphics.FromImage(bitmap);
			g.FillRectangle(gradientBrush, rect);
			g.Dispose();
			Color color = bitmap.GetPixel((int) (location*rect.Width), 0);
			bitmap.Dispose();
			gradientBrush.Dispose();
			return color;
		}

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Only interior pegs can be deleted, after which the selection falls back to the first
            // peg, the one at 0.
            if (selectedPeg.Location != 0.0f && selectedPeg.Location != 1.0f && e.KeyCode == Keys.Delete)
            {
                pegs.Remove(selectedPeg);
                selectedPeg = (Peg)pegs[0];
                Invalidate();
                OnValueChanged();
            }
            base.OnKeyDown(e);
        }

		/// <summary>
		/// Draws as a triangle 5 high and 8 wide above an 8x8 color swatch with a 2-pixel gap, so
		/// TotalPegHeight is 5+2+8 = 15.
		/// </summary>
		class Peg : IComparable
		{
			public const int PegWidth = 8;
			public const int PegHeight = 8;
			public const int PegTriangleHeight = 5;
			public const int TotalPegHeight = 15;
			/// <summary>
			/// Fraction of the bar's width, from 0 at the left to 1 at the right.
			/// </summary>
			public float Location;
			public Color Color;
			public Peg(float location, Color color)
			{
				this.Location = location;
				this.Color = color;
			}

			public void Paint(Graphics g, Point tipLocation, bool bSelected)
			{
				Brush brush = new SolidBrush(this.Color);
				Point[] poly = new Point[3];
				poly[0] = new Point(tipLocation.X + 4, tipLocation.Y);
				poly[1] = new Point(tipLocation.X, tipLocation.Y + Peg.PegTriangleHeight);
				poly[2] = new Point(tipLocation.X + 8, tipLocation.Y + Peg.PegTriangleHeight);
				if(bSelected)
				{
					g.FillPolygon(Brushes.Black, poly);
				}
				else
				{
					g.FillPolygon(Brushes.White, poly);
				}
				g.DrawPolygon(Pens.Black, poly);
				Rectangle rect = new Rectangle(tipLocation.X, tipLocation.Y + Peg.PegTriangleHeight + 2, Peg.PegWidth, Peg.PegHeight);
				g.FillRectangle(brush, rect);
				g.DrawRectangle(Pens.Black, rect);
				brush.Dispose();

			}

			#region IComparable Members

			/// <summary>
			/// Orders pegs by the sign of their Location difference, so pegs at the same position
			/// compare equal; comparing with a non-Peg throws.
			/// </summary>
			public int CompareTo(object obj)
			{
				Peg peg = obj as Peg;
				if(peg == null)
					throw new NotSupportedException();
				float result = this.Location - peg.Location;
				if(result == 0.0f)
					return 0;
				if(result > 0.0f)
					return 1;
				return -1;
			}
			#endregion
		}

        /// <summary>
        /// Event triggered when the value is actually changed, i.e. when the user
        /// changes the color or moves a peg.
        /// </summary>
        public event EventHandler ValueChanged;

        protected void OnValueChanged()
        {
            if (ValueChanged != null)
                ValueChanged(this, EventArgs.Empty);
        }

    }
}
