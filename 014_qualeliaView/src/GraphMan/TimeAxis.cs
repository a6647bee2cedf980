/*
 * An x axis whose scale holds times in TimeSpan ticks of 100 ns between XTicks and YTicks, mapped
 * linearly to pixels. AdvanceTime scrolls by moving the scale's reference to the newest time and
 * shifting visible graphs by the reported difference. The span can follow a dynamic value that is
 * rechecked on every advance. SetScrollingMode swaps between this class and FixedTimeAxis,
 * carrying the graphs and range configuration across. The range configuration is saved to and
 * loaded from XML ahead of the base axis data.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Xml;
using System.Collections.Generic;
using qualelia.Client.Data;
using qualelia.View.Common;

namespace qualelia.View.GraphMan
{
	public class TimeAxis : XAxis
	{
		/// <summary>
		/// Stored preference for the span length; rangeValue is its live value, which may change on
		/// each advance.
		/// </summary>
		protected PrefDynamicValue rangeConfig;
		protected DynamicValue rangeValue;
		
		public TimeAxis(ScaleTime scale) : this(null, scale)
		{
		}
		
		public TimeAxis(GraphManager manager, ScaleTime scale) : base(manager, scale) 
		{
			// The starting span comes from the scale's nominal span, or from the preference
			// default when there is no scale.
			if (scale != null)
				rangeConfig = new PrefDynamicValue(scale.SpanSoll.TotalSeconds);
			else
				rangeConfig = new PrefDynamicValue(Preferences.TimeAxis.Range.TotalSeconds);
			
			rangeValue = new DynamicValue();
			// Without a manager, the dynamic value gets no data provider.
			rangeValue.ApplyConfiguration(rangeConfig, -1, manager != null ? manager.DataProvider : null);
		}
		
		#region properties
		public override AxisType AxisType { get { return this.ZoomedScale is LimitedScaleTime ? AxisType.TimeLimited : AxisType.Time; } }
		
		public override long XTicks
		{
			get
			{
				return ((ScaleTime)ZoomedScale).XTicks;
			}
		}
		
		public override long YTicks
		{
			get
			{
				return ((ScaleTime)ZoomedScale).YTicks;
			}
		}
		
		/// <summary>
		/// A tick is 100 ns, so dividing by 10 gives microseconds; a 10 s window of 100,000,000
		/// ticks gives 10,000,000.
		/// </summary>
		public double UsecRange
		{
			get
			{
				return (((ScaleTime)ZoomedScale).YTicks - ((ScaleTime)ZoomedScale).XTicks) / 10.0;
			}
		}
		
		public override TimeRange Range
		{
			get
			{
				return new TimeRange(XTicks, YTicks);
			}
		}
		
		public PrefDynamicValue RangeConfig
		{
			get
			{
				return this.rangeConfig;
			}
			set
			{
				ApplyConfiguration(value);
			}
		}
		
		public override long LastPosition 
		{ 
			get 
			{ 
				IXScale zoomed = ZoomedScale as IXScale;
				if (zoomed != null)
					return zoomed.LastPosition;
				else
					return this.YTicks;
			} 
		}		
		#endregion
		
		#region methods
		
		/// <summary>
		/// When the range changes, both spans are set, the reference moves and OnChange runs.
		/// Otherwise SetReference returns a shift: a nonzero shift relays the axis, shifts graphs
		/// and updates dynamic scales, and a zero shift refreshes only signal bars. With no layout,
		/// nothing is redrawn.
		/// </summary>
		public override void AdvanceTime(long timeRef)
		{			
			ScaleTime zoomed = (ScaleTime) ZoomedScale;

			if (rangeValue.UpdateValue(timeRef))
			{
				((ScaleTime)ManualScale).SpanSoll = TimeSpan.FromSeconds(rangeValue.CurrentValue);
				zoomed.SpanSoll = TimeSpan.FromSeconds(rangeValue.CurrentValue);
				zoomed.SetReference(timeRef);
				OnChange();
			}
			else
			{
				int diff = zoomed.SetReference(timeRef);

				if (layout != null)
				{
					if (diff != 0)
					{
						Graphics gfx = manager.CreateGraphics();
						layout.OnLayout(gfx, ZoomedScale);
						gfx.Dispose();

						foreach (Graph graph in graphs)
						{
							if (graph.Visible)
								graph.UpdateContent(diff);
						}

						foreach (Control c in controls)
						{
							c.Invalidate();
						}

						UpdateDynamicScales(timeRef);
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
			}
		}
		
		protected override void UpdateScalingFactors()
		{
			// Gain is pixels per microsecond. With pixelRange 999 and 10,000,000 µs it is
			// 0.0000999. For LeftToRight, XTicks maps to 999 and YTicks to 0.
			double width = pixelRange / UsecRange;
			
			Graph graphXAxis = GetXAxisGraph();

			switch (manager.LayoutType)
			{
				case LayoutType.RightToLeft:
					scaleOffset = 0.0f;
					scaleGain = width;
					break;
				case LayoutType.LeftToRight:
					scaleOffset = pixelRange;
					// When the x-axis graph shows bars, the start pixel is shifted by the gap
					// between the inner area and the bars.
					if ((graphXAxis != null) && (graphXAxis.rectBars.Width > 0))
						scaleOffset += graphXAxis.rectInner.X - graphXAxis.rectBars.X;
					scaleGain = -width;
					break;
				case LayoutType.TopToBottom:
					scaleOffset = pixelRange;
					if ((graphXAxis != null) && (graphXAxis.rectBars.Height > 0))
						scaleOffset += graphXAxis.rectXAxis.Y - graphXAxis.rectBars.Y;
					scaleGain = -width;
					break;
				case LayoutType.BottomToTop:
					scaleOffset = 0.0f;
					scaleGain = width;
					break;
			}
		}
		
		public override double TimestampToPixel(long val)
		{
			// The inverse of PixelToTimestamp; dividing by 10 converts ticks to the microseconds
			// the gain is based on.
			double diff = (val - XTicks) / 10.0;
			return scaleGain * diff + scaleOffset;
		}
		
		public override long PixelToTimestamp(double val)
		{	
			double diff = (val - scaleOffset) / scaleGain;
			return XTicks + (long) (diff * 10.0);
		}

		public override void PixelToScalePosition(int pixel, out long timestamp, out double scalePos)
		{
			// Pixel -2 stands for the last position and -1 yields timestamp -1; scalePos is
			// seconds from XTicks, at 10,000,000 ticks per second.
			if (pixel == -2)
				timestamp = LastPosition;
			else if (pixel == -1)
				timestamp = -1;
			else
				timestamp = this.PixelToTimestamp(pixel);
			scalePos = (timestamp - XTicks) / 10000000.0;
		}
		
		public override XAxis Clone()
		{
			// The clone starts from the current zoomed scale and gets its own copy of the range
			// configuration.
			TimeAxis newAxis = new TimeAxis(manager, Zoomed as ScaleTime);								

			newAxis.ApplyConfiguration(rangeConfig);

			return newAxis;
		}
		
		/// <summary>
		/// Returns the given axis when it already has the requested mode. Otherwise a new axis is
		/// built on the unzoomed scale, takes the graphs, and replaces the old one in the manager,
		/// which is removed; callers must continue with the returned axis.
		/// </summary>
		public static TimeAxis SetScrollingMode(TimeAxis axis, bool bScrolling)
		{
			bool bIsRealTime = !(axis is FixedTimeAxis);
			if (bIsRealTime == bScrolling)
			{
				return axis;
			}
			TimeAxis result;
			if (bScrolling)
			{
				result = new TimeAxis(axis.manager, axis.Unzoomed as ScaleTime);
			}
			else
			{
				result = new FixedTimeAxis(axis.manager, axis.Unzoomed as ScaleTime, false);
			}
			result.RangeConfig = axis.rangeConfig;
			foreach (Graph graph in axis.graphs)
			{
				result.AddGraph(-1, graph);
			}
			axis.graphs.Clear();
			axis.OnRemove();
			result.manager.XAxis = result;
			return result;
		}
		
		public override void RestoreManualScale()
		{
			ScaleTime scale = null;
			if (this.ZoomLevel > 0)
				scale = (ScaleTime) this.Zoomed;
			else
				scale = (ScaleTime) this.ZoomedScale;
			
			// The span goes back to the manual scale's span; while zoomed, the scale is pushed
			// onto the zoom stack again.
			scale.SpanSoll = ((ScaleTime)this.ManualScale).SpanSoll;
			
			if (this.ZoomLevel > 0)
				this.scaleStack.Add(scale);
			
			OnChange();
		}

		public virtual void ApplyConfiguration(PrefDynamicValue newRangeConfig)
		{
			// A clone is stored so the caller's object is not shared. Unlike the constructor, this
			// needs a manager for its data provider.
			this.rangeConfig = newRangeConfig.Clone();
			this.rangeValue.ApplyConfiguration(this.rangeConfig, LastPosition, manager.DataProvider);
			((ScaleTime)ZoomedScale).SpanSoll = TimeSpan.FromSeconds(rangeValue.CurrentValue);
			// The zoomed scale with its new span becomes the unzoomed base.
			Unzoomed = ZoomedScale;
			((ScaleTime)ManualScale).SpanSoll = TimeSpan.FromSeconds(rangeValue.CurrentValue);
		}
		
		public override void OnRemove()
		{ 
			// Setting rangeValue to null makes a repeated OnRemove skip this step and makes
			// GetAllChannels skip the range channel.
			if (rangeValue != null)
			{
				rangeValue.Remove(manager.DataProvider);
				rangeValue = null;
			}
			base.OnRemove();
		}
		
		public override void GetAllChannels(List<string> channels)
		{
			base.GetAllChannels(channels);
			if (rangeValue != null)
			{
				// Adds the channel that drives the dynamic range, if there is one.
				string channel = this.rangeValue.GetChannelId();
				if (channel != null)
				{
					channels.Add(channel);
				}
			}
		}
		
		protected override void InternalSaveToXml(XmlTextWriter xmlOut)
		{
			// TimeRange is written before the base data, and on load it is read and applied before
			// the base data.
			this.rangeConfig.SaveToXml(xmlOut, "TimeRange", true);
			base.InternalSaveToXml(xmlOut);
		}
		
		protected override void InternalLoadFromXml(XmlNode axisNode, int version)
		{
			rangeConfig.LoadFromXml(axisNode, "TimeRange");
			ApplyConfiguration(rangeConfig);
			base.InternalLoadFromXml(axisNode, version);
		}
		#endregion
	}
}
