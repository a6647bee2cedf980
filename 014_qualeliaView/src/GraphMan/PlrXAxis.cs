/*
 * Drives a time-based x-axis whose visible window can be split into segments by a boolean pause
 * channel. AdvanceTime is the per-timestamp entry point. It first calls UpdateSegments, which
 * reads the pause channel from the last read position up to the new time and opens or closes
 * XSegment entries. It then updates the scale's span and reference and redraws the graphs: a full
 * relayout when scrolling shifts or the view goes live, otherwise only the pixel columns covered
 * by the new data. ApplyConfiguration registers or releases the pause channel and resets the
 * segment state, and SetConfiguration swaps in a length axis when the mode changes. Pixel and
 * timestamp conversions go through the SegmentedScaleTime, shifted by the signal bar size in some
 * layouts.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using qualelia.Client.Data;
using qualelia.View.Common;

namespace qualelia.View.GraphMan
{
	/// <summary>
	/// X-Axis for Time ranges
	/// </summary>
	internal class PlrXAxis : XAxis, ISegmentedAxis
	{
		/// <summary>
		/// Replaced by a clone of each configuration passed to ApplyConfiguration.
		/// </summary>
		protected PrefPlrXAxis config;
		protected DynamicValue rangeValue;
		/// <summary>
		/// Timestamp up to which the non-scrolling view has been drawn; LastPosition returns it
		/// when scrolling is off, and the per-pixel redraw starts from it.
		/// </summary>
		protected long cursorPos;
		/// <summary>
		/// Timestamp up to which the pause channel has been read; -1 makes UpdateSegments start at
		/// the channel's available range begin.
		/// </summary>
		protected long prevSegmentsRef = -1;
		/// <summary>
		/// End of the last closed segment, returned as lastTime while paused; -1 until the first
		/// read sets it to the requested timeRef.
		/// </summary>
		protected long lastPauseTime = -1;
		/// <summary>
		/// Non-null only while a pause channel is in use, which is what HasSegments reports.
		/// </summary>
		protected SimpleRingBuffer<XSegment> segmentBuffer; //to contain segments
		protected IChannelInfo pauseChannel;

		/// <summary>
		/// generate axis in given scale
		/// </summary>
		/// <param name="scale"></param>
		public PlrXAxis(Scale scale)
			: this(null, scale)
		{
		}

		/// <summary>
		/// generate axis in given scale and zoom state
		/// </summary>
		/// <param name="manager">containing graphmanager</param>
		/// <param name="scale">active scale</param>
		public PlrXAxis(GraphManager manager, Scale scale)
			: base(manager, scale)
		{
			this.config = Preferences.PlrXAxis.Clone();
			this.rangeValue = new DynamicValue();

			// Starts the cursor at the scale's reference, so the first per-pixel redraw begins
			// there.
			if (scale is SegmentedScaleTime)
				cursorPos = ((SegmentedScaleTime) scale).Reference;
		}

		#region Properties and Configuration

		public override AxisType AxisType
		{
			get { return AxisType.PlrTime; }
		}

		public PrefPlrXAxis Config
		{
			get { return config; }
		}

		public virtual void UpdateConfiguration()
		{
		}

		/// <summary>
		/// Returns the axis to keep using: the same instance if the mode is unchanged, otherwise a
		/// new axis that has taken over the graphs and replaced the manager's axis, so callers must
		/// use the returned value.
		/// </summary>
		public static PlrXAxis SetConfiguration(PlrXAxis xAxis, PrefPlrXAxis newConfig)
		{
			//check what mode we were in:
			if (newConfig.Mode != xAxis.Config.Mode)
			{
				GraphManager gm = xAxis.manager;
				PlrXAxis newXAxis;
				if (newConfig.Mode == PlrXAxisMode.Time)
					newXAxis = new PlrXAxis(gm, new SegmentedScaleTime(TimeSpan.FromSeconds(newConfig.TimeRange.DefaultValue)));
				else
					newXAxis = new PlrLengthAxis(gm, new SegmentedScaleLength(newConfig.LengthRange.DefaultValue));
			
				//move all graphs
				foreach (Graph g in xAxis.graphs)
				{
					newXAxis.AddGraph(-1, g);
				}
				// The list is cleared before OnRemove runs, so the old axis no longer holds graphs
				// that now belong to the new one.
				xAxis.graphs.Clear();
				xAxis.OnRemove();
				gm.XAxis = newXAxis;
				xAxis = newXAxis;
			}
			// Applied after any replacement, so the new axis receives the configuration too.
			xAxis.ApplyConfiguration(newConfig);
			return xAxis;
		}

		public virtual void ApplyConfiguration(PrefPlrXAxis newConfig)
		{
			config = newConfig.Clone();

			// The returned flag decides below whether the zoomed scale is reset to the new span.
			bool bRangeChanged = rangeValue.ApplyConfiguration(config.TimeRange, prevSegmentsRef, manager.DataProvider);
			if (config.UsePauseChannel)
			{
				// Re-registers only when the channel id differs; keeping the same id keeps the
				// existing buffer and read position.
				if (pauseChannel == null || pauseChannel.Id != config.PauseChannelId)
				{
					if (pauseChannel != null)
						ChannelRef.UnregisterData(pauseChannel.Id, manager.DataProvider);
					pauseChannel = ChannelRef.RegisterData(config.PauseChannelId, manager.DataProvider);

					// A fresh buffer drops the old channel's segments; resetting both markers to
					// -1 makes UpdateSegments re-read from the channel's start up to the previous
					// read position.
					segmentBuffer = new SimpleRingBuffer<XSegment>(50);
					//reread data:
					long prev = prevSegmentsRef;
					prevSegmentsRef = -1;
					lastPauseTime = -1;
					long lastTime;
					double lastVal;
					UpdateSegments(prev, out lastTime, out lastVal);
				}
			}
			else
			{
				if (pauseChannel != null)
				{
					ChannelRef.UnregisterData(pauseChannel.Id, manager.DataProvider);
					pauseChannel = null;
				}
				// A null buffer turns HasSegments off and makes AdvanceTime skip the segment
				// correction.
				segmentBuffer = null;
			}

			//check range
			if (bRangeChanged)
			{
				((SegmentedScaleTime) ZoomedScale).SpanSoll = TimeSpan.FromSeconds(rangeValue.CurrentValue);
				Unzoomed = ZoomedScale;
			}
			((SegmentedScaleTime) ManualScale).SpanSoll = TimeSpan.FromSeconds(rangeValue.CurrentValue);
		}

		/// <summary>
		/// Copies the manual span into the current zoomed scale (the zoom stack's top when zoomed
		/// in, otherwise the base zoomed scale); when zoomed in, that scale is appended to
		/// scaleStack again.
		/// </summary>
		public override void RestoreManualScale()
		{
			SegmentedScaleTime zoomed = null;
			//restore the 'zoomed' scale:
			if (ZoomLevel > 0)
			{
				zoomed = (SegmentedScaleTime)Zoomed;
			}
			else
			{
				zoomed = (SegmentedScaleTime)ZoomedScale;
			}
			zoomed.SpanSoll = ((SegmentedScaleTime) ManualScale).SpanSoll;

			if (ZoomLevel > 0)
				this.scaleStack.Add(zoomed);	// this appending of the scale to the list of scales
			OnChange();
		}

		#endregion

		public override long XTicks
		{
			get
			{
				return ((SegmentedScaleTime)ZoomedScale).XTicks;
			}
		}

		public override long YTicks
		{
			get
			{
				return ((SegmentedScaleTime)ZoomedScale).YTicks;
			}
		}

		public override TimeRange Range
		{
			get { return new TimeRange(XTicks, YTicks); }
		}

		public override long LastPosition
		{
			get
			{
				// When scrolling, this is the scale's own last position, or the window end YTicks
				// if the scale is not an IXScale; otherwise it is the drawn cursor.
				if (config.Scrolling)
				{
					IXScale scale = ZoomedScale as IXScale;
					if (scale != null)
						return scale.LastPosition;
					return YTicks;
				}
				else
					return cursorPos;
			}
		}

		/// <summary>
		/// called whenever a new timestamp comes in
		/// </summary>
		public override void AdvanceTime(long timeRef)
		{
			long lastTime;
			double lastVal;
			// Segments are updated first because the lastTime they return (the open segment's end
			// or the last pause time) replaces timeRef below.
			bool bSegmentsChanged = UpdateSegments(timeRef, out lastTime, out lastVal);
			SegmentedScaleTime zoomed = (SegmentedScaleTime) ZoomedScale;
			// A changed dynamic range gives both scales the new span and redraws everything
			// through OnChange, skipping the incremental paths below.
			if (rangeValue.UpdateValue(timeRef))
			{
				((SegmentedScaleTime) ManualScale).SpanSoll = TimeSpan.FromSeconds(rangeValue.CurrentValue);
				zoomed.SpanSoll = TimeSpan.FromSeconds(rangeValue.CurrentValue);
				if (config.Scrolling)
				{
					zoomed.SetReference(lastTime);
				}
				OnChange();
			}
			else if (config.Scrolling)
			{
				//update the scale
				int numberOfScaleChanges = zoomed.SetReference(lastTime);

				if (layout == null) return;
				if (numberOfScaleChanges != 0)
				{
					Graphics g = this.manager.CreateGraphics();
					//recalculate zoomed's size stuff
					layout.OnLayout(g, ZoomedScale);
					g.Dispose();

					//update all graph contents
					foreach (Graph graph in graphs)
					{
						if (graph.Visible)
							graph.UpdateContent(numberOfScaleChanges);
					}

					//makes controls properly invalidate
					foreach (Control ctrl in controls)
					{
						ctrl.Invalidate();
					}

					UpdateDynamicScales(lastTime);
				}
				else if (manager.Config.ShowSignalBars)
				{
					//signal bar must be updated, timescale doesn't update it
					foreach (Graph graph in graphs)
					{
						if (graph.Visible)
							graph.UpdateSignalBars();
					}
				}
			}
			else
			{
				//check for segmentchange:
				long correction = 0;
				// When the newest segment is closed and lastTime has reached its end, the time is
				// clamped there. Otherwise, with two or more segments, correction is how far the
				// gap between them exceeds the scale's gap ticks: previous end 1000, current begin
				// 1500 and 200 gap ticks give 300.
				if (segmentBuffer != null && segmentBuffer.Count > 0)
				{
					XSegment currSeg = segmentBuffer[segmentBuffer.Count - 1];

					if (lastTime >= currSeg.End && currSeg.Finished)
						lastTime = currSeg.End;
					else if (segmentBuffer.Count > 1)
                    {
						//calculate correction
						correction = currSeg.Begin - segmentBuffer[segmentBuffer.Count - 2].End - zoomed.GetTicksInGap();
					}
				}
				// Goes live when lastTime leaves the visible window or the segments changed;
				// otherwise only new pixels are drawn.
				if (lastTime > YTicks || lastTime < XTicks || bSegmentsChanged) // go live
				{
					if (!bSegmentsChanged)
					{
						// Moves the reference to one span past lastTime: lastTime 5e7 with a 10 s
						// span (1e8 ticks) gives 1.5e8.
						zoomed.SetReference(lastTime + zoomed.SpanSoll.Ticks);
					}
					else if (correction > 0)
					{
						// A positive correction shifts the current reference by that amount; zero
						// or negative leaves the reference unchanged.
						correction += zoomed.Reference;
						zoomed.SetReference(correction);
					}

					UpdateLayout();
					cursorPos = lastTime;
				}
				else //draw by pixel
				{
					// Only the columns between the previous cursor and lastTime are redrawn; if
					// both map to the same pixel, only the signal bars are refreshed.
					TimeRange range = new TimeRange(cursorPos, lastTime);
					cursorPos = lastTime;
					int beginIndex = (int)TimestampToPixel(range.Begin);
					int endIndex = (int)TimestampToPixel(range.End);
					if (beginIndex != endIndex)
					{
						foreach (Graph graph in graphs)
						{
							if (graph.Visible)
								graph.UpdateRange(beginIndex, endIndex);
						}
					}
					else if (manager.Config.ShowSignalBars)
					{
						//signal bar must be updated, timescale doesn't update it
						foreach (Graph graph in graphs)
						{
							if (graph.Visible)
								graph.UpdateSignalBars();
						}
					}
				}
				UpdateDynamicScales(lastTime);
			}
		}

		/// <summary>
		/// Full relayout with UpdateContent(-1), unlike the scrolling path, which passes its count
		/// of scale changes.
		/// </summary>
		protected void UpdateLayout()
		{
			if(layout != null)
			{
				Graphics g= this.manager.CreateGraphics();
				//recalculate zoomed's size stuff
				layout.OnLayout(g,ZoomedScale);
				g.Dispose();

				//update all graph contents
				foreach (Graph graph in graphs)
				{
					if (graph.Visible)
						graph.UpdateContent(-1);
				}

				//makes controls properly invalidate
				foreach (Control ctrl in controls)
				{
					ctrl.Invalidate();
				}
			}
		}

		protected override void UpdateScalingFactors()
		{
			double factor = 0.0;
			if (ZoomedScale is SegmentedScaleTime)
				factor = this.pixelRange / (((SegmentedScaleTime) ZoomedScale).SpanIst.TotalMilliseconds * 1000);
			else if (ZoomedScale is SegmentedScaleLength)
				factor = this.pixelRange / ((SegmentedScaleLength) ZoomedScale).SpanSoll; //unit = m

			Graph graph = GetXAxisGraph();

			// RightToLeft and BottomToTop start at 0 with a positive gain; LeftToRight and
			// TopToBottom start at the far end with a negative gain, shifted further when the
			// signal bars have size.
			switch (manager.LayoutType)
			{
				case LayoutType.RightToLeft:
					scaleOffset = 0;
					scaleGain = factor;
					break;
				case LayoutType.LeftToRight:
					scaleOffset = pixelRange;
					if(graph != null && graph.rectBars.Width > 0)
						scaleOffset += graph.rectInner.X - graph.rectBars.X;
					scaleGain = -factor;
					break;
				case LayoutType.TopToBottom:
					scaleOffset = pixelRange;
					if(graph != null && graph.rectBars.Height > 0)
						scaleOffset += graph.rectXAxis.Y - graph.rectBars.Y;
					scaleGain = -factor;
					break;
				case LayoutType.BottomToTop:
					scaleOffset = 0;
					scaleGain = +factor;
					break;
			}
		}

		public override double TimestampToPixel(long val)
		{
			// because when signal bars are enabled, the scaleOffset and scaleGain is influenced, 
			// we manually calculate the rest of coordinates
			double result = ((SegmentedScaleTime)ZoomedScale).GetPixelAtTimestamp(val);
			Graph graph = GetXAxisGraph();
			// Only LeftToRight and TopToBottom add the bar size; PixelToTimestamp subtracts the
			// same amount before converting back.
			if (manager.Config.ShowSignalBars && graph != null)
			{
				switch (manager.LayoutType)
				{
					case LayoutType.LeftToRight:
						result += graph.rectBars.Width;
						break;
					case LayoutType.TopToBottom:
						result += graph.rectBars.Height;
						break;
				}
			}

			return result;
		}

		public override long PixelToTimestamp(double val)
		{
			Graph graph = GetXAxisGraph();
			if (manager.Config.ShowSignalBars && graph != null)
			{
				switch (manager.LayoutType)
				{
					case LayoutType.LeftToRight:
						val -= graph.rectBars.Width;
						break;
					case LayoutType.TopToBottom:
						val -= graph.rectBars.Height;
						break;
				}
			}

			// Adding 0.5 before the int cast rounds to the nearest pixel, so 12.6 becomes 13.
			return ((SegmentedScaleTime)ZoomedScale).GetTimestampAtPixel((int)(val + 0.5));
		}

		/// <summary>
		/// Inverts the segment mapping using the same offset as GetSegmentScalingFactors;
		/// microseconds × 10 are 100 ns ticks. bAlignLower truncates, otherwise the value rounds
		/// up: 2.35 µs gives 23 or 24 ticks.
		/// </summary>
		public virtual long PixelToTimestamp(double val, ScaleSegment segment, bool bAlignLower)
		{
			double offset;
			if (scaleOffset > 0)
				offset = scaleOffset - pixelRange + segment.pixelBegin;
			else
				offset = scaleOffset + segment.pixelBegin;
			double inMicroseconds = (val - offset) / scaleGain;
			if (bAlignLower)
				return segment.xBegin + (long)(inMicroseconds * 10);
			return segment.xBegin + (long)Math.Ceiling(inMicroseconds * 10);
		}

		public override void PixelToScalePosition(int pixel, out long timestamp, out double scalePos)
		{
			// A pixel of -2 means the last position and -1 means none (timestamp -1); scalePos is
			// seconds from the window start, so XTicks + 2.5e7 ticks gives 2.5.
			if (pixel == -2)
				timestamp = LastPosition;
			else if (pixel == -1)
				timestamp = -1;
			else
				timestamp = PixelToTimestamp(pixel);

			scalePos = (timestamp - this.XTicks) / 1e7;
		}

		/// <summary>
		/// The segmentbuffer
		/// </summary>
		internal SimpleRingBuffer<XSegment> SegmentBuffer
		{
			get { return segmentBuffer; }
		}

		/// <summary>
		/// A false pause sample opens or extends a segment, and a true one closes it. Returns
		/// whether any segment opened or closed. ApplyConfiguration creates the buffer together
		/// with pauseChannel, which this method relies on.
		/// </summary>
		protected virtual bool UpdateSegments(long timeRef, out long lastTime, out double lastVal)
		{
			lastTime = timeRef;
			lastVal = 0.0;
			// Timestamps at or before the read position return at once with lastTime = timeRef and
			// nothing re-read.
			if (timeRef <= prevSegmentsRef || pauseChannel == null)
				return false;
			//get data
			IChannelData data = pauseChannel.Data;
			if (data == null)
				return false;
			long start = prevSegmentsRef < 0 ? data.AvailableTimeRange.Begin : prevSegmentsRef;
			XSegment currentSegment = null;
			// A finished segment is never reopened; the next non-pause sample starts a new one.
			if (segmentBuffer.Count > 0)
			{
				currentSegment = segmentBuffer[segmentBuffer.Count - 1];

				if (currentSegment.Finished)
					currentSegment = null;
			}

			TimeRange range = new TimeRange(start, timeRef);
			// The range is passed by ref, and its End afterwards becomes the next read start.
			IChannelDataIterator iter = data.Read(ref range);
			if (iter == null) return false;

			if (lastPauseTime < 0)
				lastPauseTime = timeRef;

			bool bChanged = false;
			while (!iter.IsEob())
			{
				bool bPause = iter.CurrentBool;
				if (bPause)
				{
					if (currentSegment != null)
					{
						currentSegment.End = iter.CurrentX;
						currentSegment.Finished = true;
						lastTime = iter.CurrentX;
						lastPauseTime = iter.CurrentX;
						currentSegment = null;
						bChanged = true;
					}
				}
				else
				{
					if (currentSegment == null)
					{
						currentSegment = new XSegment(iter.CurrentX);
						segmentBuffer.Add(currentSegment);
						bChanged = true;
					}
					currentSegment.End = iter.CurrentX;
				}
				iter.NextPoint();
			}
			prevSegmentsRef = range.End;
			// Samples false@100, false@200, true@300 produce a finished segment 100–300, lastTime
			// 300 and a true result.
			if (currentSegment != null)
				lastTime = currentSegment.End;
			else
				lastTime = lastPauseTime;
			return bChanged;
		}

		public virtual bool HasSegments
		{
			get { return segmentBuffer != null; }
		}

		public virtual List<ScaleSegment> GetScaleSegments()
		{
			SegmentedScaleTime scale = ZoomedScale as SegmentedScaleTime;
			return scale.GetScaleSegments();
		}
		public virtual void GetSegmentScalingFactors(ScaleSegment segment, out double segmentGain, out double segmentOffset)
		{
			// Gain is pixelRange + 1 divided by Y - X, negated when reversed.
			segmentGain = (pixelRange + 1) / (Y - X);
			if (bReverse)
				segmentGain = segmentGain * -1;
			// the offset of the segment is calculated so that scalePos = Y - 
			// this conforms to grid, which assumes y - Y = 0 on pixelPostition = scaleoffset
			// hence the segment doesn't contain this location at y - Y equal to seg.begin - Y, but seg.end - Y
			if (scaleOffset > 0)
				segmentOffset = scaleOffset - pixelRange + segment.pixelBegin;
			else
				segmentOffset = scaleOffset + segment.pixelBegin;
		}

		/// <summary>
		/// One TimeRange per scale segment, in the order GetScaleSegments returns them.
		/// </summary>
		public virtual List<TimeRange> GetRanges()
		{
			List<ScaleSegment> segments = this.GetScaleSegments();
			List<TimeRange> result = new List<TimeRange>(segments.Count);
			foreach (ScaleSegment segment in segments)
			{
				result.Add(new TimeRange(segment.xBegin, segment.xEnd));
			}
			return result;
		}

		public override XAxis Clone()
		{
			// Applying the configuration means the clone registers its own pause channel when one
			// is configured.
			PlrXAxis axis = new PlrXAxis(manager, Zoomed as SegmentedScaleTime);
			axis.ApplyConfiguration(config);
			return axis;
		}

		#region Dis(Load/Save)

		protected override void InternalSaveToXml(XmlTextWriter xmlOut)
		{
			// Configuration is written before the base data, matching the load order below, where
			// it is applied before base loading.
			config.SaveToXml(xmlOut);
			base.InternalSaveToXml(xmlOut);
		}

		protected override void InternalLoadFromXml(XmlNode axisNode, int version)
		{
			config.LoadFromXml(axisNode);
			ApplyConfiguration(config);
			base.InternalLoadFromXml(axisNode, version);
		}

		/// <summary>
		/// Releases both registrations; nulling rangeValue also makes GetAllChannels skip it.
		/// </summary>
		public override void OnRemove()
		{
			//unregister dynamic properties for timerangechannels
			if (rangeValue != null)
			{
				rangeValue.Remove(manager.DataProvider);
				rangeValue = null;
			}

			if (pauseChannel != null)
			{
				ChannelRef.UnregisterData(pauseChannel.Id, manager.DataProvider);
				pauseChannel = null;
			}

			base.OnRemove();
		}

		#endregion

		/// <summary>
		/// Appends the range channel id, when present, and the pause channel id to the base list.
		/// </summary>
		public override void GetAllChannels(List<string> channels)
		{
			base.GetAllChannels(channels);
			if (rangeValue != null)
			{
				string id = rangeValue.GetChannelId();
				if (id != null)
					channels.Add(id);
			}

			if (pauseChannel != null)
				channels.Add(pauseChannel.Id);
		}
	}
}
