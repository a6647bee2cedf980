using System;
using System.Drawing;
using qualelia.Client.Win32;

namespace qualelia.View.Common
{
	public class PolyLine
	{
		protected PointFList points;
		protected float zeroValue;
		protected bool bFilled;
		protected bool bHorizontal;
		protected bool bUseGdi;

		public PolyLine(int expectedNrPoints, bool bHorizontal)
		{
			zeroValue = 0;
			bFilled = false;
			this.bHorizontal = bHorizontal;
			bUseGdi = false;
			points = new PointFList(expectedNrPoints);
		}

		public float ZeroValue
		{
			get
			{
				return zeroValue;
			}
			set
			{
				zeroValue = value;
				if (zeroValue < -2147418112.0F)
					zeroValue = -2147418112.0F;
				else if (zeroValue > 2147418112.0F)
					zeroValue = 2147418112.0F;
			}
		}

		public bool Filled
		{
			get
			{
				return bFilled;
			}
			set
			{
				bFilled = value;
			}
		}

		public bool UseGdi
		{
			get
			{
				return bUseGdi;
			}
			set
			{
				bUseGdi = value;
			}
		}

		public bool HasData
		{
			get
			{
				return points.Count > 0;
			}
		}

		public void AddX(float x, float y)
		{
			points.Add(new PointF(x, y));
		}

		public void AddX(float x, float y1, float y2)
		{
			points.Add(new PointF(x, y1), new PointF(x, y2));
		}

		public void AddX(float x, float y1, float y2, float y3)
		{
			points.Add(new PointF(x, y1), new PointF(x, y2), new PointF(x, y3));
		}

		public void AddX(float x, float y1, float y2, float y3, float y4)
		{
			points.Add(new PointF(x, y1), new PointF(x, y2), new PointF(x, y3), new PointF(x, y4));
		}

		public void AddY(float y, float x)
		{
			points.Add(new PointF(x, y));
		}

		public void AddY(float y, float x1, float x2)
		{
			points.Add(new PointF(x1, y), new PointF(x2, y));
		}

		public void AddY(float y, float x1, float x2, float x3)
		{
			points.Add(new PointF(x1, y), new PointF(x2, y), new PointF(x3, y));
		}

		public void AddY(float y, float x1, float x2, float x3, float x4)
		{
			points.Add(new PointF(x1, y), new PointF(x2, y), new PointF(x3, y), new PointF(x4, y));
		}

		public void Clear()
		{
			points.Clear();
		}

		public void EndLine(Graphics g, Pen pen, Brush brush)
		{
			if (bFilled)
				EndFilledLine(g, pen, brush);
			else
				EndNonFilledLine(g, pen);
		}
		
		protected void EndNonFilledLine(Graphics g, Pen pen)
		{
			if (points.Count > 1)
			{
				try
				{
					PointF[] points = this.points.ToArray();
					if (bUseGdi)
					{
						POINT[] gdiPoints = new POINT[points.Length];
						for (int i = 0; i < gdiPoints.Length; i++)
							gdiPoints[i] = (POINT)points[i];
						// extend last point by one in appropiate direction (otherwise there is problem
						// with Polyline when a point is exactly on the edge of the PlotRect
						if (gdiPoints.Length > 1)
						{
							POINT pLast = gdiPoints[gdiPoints.Length - 1];
							POINT pPrev = gdiPoints[gdiPoints.Length - 2];
							if (bHorizontal)
							{
								if (pLast.x > pPrev.x) ++pLast.x;
								else if (pLast.x < pPrev.x) --pLast.x;
							}
							else
							{
								if (pLast.y > pPrev.y) ++pLast.y;
								else if (pLast.y < pPrev.y) --pLast.y;
							}

							gdiPoints[gdiPoints.Length - 1] = pLast;
						}

						RectangleF rectF = g.ClipBounds;
						IntPtr hDC = g.GetHdc();
						int nOldState = Gdi32.SaveDC(hDC);
						// clip actual drawing area
						Gdi32.IntersectClipRect(hDC, (int)rectF.Left, (int)rectF.Top, (int)rectF.Right, (int)rectF.Bottom);

						Color c = pen.Color;
						int color = c.R | c.G << 8 | c.B << 16;
						IntPtr hPen = Gdi32.CreatePen(0 /*PS_SOLID*/, (int)pen.Width, color);
						IntPtr hOldPen = Gdi32.SelectObject(hDC, hPen);
						Gdi32.Polyline(hDC, gdiPoints, gdiPoints.Length);
						Gdi32.SelectObject(hDC, hOldPen);
						Gdi32.DeleteObject(hPen);

						Gdi32.RestoreDC(hDC, nOldState);
						g.ReleaseHdc(hDC);
					}
					else
					{
						g.DrawLines(pen, points);
					}
				}
				catch (Exception ex)
				{
					Logger.Log(true, "Error drawing points : {0}", ex.ToString());
				}
			}
			else if (points.Count == 1)
			{
				// when drawing using GDI+, a line of 1 point will not be drawn :(
				try
				{
					g.DrawEllipse(pen, points[0].X, points[0].Y, 1, 1);
				}
				catch (Exception ex)
				{
					Logger.Log(true, "Error drawing ellipse : {0}", ex.ToString());
				}
			}
			Clear();
		}

		public void EndFilledLine(Graphics g, Pen pen, Brush brush)
		{
			if (points.Count > 1)
			{
				try
				{
					// draw a thing which closes the graph tot the started zeroLine
					if (bHorizontal)
					{
						// first create polygon consisting of the original points and plus one from
						// the first and last point (on the zero line) Use for filling of the polygon
						// note: outline of 'polygon' not correct so do not use 'DrawPolygon'
						this.points.Add(new PointF(this.points[this.points.Count - 1].X, zeroValue));
						this.points.Add(new PointF(this.points[0].X, zeroValue));
					}
					else
					{
						this.points.Add(new PointF(zeroValue, this.points[this.points.Count - 1].Y));
						this.points.Add(new PointF(zeroValue, this.points[0].Y));
					}

					PointF[] points = this.points.ToArray();

					g.FillPolygon(brush, points);

					// now also draw the separate lines without the extra two points
					PointF[] linePoints = new PointF[points.Length - 2];
					Array.Copy(points, 0, linePoints, 0, linePoints.Length); // remove last two elements
					g.DrawLines(pen, linePoints);

					// now draw the last two lines of the polygon
					Pen closingPen = new Pen(brush, 0.0F); // 0 width so draws truly vertical or horizontal lines
					g.DrawLine(closingPen, points[points.Length - 2], points[points.Length - 1]);
					closingPen.Dispose();
				}
				catch (Exception ex)
				{
					Logger.Log(true, "Error drawing points : {0}", ex.ToString());
				}
			}
			else if (points.Count == 1)
			{
				// when drawing using GDI+, a line of 1 point will not be drawn :(
				try
				{
					g.DrawEllipse(pen, points[0].X, points[0].Y, 1, 1);
				}
				catch (Exception ex)
				{
					Logger.Log(true, "Error drawing ellipse : {0}", ex.ToString());
				}
			}
			points.Clear();
		}

	}
}
