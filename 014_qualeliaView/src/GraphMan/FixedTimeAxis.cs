/*
 * A time axis whose window stays in place while a cursor time moves through it. Each AdvanceTime
 * first applies any change of the dynamic range. If that does not happen, a forced reset or a time
 * outside the window moves the window to the new time, relays the axis and redraws all visible
 * graphs. Otherwise only the pixels between the old and new cursor are updated. The cursor time is
 * what LastPosition reports.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using qualelia.Client.Data;

namespace qualelia.View.GraphMan
{
	public class FixedTimeAxis : TimeAxis
	{
		/// <summary>
		/// Time passed to the most recent AdvanceTime; starts at the scale's reference.
		/// </summary>
		protected long cursorPos;
		
		public FixedTimeAxis(ScaleTime scale) : this(null, scale, true)
		{
		}
		
		public FixedTimeAxis(GraphManager manager, ScaleTime scale) 
			: this(manager, scale, true)
		{
		}
		
		/// <summary>
		/// With adjustScale, the reference moves forward by one nominal span, the same placement a
		/// reset uses, and the scale stack holds only this scale.
		/// </summary>
		public FixedTimeAxis(GraphManager manager, ScaleTime scale, bool adjustScale) : base(manager, scale) 
		{
			cursorPos = scale.Reference;
			if (adjustScale)
			{
				scaleStack.Clear();
				scale.SetReference(scale.Reference + scale.SpanSoll.Ticks);
				scaleStack.Add(scale);
			}
		}

		#region properties
		public override long LastPosition { get { return this.cursorPos; } }
		public override AxisType AxisType { get { return AxisType.FixedTime; } }
		#endregion
		
		#region methods
		public override void AdvanceTime(long timeRef)
		{
			AdvanceTime(timeRef, false);
		}

		public virtual void AdvanceTime(long timeRef, bool forceReset)
		{
			long newCursorPos = timeRef;
			ScaleTime zoomed;
			
			// A range change takes priority: spans are updated, OnChange runs, and this call
			// returns without moving the cursor or updating dynamic scales.
			if (rangeValue.UpdateValue(timeRef))
			{
				((ScaleTime)ManualScale).SpanSoll = TimeSpan.FromSeconds(rangeValue.CurrentValue);
				zoomed = (ScaleTime) ZoomedScale;
				zoomed.SpanSoll = TimeSpan.FromSeconds(rangeValue.CurrentValue);
				OnChange();
				return;
			}
			else if (forceReset || (newCursorPos > this.YTicks) || (newCursorPos < this.XTicks))
			{
				zoomed = (ScaleTime) ZoomedScale;
				zoomed.SetReference(timeRef + zoomed.SpanSoll.Ticks);
				this.cursorPos = newCursorPos;
					
				if (layout != null)
				{
					Graphics gfx = manager.CreateGraphics();
					this.layout.OnLayout(gfx, ZoomedScale);
					gfx.Dispose();
					
					foreach (Graph graph in graphs)
					{
						if (graph.Visible)
							graph.UpdateContent(-1);
					}
						
					foreach (Control c in controls)
					{
						c.Invalidate();
					}
				}
			}
			else
			{
				// get the incremental time range
				TimeRange incrRange = new TimeRange(this.cursorPos, newCursorPos);
				this.cursorPos = newCursorPos;
				
				// convert it to a pixel range
				int pixelBefore = (int)TimestampToPixel(incrRange.Begin);
				int pixelAfter = (int)TimestampToPixel(incrRange.End);
			
				// move the draw content
				if (pixelBefore != pixelAfter)
				{
					foreach (Graph graph in graphs)
					{
						if (graph.Visible)
							graph.UpdateRange(pixelBefore, pixelAfter);
					}
				}
				else
				{
					if (manager.Config.ShowSignalBars)
					{
						foreach (Graph graph in graphs)
						{
							if (graph.Visible)
								graph.UpdateSignalBars();
						}
					}
				}
			}
			UpdateDynamicScales(timeRef);
		}
		
		public override XAxis Clone()
		{
			// false keeps the clone's scale from being shifted a second time.
			FixedTimeAxis newAxis = new FixedTimeAxis(manager, Zoomed as ScaleTime, false);
			newAxis.cursorPos = this.cursorPos;
			
			return newAxis;
		}
		#endregion
	}
}
