/*
 * Lays out and paints an axis whose labels run along the axis line; on a vertical axis they are
 * drawn through a -90° rotation. SetDrawingLimits sets pixelRange, which OnLayout passes to the
 * scale to get divisions; OnLayout then blanks labels so the widest one still fits and returns the
 * axis thickness. OnPaint fills the background in rect-local coordinates and calls DrawNormalized,
 * handing a vertical axis its rect with width and height swapped so the tick offsets are computed
 * across the axis. Clone copies geometry only, so OnLayout must run on a clone before it is
 * painted.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace qualelia.View.GraphMan
{									
	public class AxisLayoutInLine : AxisLayout
	{
		public AxisLayoutInLine(Axis axis, bool bVertical, bool bAlignLeftOrTop) 
			: base(axis, bVertical, bAlignLeftOrTop)
		{
		}
		                       
		/// <summary>
		/// Tick offsets are measured from the axis line: aligned left or top, the line sits at 0
		/// and ticks reach tickSize (major) or tickSize*2/3 (minor). Otherwise they count back from
		/// height; with tickSize 4 and height 20 this gives tickBegin 16, tickEnd 18 and signalEnd
		/// 19.
		/// </summary>
		void DrawNormalized(Graphics gfx, Rectangle rect)
		{
			int width  = rect.Width;
			int height = rect.Height;			
			int tickEnd    = bAlignLeftOrTop ? tickSize * 2 / 3 : height - tickSize * 2 / 3;
			int tickBegin  = bAlignLeftOrTop ? tickSize : height - tickSize;
			int signalEnd  = bAlignLeftOrTop ? 0 : height - 1;
			int textEnd    = bAlignLeftOrTop ? tickSize : height - sizeFont.Height - tickSize;
			StringFormat sf    = new StringFormat();
			sf.Alignment       = StringAlignment.Center;
			Brush brushAxText = gdi.brushText;
			#region set the color of the text according to the Channel List
			// Labels on a value axis take the color of its first channel reference.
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
			
			// Labels may overhang either end of the axis by half a tick.
			int offset = (int)(tickSize / 2.0f);

			if (this.bVertical)
			{
				/* draw all the unit tickmarks */
				Matrix original = gfx.Transform;
				
				Matrix m = new Matrix();
				m.Rotate(-90.0f, MatrixOrder.Append);
				
				foreach (Scale.Division d in divisions)
				{
					int pos = d.Pos;

					// A labelled division always gets a full tick; unlabelled ones get a full or a
					// short tick.
					if (d.Text.Length > 0)
					{
						gfx.DrawLine(gdi.penAxis, tickBegin, pos, signalEnd, pos);
						
						// maximum text position check
						SizeF sSize = gfx.MeasureString(d.Text, gdi.fontAxis);
						
						// A centred label that would overhang an end is pinned there. Because the
						// rotated text reads upward, its alignments are the mirror of the
						// horizontal branch.
						if (pos - sSize.Width / 2.0f < -offset)
						{
							sf.Alignment = StringAlignment.Far;
							pos = -offset;
						}
						else if (pos + sSize.Width / 2.0f > pixelRange + offset)
						{
							sf.Alignment = StringAlignment.Near;
							pos = pixelRange + offset;
						}
						else
						{
							sf.Alignment = StringAlignment.Center;
						}
						Matrix m2 = m.Clone();
						// Setting gfx.Transform replaces the translation OnPaint installed, so the
						// rect origin is added to this matrix explicitly.
						m2.Translate(textEnd + rect.Left, pos + rect.Top, MatrixOrder.Append);
						gfx.Transform = m2;
						gfx.DrawString(d.Text, gdi.fontAxis, brushAxText,	0, 0, sf);
						gfx.Transform = original; // resume normal matrix
						m2.Dispose();
					}
					else 
					{
						if (!d.Minor)
						{
							gfx.DrawLine(gdi.penAxis, tickBegin, pos, signalEnd, pos);
						}
						else
						{
							gfx.DrawLine(gdi.penAxis, tickEnd, pos, signalEnd, pos);
						}
					}
				}
				m.Dispose();
				original.Dispose();
				// A segmented axis draws its line only across each segment, which leaves gaps
				// between segments.
				if (this.axis is ISegmentedAxis)
				{
					ISegmentedAxis seg = (ISegmentedAxis) this.axis;
					foreach(ScaleSegment segment in seg.GetScaleSegments())
					{
						gfx.DrawLine(gdi.penAxis, signalEnd, segment.pixelBegin, signalEnd, segment.pixelEnd);
					}
				}
				else
				{
					gfx.DrawLine(gdi.penAxis, signalEnd, 0, signalEnd, pixelRange);
				}
				
				// A negative index means no zoom arrow; it sits at the top-left on a vertical axis
				// and 37 px in from the far end on a horizontal one.
				if (this.zoomArrowIndex >= 0)
				{
					gfx.DrawImageUnscaled(GdiResources.zoomVertical.Images[this.zoomArrowIndex], 2, 2);
				}
			}
			else
			{
				/* draw all the unit tickmarks */
				foreach (Scale.Division d in divisions)
				{
					int pos = d.Pos;
					if (d.Text.Length > 0)
					{
						gfx.DrawLine(gdi.penAxis, pos, tickBegin, pos, signalEnd);
						
						// maximum text position check
						SizeF sSize = gfx.MeasureString(d.Text, gdi.fontAxis);
						
						if (pos - sSize.Width / 2.0f < -offset)
						{
							sf.Alignment = StringAlignment.Near;
							pos = -offset;
						}
						else if (pos + sSize.Width / 2.0f > pixelRange + offset)
						{
							sf.Alignment = StringAlignment.Far;
							pos = pixelRange + offset;
						}
						else
						{
							sf.Alignment = StringAlignment.Center;
						}
						gfx.DrawString(d.Text, gdi.fontAxis, brushAxText, pos, textEnd, sf);
					}
					else 
					{
						if (!d.Minor)
						{
							gfx.DrawLine(gdi.penAxis, pos, tickBegin, pos, signalEnd);
						}
						else
						{
							gfx.DrawLine(gdi.penAxis, pos, tickEnd, pos, signalEnd);
						}					
					}
				}
				if (this.axis is ISegmentedAxis)
				{
					ISegmentedAxis seg = (ISegmentedAxis) this.axis;
					foreach(ScaleSegment segment in seg.GetScaleSegments())
					{
						gfx.DrawLine(gdi.penAxis, segment.pixelBegin, signalEnd, segment.pixelEnd, signalEnd);
					}
				}
				else
				{
					gfx.DrawLine(gdi.penAxis, 0, signalEnd, pixelRange, signalEnd);
				}
				
				if (this.zoomArrowIndex >= 0)
				{
					gfx.DrawImageUnscaled(GdiResources.zoom.Images[this.zoomArrowIndex], pixelRange - 35 - 2, 2);
				}
			}
			sf.Dispose();
		}
		
		#region AxisLayout overrides
		
		/// <summary>
		/// Positions run from 0 to pixelRange. An inner height of 200 gives pixelRange 199 and
		/// drawingOffset 1+Top-(Top+200) = -199.
		/// </summary>
		public override void SetDrawingLimits(Rectangle rectOuter, Rectangle rectInner) 
		{
			if (bVertical) 
			{
				this.pixelRange = rectInner.Height - 1;
				this.drawingOffset = 1 + rectInner.Top - rectInner.Bottom;
			} 
			else 
			{
				this.pixelRange = rectInner.Width - 1;
				this.drawingOffset = 0;
			}		
		}
		
		/// <summary>
		/// The tick length is half the width of the digit "0".
		/// </summary>
		public override int OnLayout(Graphics gfx, Scale scale)
		{	
			sizeFont = gfx.MeasureString("0", gdi.fontAxis).ToSize();
			tickSize = sizeFont.Width / 2;
			
			double aggregation;
			int nrDivisions;
			// Uses the pixelRange set by SetDrawingLimits, so that call must come first.
			this.divisions = scale.CreateDivisions(axis, pixelRange, out nrDivisions, out aggregation);

			/* determine required width */
			float width = sizeFont.Width;
			foreach(Scale.Division d in divisions)
			{
				width = Math.Max(width, gfx.MeasureString(d.Text, gdi.fontAxis).Width);
			}

			/* determine desired spacing of labels */
			if (divisions.Length > 1)
			{
				// The label spacing is 80% of pixelRange*aggregation, made positive. With
				// pixelRange 500 and aggregation 0.02, offset is 8; a widest label of 30 px gives
				// 3.75, so divider is 4.
				int offset = (int)(pixelRange * aggregation * 0.80);
				if (offset < 0) offset = -offset;

				double numLabels = width / offset;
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
						// The counter starts at nrDivisions and counts down, so only divisions
						// whose counter is a multiple of divider keep their text; with nrDivisions
						// 10 and divider 4, the counters 8, 4 and 0 keep theirs.
						if ((nrDivisions--) % divider != 0)
						{
							d.Text = "";
						}
					}
				}
			}
			
			// The axis thickness is 1.5 font heights, for example 21 for a font 14 high.
			return (sizeFont.Height * 3 / 2);
		}
		/// <summary>
		/// The original transform is restored at the end, so the caller's Graphics is left as it
		/// was passed in.
		/// </summary>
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
			if (bVertical)
			{
				this.DrawNormalized(gfx, new Rectangle(rect.X, rect.Y, rect.Height, rect.Width));
			}
			else
			{
				this.DrawNormalized(gfx, rect);
			}
			gfx.Transform = m;
			m.Dispose();
		}
		/// <summary>
		/// Divisions and font metrics are not copied, which is why AxisControl calls OnLayout on
		/// the clone.
		/// </summary>
		public override AxisLayout Clone()
		{
			AxisLayoutInLine cloned = new AxisLayoutInLine(this.axis, this.bVertical, this.bAlignLeftOrTop);
			cloned.drawingOffset = this.drawingOffset;
			cloned.pixelRange = this.pixelRange;
			cloned.zoomArrowIndex = this.zoomArrowIndex;
			return cloned;
		}
		#endregion	
	}
}
