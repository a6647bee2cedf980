/*
 * Draws frequency markers on an FFT view. Marker is a line from p1 to p2 with an optional boxed
 * text label, and when movable it also fills the two handle rectangles r1 and r2. MarkerValue is a
 * small diamond at a pixel point, with a label joined to it by a leader line. Callers set the
 * public geometry (points, rectangles, rText, text) before calling Paint and PaintLabel; the only
 * layout these classes compute is the diamond path, which is rebuilt each time Location is set.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace qualelia.View.FFT
{
	internal class Marker
	{
		public const int HGAP = 5;
		public const int VGAP = 2;

		bool movable;
		public int pxFreq;
		public double baseFreq = double.NaN, tickFreq = double.NaN;
		public Point p1, p2;
		public Rectangle r1, r2;
		public bool showText;
		public bool gapLeft;
		public string text;
		public Rectangle rText;

		public Marker(bool movable, bool showText)
		{
			this.movable = movable;
			this.showText = showText;
		}

		public void FlipAlign()
		{
			// Swaps X with Y and width with height, mirroring the geometry across the diagonal,
			// e.g. r1 (10,20,4,8) becomes (20,10,8,4); calling it twice restores the original.
			p1 = new Point(p1.Y, p1.X);
			p2 = new Point(p2.Y, p2.X);
			r1 = new Rectangle(r1.Y, r1.X, r1.Height, r1.Width);
			r2 = new Rectangle(r2.Y, r2.X, r2.Height, r2.Width);
		}

		public void Paint(Graphics gfx, Brush brush, Pen pen)
		{
			if (movable)
			{
				gfx.FillRectangle(brush, r1);
				gfx.FillRectangle(brush, r2);
			}
			gfx.DrawLine(pen, p1, p2);
		}

		public void PaintLabel(Graphics gfx, Brush textBrush, Brush backBrush, Pen forePen, Font font, bool gfxTranslated)
		{
			if (showText)
			{
				// With a translated graphics, the label is drawn at the origin using rText's
				// height and width exchanged; otherwise rText is used as stored.
				Rectangle rt = gfxTranslated ? new Rectangle(0, 0, rText.Height, rText.Width) : rText;
				int mdY = rt.Y + rt.Height / 2;
				if (gapLeft)
					gfx.DrawLine(forePen, new Point(rt.Left, mdY + 3), new Point(rt.Left + HGAP, mdY));
				else
					gfx.DrawLine(forePen, new Point(rt.Right - HGAP, mdY), new Point(rt.Right, mdY + 3));
				// Shrinks the box by HGAP on the tick's side, so the short tick fills the strip
				// outside it; e.g. X=0, Width=50 with gapLeft gives a box at X=5, Width=45.
				rt.Width -= HGAP;
				rt.X += gapLeft ? HGAP : 0;
				gfx.FillRectangle(backBrush, rt);
				gfx.DrawString(text, font, textBrush, rt.Location);
				gfx.DrawRectangle(forePen, rt);
			}
		}
	}

	internal class MarkerValue
	{
		const int size = 3;
		Point location;
		GraphicsPath diamond;
		public double x, y;
		public string text;
		public Rectangle rText;

		public Point Location
		{
			get { return location; }
			set
			{
				location = value;
				// The fifth point repeats the first, closing a diamond whose corners lie size
				// pixels from the centre.
				Point[] pl = new Point[5];
				pl[0] = new Point(value.X - size, value.Y);
				pl[1] = new Point(value.X, value.Y + size);
				pl[2] = new Point(value.X + size, value.Y);
				pl[3] = new Point(value.X, value.Y - size);
				pl[4] = new Point(value.X - size, value.Y);
				diamond.Reset();
				diamond.AddLines(pl);
			}
		}

		public MarkerValue(double x, double y, int px_x, int px_y)
		{
			text = "";
			diamond = new GraphicsPath();
			this.x = x;
			this.y = y;
			Location = new Point(px_x, px_y);
		}

		public void Paint(Graphics gfx, Brush brush, Pen pen)
		{
			gfx.FillPath(brush, diamond);
			gfx.DrawPath(pen, diamond);
		}

		public void PaintLabel(Graphics gfx, Brush textBrush, Brush backBrush, Pen forePen, Font font)
		{
			// The leader line runs to the middle of rText's left edge when the point lies left of
			// rText.X, otherwise to its right edge.
			gfx.DrawLine(forePen, location, new Point(location.X < rText.X ? rText.Left : rText.Right, rText.Top + rText.Height / 2));
			gfx.FillRectangle(backBrush, rText);
			gfx.DrawString(text, font, textBrush, rText.Location);
			gfx.DrawRectangle(forePen, rText);
		}
	}
}
