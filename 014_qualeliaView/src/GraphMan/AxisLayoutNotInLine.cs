/*
 * Lays out and paints a vertical-style axis whose labels stand horizontally beside each tick.
 * OnLayout fetches divisions for the current pixelRange, thins them by comparing division spacing
 * with 80% of the font height, and returns the width the axis needs for its widest label plus a
 * tick. DrawNormalized works with division positions on Y and tick offsets on X, across the rect's
 * width. OnPaint translates to the rect's origin, fills the background and restores the transform
 * afterwards. Clone copies geometry only, so the clone needs its own OnLayout.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace qualelia.View.GraphMan
{
	public class AxisLayoutNotInLine : AxisLayout
	{
		public AxisLayoutNotInLine(Axis axis, bool bVertical, bool bAlignLeftOrTop) 
			: base(axis, bVertical, bAlignLeftOrTop)
		{
		}
		
		void DrawNormalized(Graphics gfx, Rectangle rect)
		{
			int width  = rect.Width;
			int height = rect.Height;			
			// X comes from the alignment and Y is set per division in the loop: aligned left, the
			// line is at x=0 with ticks inward; otherwise it is at width-1 with ticks counted back
			// from width.
			Point tickEnd    = new Point(bAlignLeftOrTop ? tickSize * 2 / 3 : width - tickSize * 2 / 3, 0);
			Point tickBegin  = new Point(bAlignLeftOrTop ? tickSize : width - tickSize, 0);
			Point signalEnd  = new Point(bAlignLeftOrTop ? 0 : width - 1, 0);
			Brush brushAxText = gdi.brushText;
			#region set the color of text according to Channel List
			if (this.axis is YAxis)
			{
				YAxis valueAxis = (YAxis)this.axis;
				if (valueAxis.channelRefs.Count > 0)
				{
					ChannelRef cr = valueAxis.channelRefs[0];
					brushAxText = gdi.brushChannel[cr.ColorIndex];
				}
			}
			#endregion
			StringFormat sf   = new StringFormat();
			// Text is anchored at the tick's inner end, growing away from the axis line: Near when
			// the axis sits at the left, Far when it sits at the right.
			sf.Alignment      = bAlignLeftOrTop ? StringAlignment.Near : StringAlignment.Far;
			sf.LineAlignment  = StringAlignment.Center;
			Point textEnd        = new Point(tickBegin.X,0);
			int offset = (int)(tickSize / 2.0f);
			// Half the text height is used to see whether a centred label would overhang an end.
			int heightText = (int)(gfx.MeasureString("0", gdi.fontAxis).Height / 2.0);
			
			/* draw all the unit tickmarks */
			foreach(Scale.Division d in divisions)
			{
				tickEnd.Y = tickBegin.Y = signalEnd.Y = textEnd.Y = d.Pos;
				if (d.Text.Length > 0)
				{
					// With heightText 7, offset 2 and pixelRange 300, a label at 298 reaches 305,
					// passes 302 and is pinned at 302, bottom-aligned.
					if (textEnd.Y + heightText > pixelRange + offset)
					{
						textEnd.Y = pixelRange + offset;
						sf.LineAlignment = StringAlignment.Far;
					}
					else if (textEnd.Y - heightText < -offset)
					{
						textEnd.Y = -offset;
						sf.LineAlignment = StringAlignment.Near;
					}
					else
					{
						sf.LineAlignment = StringAlignment.Center;
					}
					gfx.DrawString(d.Text, gdi.fontAxis, brushAxText, textEnd, sf);
					gfx.DrawLine(gdi.penAxis, tickBegin, signalEnd);
				}
				else 
				{
					if (!d.Minor)
					{
						gfx.DrawLine(gdi.penAxis, tickBegin, signalEnd);
					}
					else
					{
						gfx.DrawLine(gdi.penAxis, tickEnd, signalEnd);
					}
				}
			}
			// The line always spans 0..pixelRange; this layout draws no segments.
			gfx.DrawLine(gdi.penAxis, signalEnd.X, 0, signalEnd.X, pixelRange);
			sf.Dispose();
			
			if (this.zoomArrowIndex >= 0)
			{
				gfx.DrawImageUnscaled(GdiResources.zoomVertical.Images[this.zoomArrowIndex], 2, 2);
			}
		}
		#region AxisLayout overrides
		
		/// <summary>
		/// Only pixelRange is set here; drawingOffset keeps its value.
		/// </summary>
		public override void SetDrawingLimits(Rectangle rectOuter, Rectangle rectInner)
		{
			if (bVertical)
			{
				pixelRange = rectInner.Height - 1;
			}
			else
			{
				pixelRange = rectInner.Width - 1;
			}
		}
		
		public override int OnLayout(Graphics gfx, Scale scale)
		{	
			sizeFont = gfx.MeasureString("0", gdi.fontAxis).ToSize();
			tickSize = (int)(sizeFont.Width / 2.0);
			
			double aggregation;
			int nrDivisions;
			this.divisions = scale.CreateDivisions(axis, pixelRange, out nrDivisions, out aggregation);

			/* determine required width */
			int width = sizeFont.Width * 2;
			foreach(Scale.Division d in divisions)
			{
				width = (int)Math.Max(width, gfx.MeasureString(d.Text, gdi.fontAxis).Width);
			}
			width = width + tickSize;

			/* determine desired spacing of labels */
			if (divisions.Length > 1)
			{
				// With a font height of 15 and a spacing of 5 px, numLabels is 2.4 and divider is
				// 3.
				int offset = (int)Math.Abs(pixelRange * aggregation);
				double numLabels =   sizeFont.Height * 0.8/ offset;
				int divider = (int)Math.Ceiling(numLabels);
				if (divider > 1)
				{
					/*
					 * If divider is bigger than one we have a different situation. 
					 * First we should skip some timestamps (in fact every devider-th tick mark 
					 * will be drawn with label. 
					 * Moreover, we also have to support some custom unit changes if V and T divider
					 * do not match up (e.g. V-divider=3, T-divider=4). 
					 * Hence, we swtich off some tickmarks in order to fix the problem.
					*/
					foreach (Scale.Division d in divisions)
					{
						if ((nrDivisions--) % divider != 0)
						{
							d.Text = "";
						}
					}
				}
			}
			
			// The returned width is the space this axis asks for beside the plot.
			return width;
		}
		public override void OnPaint(Graphics gfx, Rectangle rect)
		{
			Matrix m = gfx.Transform;
			if (rect.Left != 0 || rect.Top != 0)
			{
				Matrix t = new Matrix();
				t.Translate(rect.Left, rect.Top);
				gfx.Transform = t;
				t.Dispose();
			}
			
			gfx.FillRectangle(gdi.brushBackground, 0, 0, rect.Width, rect.Height);			
			this.DrawNormalized(gfx, rect);
			gfx.Transform = m;
			m.Dispose();
		}
		public override AxisLayout Clone()
		{
			AxisLayoutNotInLine cloned = new AxisLayoutNotInLine(this.axis, this.bVertical, this.bAlignLeftOrTop);
			cloned.drawingOffset = this.drawingOffset;
			cloned.pixelRange = this.pixelRange;
			cloned.zoomArrowIndex = this.zoomArrowIndex;
			return cloned;
		}
		
		#endregion
	}
}
