/*
 * Maps measured values to colours: a lookup table of int colour values is rebuilt from the
 * configured ColorList after each layout or change, and GetColor indexes it by a fraction of the
 * axis range. OnLayout picks an inline or not-inline layout from the manager's orientation and
 * sizes the axis rectangle. OnChange does nothing until OnLayout has set a layout. The value range
 * comes from the first channel of the graph's first y-axis and falls back to 0..100 without data.
 * Colour settings are written to and read from XML alongside the base axis settings.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Xml;
using qualelia.View.Utility;
using qualelia.Client.Data;

namespace qualelia.View.GraphMan
{
	/// <summary>
	/// Axis that maps values to colors.
	/// </summary>
	public class ColorAxis : YAxis
	{
		/// <summary>
		/// Lookup table filled by UpdateColorRange with at least 1000 entries; GetNrColors reports
		/// 1 while it is still null.
		/// </summary>
		int[] colorRange;

		/// <summary>
		/// Creates a new ColorAxis.
		/// </summary>
		/// <param name="scale"></param>
		public ColorAxis(Scale scale) : this(null, scale) { }

		/// <summary>
		/// Creates a new ColorAxis.
		/// </summary>
		/// <param name="graph"></param>
		/// <param name="scale"></param>
		public ColorAxis(Graph2D graph, Scale scale) : base(graph, scale)
		{
		}

		public override PrefYAxis GetPreferences()
		{
			return Preferences.ColorAxis;
		}

		/// <summary>
		/// Gets the first complex channel.
		/// </summary>
		/// <returns></returns>
		public ChannelRef GetChannel()
		{
			// Reads the channels of graph.yAxises[0], not of this axis, and returns null when that
			// list is empty.
			List<ChannelRef> chanRefs = graph.yAxises[0].channelRefs;
			if (chanRefs.Count > 0) return chanRefs[0];
			return null;
		}

		/// <summary>
		/// Gets the number of analog channels.
		/// </summary>
		public override int NrAnalog
		{
			get { return graph.yAxises[0].channelRefs.Count; }
		}

		public override bool AllowScaleChanges
		{
			get
			{
				return config.ScaleMode != ScaleModeEnum.Manual;
			}
		}

		/// <summary>
		/// Does the layouting and calculates the size needed by all YAxises.
		/// </summary>
		/// <param name="g"></param>
		/// <param name="rectInner"></param>
		/// <returns></returns>
		public override int OnLayout(Graphics g, Rectangle rectOuter, Rectangle rectInner)
		{
			// Left/right orientations get the not-inline layout with bReverse set, and top/bottom
			// orientations get the inline layout without it; any other value keeps the previous
			// layout.
			switch (manager.LayoutType)
			{
				case LayoutType.LeftToRight:
					layout = new ColorAxisLayoutNotInline(this, false);
					this.bReverse = true;
					break;
				case LayoutType.RightToLeft:
					layout = new ColorAxisLayoutNotInline(this, true);
					this.bReverse = true;
					break;
				case LayoutType.TopToBottom:
					layout = new ColorAxisLayoutInline(this, false);
					this.bReverse = false;
					break;
				case LayoutType.BottomToTop:
					layout = new ColorAxisLayoutInline(this, true);
					this.bReverse = false;
					break;
			}
			layout.SetDrawingLimits(rectOuter, rectInner);
			int nSizeNeeded = this.layout.OnLayout(g, ZoomedScale);
			
			// The needed size becomes the width in horizontal layouts and the height otherwise;
			// OnChange later compares a new size against rectAll.Width.
			if (manager.IsLayoutHorizontal)
				rectAll = new Rectangle(rectInner.Location, new Size(nSizeNeeded, rectInner.Height));
			else
				rectAll = new Rectangle(rectInner.Location, new Size(rectInner.Width, nSizeNeeded));

			CreateControl();

			// The table length depends on pixelRange, so it is rebuilt after every layout.
			UpdateColorRange();

			// A hidden y-axis reserves no space, although the layout and colour table are still
			// built.
			return manager.Config.ShowYAxis ? nSizeNeeded : 0;
		}

		public override void OnChange()
		{
			if (layout == null)						// while loading this method may already be called (when setting the config)
				return;

			Graphics g = manager.CreateGraphics();
			int nNewSize = layout.OnLayout(g, ZoomedScale);
			g.Dispose();

			UpdateColorRange();							// color range may have changed

			UpdateScalingFactors();
			graph.UpdateContent(-1);				// repaint all rows

			if (control != null)
				control.Invalidate();

			bool HasPanelRectChanged = false;

			// Only horizontal layouts can report a changed panel rectangle; vertical ones always
			// pass false.
			if (manager.IsLayoutHorizontal)
			{
				HasPanelRectChanged = (nNewSize != rectAll.Width);		// the width has changed
			}

			manager.OnChanged(HasPanelRectChanged);		// could have changed (not for rows and channels)
		
		}

		public override AxisType AxisType
		{
			get { return AxisType.Color; }
		}

		/// <summary>
		/// Gets or sets the ColorList of this ColorAxis.
		/// </summary>
		public ColorList ColorList
		{
			get
			{
				return ((PrefColorAxis)config).ColorList;
			}
			set
			{
				((PrefColorAxis)config).ColorList = value.Clone();
			}
		}

		/// <summary>
		/// Gets a color for the given percentage
		/// </summary>
		/// <param name="percentage"></param>
		/// <returns></returns>
		public int GetColor(double percentage)
		{
			// With 1000 entries, 0.25 gives index 250; 1.0 gives 1000 and clamps to the last
			// entry, and negative fractions clamp to the first.
			int index = (int)(percentage * colorRange.Length);
			if (index < 0)
				return colorRange[0];
			else if (index >= colorRange.Length)
				return colorRange[colorRange.Length - 1];
			else
				return colorRange[index];
		}

		public int GetNrColors()
		{
			if (colorRange == null)
				return 1;
			return colorRange.Length;
		}

		/// <summary>
		/// Updates the color range array.
		/// </summary>
		protected void UpdateColorRange()
		{
			// Uses one entry per pixel when pixelRange exceeds 1000, otherwise 1000 entries.
			int nrColors = Math.Max(pixelRange, 1000);
			colorRange = new int[nrColors];

			ColorList colors = ColorList;

			if (colors.UsePositions)
			{
				// Entry i samples the value i/n*range+min; for X=0, Y=50 and n=1000, entry 500
				// gets the colour at 25.
				double min = X, range = Y - X;
				// loop over all colors in colorlist
				// set color at each step
				for (int i = 0; i < colorRange.Length; i++)
					colorRange[i] = colors.GetColor((double)i / nrColors * range + min);
				
				// Each positioned stop then overwrites its own entry so its exact colour appears;
				// a stop at exactly Y maps to index n and is written to the last entry, and stops
				// outside X..Y are skipped.
				for (int step = 0; step < colors.Positions.Count; step++)
				{
					int pos = (int)((colors.Positions[step] - min) / range * colorRange.Length);

					// check if the position does not fall out of the array
					if (pos >= 0 && pos < colorRange.Length)
						colorRange[pos] = colors.Colors[step];
					else if (pos == colorRange.Length)
						colorRange[colorRange.Length - 1] = colors.Colors[step];

				}
			}
			else	// ignore positions
			{
				// Without positions the list is sampled by fraction, from 0 up to (n-1)/n.
				for (int i = 0; i < colorRange.Length; i++)
					colorRange[i] = colors.GetColor((double)i / nrColors);
			}
		}

		/// <summary>
		/// Gets the min and max value for the specified range.
		/// </summary>
		/// <param name="range"></param>
		/// <returns></returns>
		protected override PointF GetMinMax(TimeRange range) 
		{
			// Sentinels stay in place when there is no channel or no data, which the check below
			// turns into the range 0..100.
			PointF minMax = new PointF(float.MaxValue, float.MinValue);
			ChannelRef chanRef = GetChannel();
			// get data
			if (chanRef != null)
			{
				bool gotData;
				PointF p = chanRef.GetMinMax(range, true, out gotData);
				if (gotData)
					minMax = p;
			}

			// make range valid
			if (minMax.X == float.MaxValue)
				minMax = new PointF(0, 100);
			return minMax;
		}

		protected override void InternalSaveToXml(XmlTextWriter xmlOut)
		{
			base.InternalSaveToXml (xmlOut);

			string sColors, sPos;
			ColorList colors = ColorList;
			// Colours and positions are stored as two separate strings.
			colors.SaveToStrings(out sColors, out sPos);

			XmlHelper.AddElement(xmlOut, "Colors", sColors);
			XmlHelper.AddElement(xmlOut, "Positions", sPos);
			XmlHelper.AddElement(xmlOut, "UseIntermediateColors", colors.UseIntermediateColors);
		}

		protected override void InternalLoadFromXml(System.Xml.XmlNode axisNode, int version)
		{
			base.InternalLoadFromXml (axisNode, version);

			string colors = XmlHelper.LoadElementString(axisNode, "Colors", "");
			string pos = XmlHelper.LoadElementString(axisNode, "Positions", "");
			ColorList cl = ColorList;
			// Positions are read against the range X..Y that the base load has just restored.
			cl.LoadFromStrings(colors, pos, this.X, this.Y);

			bool intermediateColors = XmlHelper.LoadElementBool(axisNode, "UseIntermediateColors", cl.UseIntermediateColors);
			cl.UseIntermediateColors = intermediateColors;

			// UsePositions is not stored in XML; it is derived from the scale mode, so only manual
			// scaling uses absolute positions.
			cl.UsePositions = this.config.ScaleMode == ScaleModeEnum.Manual ? true : false;
		}
	}
}
