/*
 * Keeps a list of channel references for one value axis of a graph and derives from them a pen
 * colour for each new channel, the axis range, the pixel mapping, the legend rows and the XML
 * form. Adding or removing channels, changing the scale mode and ticking dynamic values all lead
 * back to AutoScale or EnableManualScale, which reset the zoomed scale and then relayout through
 * OnChange. Layout work needs the layout object that OnLayout creates, so OnChange and the
 * relayout in EnableManualScale do nothing before the first layout pass. OnDrop moves the axis
 * between graphs and uses bKeepDynamicValues to keep its dynamic bounds while it is detached.
 * YAxis2D reuses all of this but takes its range from zone settings instead of data.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using qualelia.View;
using qualelia.View.Common;
using System.Windows.Forms;
using System.Xml;
using qualelia.Client.Data;
using qualelia.View.Utility;

namespace qualelia.View.GraphMan
{
	/// <summary>
	/// Summary description for YAxis.
	/// </summary>
	public class YAxis : Axis, qualelia.View.Common.IDragDropObject
	{	
		// the graph to which this axis belongs, can be null if the
		// the axis contains only digital channels
		protected Graph _graph;
		/// <summary>
		/// Set by LayoutLegend to the band of the graph legend that holds this axis's channel rows.
		/// </summary>
		public Rectangle rectLegend
		{
			get { return _rectLegend; }
			set { _rectLegend = value; }
		}

        public override AxisType AxisType
        {
            get { return AxisType.Y; }
        }

		/// <summary>
		/// Reached through the owning graph, so it is null while the axis has no graph;
		/// CreateControl, OnLayout, OnChange and EnableManualScale all read manager.
		/// </summary>
		public override GraphManager manager
		{
			get
			{
				if (graph == null)
					return null;
				return graph.manager;
			}
		}

		public Graph graph
		{
			get { return _graph; }
			set { _graph = value; }
		}

        /// <summary>
        /// Kept in config, so the mode is written and read with the other axis settings in the XML
        /// methods.
        /// </summary>
        public override ScientificMode DisplayMode
		{
			get { return config.DisplayMode; }
			set { config.DisplayMode = value; }
		}

		//configiration of y-axis
		protected PrefYAxis config;
		/// <summary>
		/// The setter stores a clone, so later edits to the passed object do not reach the axis,
		/// while the getter hands out the live object.
		/// </summary>
		public PrefYAxis Config
		{
			get { return config; }
			set { config = value.Clone(); }
		}

		// if ScaleModeEnum.Manual, contains the user-defined scale for this axis
		protected Scale manualScale;

		// the rectangle that contains the legends of the channels of this axis
		protected Rectangle _rectLegend;
		
		// the list of the drawn channels linked with this axis
		// can be empty if axis contains only digital channels
		public List<ChannelRef> channelRefs;

        /// <summary>
        /// Walks the whole list on each call; for example three channels with one digital give 2.
        /// </summary>
        public virtual int NrAnalog
        {
            get
            {
                int nr = 0;
                foreach (ChannelRef channel in channelRefs)
                    if (!channel.Digital)   // if analog channel
                        nr++;
                return nr;
            }
        }

		// returns the number of digital channels attached to this axis
		public int NrDigital
		{
			get
			{
				int nr = 0;
				foreach (ChannelRef channel in channelRefs)
					if (channel.Digital)
						nr++;
				return nr;
			}
		}

		//returns the digital channels attached to this axis
		public ChannelRef[] DigitalChannels
		{
			get
			{
				// The array is sized by NrDigital and filled in list order; both passes see the
				// same list, so every slot is filled.
				ChannelRef[] result = new ChannelRef[NrDigital];
				int index = 0;
				foreach (ChannelRef channel in channelRefs)
					if (channel.Digital)
						result[index++] = channel;
				return result;
			}
		}

        // returns true if the axis is visible
        public override bool Visible
        {
            // An axis holding only digital channels reports itself hidden.
            get { return (NrAnalog != 0); }
        }
        
		// returns true if the curve(s) displayed in this axis are scaled dynamically; 
		// false, otherwise
		public bool AutoScaled
		{
			// True for Auto and both dynamic modes, that is for any mode other than Manual.
			get { return (config.ScaleMode != ScaleModeEnum.Manual); }
		}

		// returns the user-defined scale for this axis
		public Scale ManualScale
		{
			get
			{
				// Falls back to the zoomed scale when no manual scale was built, so ApplyScaling
				// always gets a scale to copy.
				if (manualScale != null)
					return manualScale;
				return Zoomed;
			}
		}

		/// <param name="graph">graph to which this axis belongs</param>
		/// <param name="scale">the default scale of this axis</param>
		public YAxis(Graph graph, Scale scale) : base(scale)
		{
			// The graph is stored first because GetPreferences reads manager, which is reached
			// through the graph.
			_graph = graph;
			PrefYAxis prefAxis = GetPreferences();
			config = prefAxis.Clone();
			manualScale = null;
			channelRefs = new List<ChannelRef>(4);

            // The axis registers with its graph here unless its AxisType reports Color.
            if (graph != null && AxisType != AxisType.Color)
				graph.AddYAxis(this);

			// Both dynamic values must exist before EnableManualScale, which applies the
			// configuration to them.
			dynamicMin = new DynamicValue();
			dynamicMax = new DynamicValue();
			// In Manual mode the scale is built from the configured dynamic bounds; otherwise
			// those bounds are seeded with the current X and Y, so a later switch to Manual starts
			// from the present range.
			if (config.ScaleMode == ScaleModeEnum.Manual)
				EnableManualScale();
			else
			{
				config.ManualScaleMin = new PrefDynamicValue(X);
				config.ManualScaleMax = new PrefDynamicValue(Y);
			}
		}

		/// <summary>
		/// PlrMode on the manager selects the alternate preference set; YAxis2D overrides this.
		/// </summary>
		public virtual PrefYAxis GetPreferences()
		{
			if (manager != null && manager.PlrMode)
				return Preferences.PlrYAxis;
			return Preferences.YAxis;
		}

		/// <summary>
		/// When the manager hides y-axes, an existing control is removed from the manager and
		/// disposed, with layout suspended meanwhile, and the field is nulled so the later
		/// Invalidate checks skip it.
		/// </summary>
		protected override void CreateControl()
		{
			if (manager.Config.ShowYAxis)
			{
				base.CreateControl();
			}
			else
			{
				// add control to manager
				if (control != null)
				{
					manager.SuspendLayout();
					manager.Controls.Remove(control);
					control.Dispose();
					control = null;
					manager.ResumeLayout(false);
				}
			}
		}

		// for description, read base class
		public override int OnLayout(Graphics g, Rectangle rectOuter, Rectangle rectInner)
		{
			// With more than one y-axis in the graph, the left-to-right and right-to-left layouts
			// use the in-line variant; top-to-bottom and bottom-to-top always use it.
			bool bInline = (graph.yAxises.Count > 1);
			switch (manager.LayoutType)
			{
				case LayoutType.LeftToRight:
					if (bInline)
						layout = new AxisLayoutInLine(this, true, false);
					else
						layout = new AxisLayoutNotInLine(this, true, false);
					bReverse = true;
					break;
				case LayoutType.RightToLeft:
					if (bInline)
						layout = new AxisLayoutInLine(this, true, true);
					else
						layout = new AxisLayoutNotInLine(this, true, true);
					bReverse = true;
					break;
				case LayoutType.TopToBottom:
					layout = new AxisLayoutInLine(this, false, false);
					bReverse = false;
					break;
				case LayoutType.BottomToTop:
					layout = new AxisLayoutInLine(this, false, true);
					bReverse = false;
					break;
			}
            // The layout returns the pixels it needs; rectAll takes that many pixels along the
            // layout direction from rectInner's corner and rectInner's full extent across it.
            layout.SetDrawingLimits(rectOuter, rectInner);
			int nrPixels = layout.OnLayout(g, ZoomedScale);

			if (manager.IsLayoutHorizontal)
				rectAll = new Rectangle(rectInner.Location, new Size(nrPixels, rectInner.Height));
			else
				rectAll = new Rectangle(rectInner.Location, new Size(rectInner.Width, nrPixels));

			CreateControl();

			// rectAll is still set when the axis is hidden, but the caller is told to reserve no
			// space.
			if (!manager.Config.ShowYAxis)
				return 0;
			else
				return nrPixels;
		}

		/// <summary>
		/// layout the y-axis legends 
		/// </summary>
		/// <param name="g">gdi graphics</param>
		/// <param name="globalRectLegend">the outer limits for the y-axis legend</param>
		/// <remarks>
		/// no seperate layout for the y-axis is needed as the curvs labels will be positionned
		/// according to the yaxis scale
		/// </remarks>
		public virtual void LayoutLegend(Graphics g, ref Rectangle globalRectLegend)
		{
			// Rows are stacked from globalRectLegend's bottom downward, and the caller's rectangle
			// grows by each row; _rectLegend keeps only the growth caused by this axis.
			int prevHeight = globalRectLegend.Height;
			// The height of a measured "0" plus one pixel becomes the starting width of
			// _rectLegend.
			int minHeight = (int)(g.MeasureString("0",gdi.fontLegend).Height + 1);
			
			_rectLegend = new Rectangle(globalRectLegend.Left, globalRectLegend.Bottom,
				minHeight, 0);
			
			SizeF size;
			string txt;
			int width;
			// Both limits are the graph's inner size less one outer offset and two inner offsets.
			int maxTotalWidth = graph.rectInner.Width - GraphLegend.OuterOffset -
				2*GraphLegend.InnerOffset;
			int maxTotalHeight = graph.rectInner.Height - GraphLegend.OuterOffset - 
				2*GraphLegend.InnerOffset;
			
			foreach(ChannelRef channel in channelRefs)
			{
				// Hidden channels, and any channel met once the legend has reached the height
				// limit, get an empty rectangle.
				if (channel.bVisible && globalRectLegend.Height < maxTotalHeight)
				{
					txt = channel.LegendString;
					size = g.MeasureString(txt, gdi.fontLegend);
					// Adding the text height leaves a square before the text for the line sample
					// and icons.
					size.Width += size.Height; //width of line + icons
					if (!channel.Valid) 
						size.Width += (GdiResources.error.ImageSize.Width + 2);
					
					width = Math.Min(maxTotalWidth, (int)size.Width);

					// the rectangle for this channel's legend
					channel.rectLegend = new Rectangle(globalRectLegend.Left, globalRectLegend.Bottom,
						width, (int)(size.Height+1));
					
					// update the size of the whole graph legend
					globalRectLegend.Height += channel.rectLegend.Height;
					// Clamping example: limit 100, total 110 after a 20-pixel row, so the row
					// shrinks to 10 and the total is set to 100.
					if (globalRectLegend.Height > maxTotalHeight)
					{
						channel.rectLegend.Height -= (globalRectLegend.Height - maxTotalHeight);
						globalRectLegend.Height = maxTotalHeight;
					}
					// The legend width follows the widest row so far.
					globalRectLegend.Width = Math.Max(globalRectLegend.Width, channel.rectLegend.Width);
				}
				else
					channel.rectLegend = Rectangle.Empty;
			}
		
			// For example, a legend 30 high before and 90 after gives this axis a band 60 high.
			_rectLegend.Height = globalRectLegend.Height - prevHeight;
		}

		protected override void UpdateScalingFactors()
		{
			// Reading a pixel as value*scaleGain + scaleOffset: with pixelRange 200, X 0 and Y 100
			// the gain is 2; the horizontal case puts 100 at pixel 0 and 0 at pixel 200, and the
			// other case puts 0 at 0 and 100 at 200.
			double pixelsPerUnit = pixelRange / (double)(Y - X);
			
			if(manager.IsLayoutHorizontal)
			{
				scaleGain = -pixelsPerUnit;
				scaleOffset = Y * pixelsPerUnit;
			}
			else
			{
				scaleGain = pixelsPerUnit;
				scaleOffset = -X * pixelsPerUnit;
			}
		}
		
		// attach a channeRef to this YAxis
		// <param name="position">position in channelrefs list where we need to add 
		// document</param>
		public virtual void AddChannel(ChannelRef channel, int position)
		{
			// determine the color for the new channel
			if (channel.ColorIndex < 0)
			{
				// take the first color not used by any channel of this graph
				for (int col = 0; col < gdi.penChannel.Length; col++)
				{
					// check if this color is already used, if yes try the next one
					bool bColorUsed = false;
					// Scans every channel of every y-axis in the graph, so the first index no
					// channel uses is taken.
					foreach (YAxis y in graph.yAxises)
					{
						foreach (ChannelRef r in y.channelRefs)
						{
							if (r.ColorIndex == col)
							{
								bColorUsed = true;
								break;
							}
						}
					}
					if (!bColorUsed)
					{
						channel.ColorIndex = col;
						break;
					}
				}
				// if all colors are used, pick one by the number of channels in this axis
				if (channel.ColorIndex < 0)
				{   
					// For example, with 8 pens and 10 channels already on this axis the new
					// channel gets index 2; a preset index of zero or more is never changed.
					channel.ColorIndex = channelRefs.Count % gdi.penChannel.Length;
				}
			}
			
			//add the new channel at the desired position
			if ((position < 0) || (position >= channelRefs.Count))
				channelRefs.Add(channel);
			else
				channelRefs.Insert(position, channel);

			// The channel keeps a back reference, which RemoveChannel clears and OnDrop follows to
			// find a graph.
			channel.yAxis = this;

			// Autoscaling after insertion widens the range to include the new curve.
			if (AutoScaled)
                AutoScale();			
		}

		/// <summary>
		/// Same as removing with autoscale enabled.
		/// </summary>
		public virtual void RemoveChannel(ChannelRef channel)
		{
			RemoveChannel(channel, true);
		}

		public virtual void RemoveChannel(ChannelRef channel, bool bAutoscale)
		{
			// When the last channel leaves, the axis removes itself from its graph whatever
			// bAutoscale says; otherwise it rescales only when asked and auto-scaled.
			channel.yAxis = null;
			channelRefs.Remove(channel);

			// remove the y axis if it doesn't hold any channel anymore
			if ((channelRefs.Count == 0) && (graph != null))
				graph.RemoveYAxis(this, false);
			else if (bAutoscale && AutoScaled)
				AutoScale();
		}

		/// <summary>
		/// The first unused colour is found once, and the channels without a colour then get
		/// consecutive indexes from it, wrapping at the pen count; later indexes are not checked
		/// for use, and 0 is the start when no colour is free.
		/// </summary>
		public virtual void AddChannels(List<ChannelRef> channels, int position)
		{
			// determine the color for the new channel
			int colorIndex = 0;
			for (int col = 0; col < gdi.penChannel.Length; col++)
			{
				// check if this color is already used, if yes try the next one
				bool bColorUsed = false;
				foreach (YAxis y in graph.yAxises)
				{
					foreach (ChannelRef r in y.channelRefs)
					{
						if (r.ColorIndex == col)
						{
							bColorUsed = true;
							break;
						}
					}
				}
				if (!bColorUsed)
				{
					colorIndex = col;
					break;
				}
			}

            foreach (ChannelRef channel in channels)
			{
				// determine the color for the new channel
				if (channel.ColorIndex < 0)
				{
					channel.ColorIndex = colorIndex;
					colorIndex = (colorIndex + 1) % gdi.penChannel.Length;
				}
			
				//add the new channel at the desired position
				if ((position < 0) || (position >= channelRefs.Count))
					channelRefs.Add(channel);
				else
				{
					channelRefs.Insert(position, channel);
					// Moving the insert point keeps the batch in order: inserting A then B at 1
					// into [x, y] gives [x, A, B, y].
					position++;
				}
				channel.yAxis = this;
			}

			// One rescale for the whole batch, unlike AddChannel, which rescales per channel.
			if (AutoScaled)
                AutoScale();
		}

		/// <summary>
		/// Relayouts with a temporary Graphics, refreshes the mapping and graph content, and then
		/// tells the manager whether the axis size changed; only horizontal layouts compare the
		/// size, vertical ones always report false.
		/// </summary>
		public override void OnChange()
		{
			if (layout == null)
				return;
			Graphics g = manager.CreateGraphics();
			int nrPixels = layout.OnLayout(g, ZoomedScale);
			g.Dispose();

			UpdateScalingFactors();
			graph.UpdateContent(-1);
			if (control != null)
				control.Invalidate();
			bool bTotalSizeChanged = false;
			if (manager.IsLayoutHorizontal)
				bTotalSizeChanged = (nrPixels != rectAll.Width);
			manager.OnChanged(bTotalSizeChanged);
		}

		public override void OnRemove()
		{
			OnRemove(true);
		}

		/// <summary>
		/// Dynamic-value references are kept while bKeepDynamicValues is set, so an axis being
		/// moved keeps its dynamic bounds; the removal calls are wrapped in the provider's
		/// Begin/End pair.
		/// </summary>
		public virtual void OnRemove(bool bDisposeChannels)
		{
			manager.DataProvider.BeginRemoveReferences();
			if (bDisposeChannels)
			{
				//dispose all channels
				foreach (ChannelRef channel in channelRefs)
					channel.Dispose();
			}

			if (!bKeepDynamicValues)
			{
				dynamicMin.Remove(manager.DataProvider);
				dynamicMax.Remove(manager.DataProvider);
			}
			manager.DataProvider.EndRemoveReferences();

			// The graph reference is cleared only after the base call, because manager is reached
			// through it.
			base.OnRemove (); // call base last, because layout will be removed
			this._graph = null;

		}

		// optimize the ZoomedScale to fit the channels curves.
		// this can only be done if the curves have been drawn at last once
		public override void AutoScale()
		{
			// A segmented x-axis supplies several time ranges and any other x-axis supplies one;
			// without a graph or x-axis nothing happens.
			if (_graph != null && _graph.xAxis != null)
			{
				ISegmentedAxis segAxis = _graph.xAxis as ISegmentedAxis;
				if (segAxis != null)
					AutoScale(segAxis.GetRanges());
				else
					AutoScale(new List<TimeRange>() { _graph.xAxis.Range } );
			}
		}

        public virtual void AutoScale(List<TimeRange> ranges)
		{
            // p.X equal to Single.MaxValue means no valid analog data, and the scale is left
            // unchanged; OnChange runs only when SetXY reports a change.
            PointF p = GetMinMax(ranges);
			if (p.X < Single.MaxValue)
            {
                ScaleDouble zoomedScale = (ScaleDouble)ZoomedScale;
                if (zoomedScale.SetXY(p.X, p.Y))
                {
                    OnChange();
                }
            }
		}

		/// <summary>
		/// The configured bounds are applied to the dynamic values inside the provider's reference
		/// bracket, and their current values become the manual range.
		/// </summary>
		public virtual void EnableManualScale()
		{
			manager.DataProvider.BeginRemoveReferences();
			dynamicMin.ApplyConfiguration(config.ManualScaleMin, -1, manager.DataProvider);
			dynamicMax.ApplyConfiguration(config.ManualScaleMax, -1, manager.DataProvider);
			manager.DataProvider.EndRemoveReferences();

			EnableManualScale(dynamicMin.CurrentValue, dynamicMax.CurrentValue);
		}

		/// <summary>
		/// The zoom history is replaced by one entry for the manual range; the relayout that
		/// refreshes the legend text runs only once OnLayout has created a layout.
		/// </summary>
		protected virtual void EnableManualScale(double min, double max)
		{
			manualScale = new ScaleDouble(min, max);
			config.ScaleMode = ScaleModeEnum.Manual;

			scaleStack.Clear();
			scaleStack.Add( manualScale.Clone() );
			if (layout != null)
			{
				Graphics g = manager.CreateGraphics();
				// update the legend text
				layout.OnLayout(g, ZoomedScale);
				g.Dispose();
			}
		}

		// property for the scale type of this axis and 
		// update of the axis itself
		public ScaleModeEnum ScaleMode
		{
			get { return config.ScaleMode; }
			// Choosing Manual only records the mode, leaving the manual range to
			// EnableManualScale; leaving Manual drops the manual scale and rescales from data;
			// setting the same mode does nothing.
			set
			{
				if (config.ScaleMode == value)
					return;

				config.ScaleMode = value;

				if (config.ScaleMode != ScaleModeEnum.Manual)
				{
					manualScale = null;
					AutoScale();
				}
			}
		}

		// readd the manual scale
		public void RestoreManualScale()
		{
			// Pushes a copy of the manual scale back onto the stack and redraws; in other modes
			// nothing happens.
			if (config.ScaleMode == ScaleModeEnum.Manual)
			{
				scaleStack.Add( manualScale.Clone() );
				OnChange();
			}
		}

		// calculate the dynamic values
		public bool UpdateDynamicScale(long timeRef)
		{
			// Returns true when the caller must relayout: for dynamic modes when the axis needs a
			// different pixel size, for Manual when either dynamic bound changed.
			if (config.ScaleMode == ScaleModeEnum.DynamicAuto ||
				config.ScaleMode == ScaleModeEnum.DynamicAutoIncrOnly)
			{
				List<TimeRange> ranges;
				if (_graph.xAxis is ISegmentedAxis)
					ranges = ((ISegmentedAxis)_graph.xAxis).GetRanges();
				else
					ranges = new List<TimeRange>() { _graph.xAxis.Range };
                PointF p = GetMinMax(ranges);
				if (p.X < Single.MaxValue)
				{
					// The threshold is one pixel expressed in axis units; with X 0, Y 100 and
					// pixelRange 200 it is 0.5, so smaller moves of either bound are ignored.
					float threshold = (float)(1.0 * (Y - X) / pixelRange);
					if ((Math.Abs(X - p.X) >= threshold) || (Math.Abs(Y - p.Y) >= threshold))
                    {
                        // In increase-only mode the new range becomes the union with the current
                        // one, for example [0, 100] and data [-5, 80] give [-5, 100], and a range
                        // already inside the current one changes nothing; the union step is
                        // skipped when X or Y equals the literal in the check.
                        if (config.ScaleMode == ScaleModeEnum.DynamicAutoIncrOnly)
                        {
                            if (X != -10200.0 && Y != 10200.0)
                            {
                                if (p.X < X || p.Y > Y)
                                {
                                    p.X = Math.Min(p.X, (float)X);
                                    p.Y = Math.Max(p.Y, (float)Y);
                                }
                                else
                                    return false;
                            }   
                        }
						ScaleDouble zoomedScale = (ScaleDouble)ZoomedScale;
						if (zoomedScale.SetXY(p.X, p.Y))
                        {
							Graphics g = manager.CreateGraphics();
							int nrPixels = layout.OnLayout(g, ZoomedScale);
							g.Dispose();

							UpdateScalingFactors();
							if (control != null)
								control.Invalidate();
							graph.UpdateContent(-1);
							// Unlike OnChange, this compares the needed pixels for both layout
							// directions.
							if (manager.IsLayoutHorizontal)
								return (nrPixels != rectAll.Width);
							return (nrPixels != rectAll.Height);
						}
					}
				}
			}
			else if (config.ScaleMode == ScaleModeEnum.Manual)
			{
				// Both values are updated before the test, so neither update is skipped by
				// short-circuit evaluation.
				bool bChangeMin = dynamicMin.UpdateValue(timeRef);
				bool bChangeMax = dynamicMax.UpdateValue(timeRef);
				if (bChangeMin || bChangeMax)
				{
					EnableManualScale(dynamicMin.CurrentValue, dynamicMax.CurrentValue);
					return true;
				}
			}

			return false;
		}

		// get the minum and maximum values of the channelRefs in this
		// axis for given timestamps ; returns a point with the min
		// and max value. If the axis is empty, X will be Float.MaxValue
		// and Y Float.MinValue; if it contains only digital channels,
		// the result is (0, 1)
		protected virtual PointF GetMinMax(TimeRange range)
		{
			// Example: analog channels spanning [2, 8] and [-1, 5] give [-1, 8], and the 1% margin
			// of 0.09 widens it to [-1.09, 8.09]; channels reporting invalid data are skipped, and
			// if none is valid the sentinel pair comes back.
			PointF min_max = new PointF(Single.MaxValue, Single.MinValue);
			if (NrAnalog == 0 && NrDigital > 0)
			{
				min_max = new PointF(0, 1);
			}
			else
			{
				bool bValid;
				PointF p;
				foreach (ChannelRef channel in channelRefs)
					if (!channel.Digital)	// only for analog channels
					{
						p = channel.GetMinMax(range, false, out bValid);
						if (bValid)
						{
							if (p.X < min_max.X) min_max.X = p.X;
							if (p.Y > min_max.Y) min_max.Y = p.Y;
						}
					}
			
				//extend the range by 1% on both sides
				if (min_max.X < Single.MaxValue)
				{
					double diff = (min_max.Y - min_max.X)/100f;
                    // The margin is added only while one hundredth of the spread stays below 1e17.
                    if (diff < 1e17)
                    {
                        min_max.X -= (float)diff;
				        min_max.Y += (float)diff;
                    }
				}			
			}
			return min_max;
		}

        protected virtual PointF GetMinMax(List<TimeRange> ranges)
        {
            // With one range the result is returned directly; with several it is the union of each
            // range's result, margins already included; an empty list returns the sentinel pair.
            if (ranges.Count == 1)
                return GetMinMax(ranges[0]);

            PointF minMax = new PointF(Single.MaxValue, Single.MinValue);
            PointF rangeMinMax;
            foreach (TimeRange range in ranges)
            {
                rangeMinMax = GetMinMax(range);
                if (rangeMinMax.X < minMax.X)
                    minMax.X = rangeMinMax.X;
                if (rangeMinMax.Y > minMax.Y)
                    minMax.Y = rangeMinMax.Y;
            }
            return minMax;
        }

		/// <summary>
		/// Without analog channels the wheel is ignored and the current scale is returned.
		/// </summary>
		public override Scale Zoom(int mouseWheel)
		{
			if (NrAnalog > 0)
				return base.Zoom(mouseWheel);
			else
				return ZoomedScale;
		}
		/// <summary>
		/// Without analog channels the bounds are ignored and a copy of the current scale is pushed
		/// instead.
		/// </summary>
		public override void ZoomIn(double xFrom, double xTo)
		{
			if (NrAnalog > 0)
				base.ZoomIn(xFrom, xTo);
			else
				scaleStack.Add( ZoomedScale.Clone() );
		}

		// enable the autoruler by the settings used in axis.
		// for auto rulers the scalestack will be cleared and contain only one element
		public void ApplyScaling(YAxis axis)
		{
			// Copies the other axis's mode and scale; the manual branch stores copies, while the
			// other branch pushes that axis's Zoomed scale object itself.
			if (axis == null)
				return;

			config.ScaleMode = axis.ScaleMode;

			scaleStack.Clear();
			if (config.ScaleMode == ScaleModeEnum.Manual)
			{
				manualScale = axis.ManualScale.Clone();
				scaleStack.Add(manualScale.Clone());
			}
			else
			{
				scaleStack.Add(axis.Zoomed);
			}
		}

		#region Drag&Drop Y-Axis
		/// <summary>
		/// Read by OnRemove; OnDrop sets it only around RemoveYAxis, so an OnRemove reached during
		/// that call leaves the dynamic values registered.
		/// </summary>
		private bool bKeepDynamicValues;
		/// <summary>
		/// The target graph is resolved from a graph, an axis or a channel; a drop onto a 2D graph
		/// is handled as a drop onto its manager, which places the axis in a new graph.
		/// </summary>
		public void OnDrop(object dropOver, int position, Point dropPoint)
		{
            Graph targetGraph = dropOver as Graph;
			if (targetGraph == null)
			{
				YAxis axis = dropOver as YAxis;
				if (axis != null)
					targetGraph = axis.graph;
				else if (dropOver is ChannelRef)
					targetGraph = ((ChannelRef)dropOver).yAxis.graph;
			}

			if (targetGraph is Graph2D)
				dropOver = targetGraph.manager;

            // The drop is ignored when the axis already sits alone in the only graph of this
            // manager; otherwise the axis is detached and added to a new YT graph created at the
            // index under the drop point.
            if (dropOver is GraphManager)
            {
                GraphManager gm = (GraphManager)dropOver;
                if (gm == manager && graph.yAxises.Count == 1 && manager.Graphs.Count == 1)
                    return;
                dropPoint = gm.PointToClient(dropPoint);
                position = gm.GetGraphIndexFromPoint(dropPoint.X, dropPoint.Y);
                bKeepDynamicValues = true;
                graph.RemoveYAxis(this, false);
                bKeepDynamicValues = false;
                Graph newGraph = gm.CreateGraph(GraphType.YT, position);
                newGraph.AddYAxis(this);
            }
            else if (targetGraph != null)
            {
                // Inside the same graph the axis moves to the end of the list, so index 0 then
                // holds another axis, which receives this axis's digital channels.
                if (targetGraph == graph)
                {
                    if (graph.yAxises.Count == 1)
                        return;
                    targetGraph.yAxises.Remove(this);
                    targetGraph.yAxises.Add(this);
                    ChannelRef[] digitalChannels = DigitalChannels;
                    if (digitalChannels.Length > 0)
                    {
                        YAxis axis = targetGraph.yAxises[0];
                        for (int i = 0; i < digitalChannels.Length; i++)
                        {
                            this.RemoveChannel(digitalChannels[i]);
                            axis.AddChannel(digitalChannels[i], -1);
                        }
                    }
                }
                else
                {
                    // In another graph the digital channels move to the target's first axis; the
                    // axis joins the target if channels remain, otherwise it is removed.
                    bKeepDynamicValues = true;
                    graph.RemoveYAxis(this, false);
                    bKeepDynamicValues = false;
                    YAxis axis = targetGraph.yAxises[0];
                    ChannelRef[] digitalChannels = DigitalChannels;
                    for (int i = 0; i < digitalChannels.Length; i++)
                    {
                        this.RemoveChannel(digitalChannels[i], false);
                        axis.AddChannel(digitalChannels[i], -1);
                    }
                    if (channelRefs.Count > 0)
                        targetGraph.AddYAxis(this);
                    else
                        OnRemove();
                    if (axis.AutoScaled)
                        axis.AutoScale();
                }
            }
		}
		#endregion



		#region XML Saving
		// saves this item to XML
		protected override void InternalSaveToXml(XmlTextWriter xmlOut)
		{
			// add the layout info
			XmlHelper.AddElement(xmlOut, "ScaleMode", (int)config.ScaleMode);
			// Both manual bounds are always written, with !AutoScaled passed along to their own
			// save method.
			xmlOut.WriteStartElement("ManualScale");
			config.ManualScaleMin.SaveToXml(xmlOut, "MinValue", ! AutoScaled);
			config.ManualScaleMax.SaveToXml(xmlOut, "MaxValue", ! AutoScaled);
			xmlOut.WriteEndElement();


			// save the channels
			xmlOut.WriteStartElement("Channels");
			// The channel count is written as an attribute before the channel elements.
			xmlOut.WriteAttributeString("Count", channelRefs.Count.ToString());
			foreach (ChannelRef channel in channelRefs)
				channel.SaveToXml(xmlOut);
			xmlOut.WriteEndElement();

			XmlHelper.AddElement(xmlOut, "DisplayMode", (int)config.DisplayMode);
			XmlHelper.AddElement(xmlOut, "UseManualTicks", config.UseManualTicks);
			XmlHelper.AddElement(xmlOut, "ManualTickReference", config.ManualTickReference);
			XmlHelper.AddElement(xmlOut, "ManualTickMajorStep", config.ManualTickMajorStep);
			XmlHelper.AddElement(xmlOut, "ManualTickNrMinor", config.ManualTickNrMinor);
		}
		
		// loads this item from xml
		protected override void InternalLoadFromXml(XmlNode axisNode, int version)
		{
			// Only files with version 6 or lower use this flag: when it is false a manual scale is
			// read straight from the axis node, versions 4 to 6 read a stored mode defaulting to
			// 1, and earlier ones fall back to Auto.
			bool bAutoScale = XmlHelper.LoadElementBool(axisNode, "AutoScale", true);
			if (version > 6)
			{
				// The default comes from the normal y-axis preferences, whatever PlrMode is.
				config.ScaleMode = (ScaleModeEnum)XmlHelper.LoadElementInt(axisNode,
					"ScaleMode", (int)Preferences.YAxis.ScaleMode);
				XmlNode subNode = axisNode["ManualScale"];
				if (subNode != null)
				{
					config.ManualScaleMin.LoadFromXml(subNode, "MinValue");
					config.ManualScaleMax.LoadFromXml(subNode, "MaxValue");
					if (config.ScaleMode == ScaleModeEnum.Manual)
						EnableManualScale();
				}
			}
			else if (!bAutoScale)
			{
				manualScale = ScaleDouble.LoadFromXml(axisNode);
				config.ScaleMode = ScaleModeEnum.Manual;
			}
			else if (version > 3)
			{
				config.ScaleMode = (ScaleModeEnum)XmlHelper.LoadElementInt(axisNode,
					"ScaleMode", 1);
			}
			else
			{
				config.ScaleMode = ScaleModeEnum.Auto;
			}



			//load the channels
			XmlNode nodes = axisNode["Channels"];
			// Loaded channels are appended directly, with no colour assignment or autoscale,
			// unlike AddChannel.
			if (nodes != null)
			{
				ChannelRef channel;
				foreach (XmlNode channelNode in nodes.ChildNodes)
				{
					channel = ChannelRef.LoadFromXml(channelNode, manager.ViewHost);
					channelRefs.Add(channel);
					channel.yAxis = this;
				}
			}

			// A missing element keeps the value already in config.
			config.DisplayMode = (ScientificMode)XmlHelper.LoadElementInt(axisNode, "DisplayMode", (int)config.DisplayMode);
			config.UseManualTicks = XmlHelper.LoadElementBool(axisNode, "UseManualTicks", config.UseManualTicks);
			config.ManualTickReference = XmlHelper.LoadElementDouble(axisNode, "ManualTickReference", config.ManualTickReference);
			config.ManualTickMajorStep = XmlHelper.LoadElementDouble(axisNode, "ManualTickMajorStep", config.ManualTickMajorStep);
			config.ManualTickNrMinor = XmlHelper.LoadElementInt(axisNode, "ManualTickNrMinor", config.ManualTickNrMinor);
		}
		#endregion

		#region Dynamic values
		// manage dynamic values for manual scale
		protected DynamicValue dynamicMin;
		/// <summary>
		/// Set from config by EnableManualScale and ticked by UpdateDynamicScale while in Manual
		/// mode.
		/// </summary>
		protected DynamicValue dynamicMax;
		/// <summary>
		/// Replacing a bound's configuration takes effect only when EnableManualScale applies it
		/// again.
		/// </summary>
		public PrefDynamicValue DynamicMinConfig
		{
			get { return config.ManualScaleMin; }
			set { config.ManualScaleMin = value; }
		}
		public PrefDynamicValue DynamicMaxConfig
		{
			get { return config.ManualScaleMax; }
			set { config.ManualScaleMax = value; }
		}
		#endregion

		/// <summary>
		/// Collects channel ids from each channel and from the dynamic bounds when they are bound
		/// to a channel; ids are added without a duplicate check.
		/// </summary>
		public override void GetAllChannels(List<string> channels)
		{
			foreach (ChannelRef channelref in channelRefs)
				channelref.GetAllChannels(channels);
			string ch = dynamicMin.GetChannelId();
			if (ch != null)
				channels.Add(ch);
			ch = dynamicMax.GetChannelId();
			if (ch != null)
				channels.Add(ch);
		}
	}






    // Y-axis for 2D graphs

    class YAxis2D : YAxis
    {
        /// <summary>
        /// Builds an axis with no graph, so the base constructor neither registers it nor reaches a
        /// manager.
        /// </summary>
        public YAxis2D(Scale scale) : this(null, scale) { }
		public YAxis2D(Graph graph, Scale scale) : base(graph, scale)
        {
            // Auto is forced after the base constructor, which has already applied the preferred
            // mode.
            this.config.ScaleMode = ScaleModeEnum.Auto;
        }

        /// <summary>
        /// Always visible, even with no analog channels.
        /// </summary>
        public override bool Visible
        {
            get { return true; }
        }

        /// <summary>
        /// Reports Z, so the base constructor's Color check still registers this axis with its
        /// graph.
        /// </summary>
        public override AxisType AxisType
        {
            get { return AxisType.Z; }
        }

        /// <summary>
        /// The cast requires config to hold a PrefYAxis2D, which it takes from the cloned
        /// preferences returned by the GetPreferences override.
        /// </summary>
        public double FirstZone
        {
            get { return ((PrefYAxis2D)config).FirstZone; }
            set { ((PrefYAxis2D)config).FirstZone = value; }
        }

        public double ZoneWidth
        {
            get { return ((PrefYAxis2D)config).ZoneWidth; }
            set { ((PrefYAxis2D)config).ZoneWidth = value; }
        }

		/// <summary>
		/// The range ignores sample data: the lower bound is FirstZone and the upper bound is
		/// FirstZone plus n zone widths, n being the dimension minus 1 of the first vector channel,
		/// at least 1; with FirstZone 0, ZoneWidth 2 and dimension 5 this gives [0, 8], with no
		/// margin.
		/// </summary>
		protected override PointF GetMinMax(TimeRange range)
        {
            PointF result = new PointF((float)FirstZone, 1);
            foreach (ChannelRef channel in channelRefs)
            {
                if (channel is VectorChannelRef)
                {
                    result.Y = Math.Max(1, ((VectorChannelRef)channel).GetDimension() - 1);
                    break;
                }
            }
            result.Y = (float)(FirstZone + result.Y * ZoneWidth);
            return result;
        }

        /// <summary>
        /// Called from the base constructor, with no PlrMode choice here.
        /// </summary>
        public override PrefYAxis GetPreferences()
        {
            return Preferences.YAxis2D;
        }

        #region XML Saving
        // saves this item to XML
        protected override void InternalSaveToXml(XmlTextWriter xmlOut)
        {
            // The zone settings follow the base elements in the same node.
            base.InternalSaveToXml(xmlOut);
            PrefYAxis2D prefAxis = this.config as PrefYAxis2D;

            XmlHelper.AddElement(xmlOut, "FirstZone", prefAxis.FirstZone);
            XmlHelper.AddElement(xmlOut, "ZoneWidth", prefAxis.ZoneWidth);
        }

        // loads this item from xml
        protected override void InternalLoadFromXml(XmlNode axisNode, int version)
        {
            // Base loading runs first; missing zone elements keep the current values.
            base.InternalLoadFromXml(axisNode, version);

            PrefYAxis2D prefAxis = this.config as PrefYAxis2D;
            prefAxis.FirstZone = XmlHelper.LoadElementDouble(axisNode, "FirstZone", prefAxis.FirstZone);
            prefAxis.ZoneWidth = XmlHelper.LoadElementDouble(axisNode, "ZoneWidth", prefAxis.ZoneWidth);
        }
        #endregion
    }
}
