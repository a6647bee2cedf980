/*
 * Keeps one base frequency axis and any number of factor axes in step, so that each factor axis
 * shows the base range divided by the current value of the axis label with the same index.
 * ApplySettings builds, updates or drops factor axes from a settings list whose first entry is the
 * base axis and the rest are the factor axes in order. It also picks the one tick axis whose ticks
 * drive the shared tick list. Pan, zoom and autoscale change only the base scale, and CalcAxes
 * then carries the new range to every factor axis. The axis lists sorted by side are rebuilt
 * lazily whenever axesChanged is set.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace qualelia.View.FFT
{
	/// <summary>
	/// Negotiates between achsisbase and factoraxes
	/// </summary>
	class AbManager
	{
		private Manager manager;

		private AbSettings settings;
		/// <summary>
		/// The axis whose scale generates the shared tick list; it is the base axis or one of the
		/// factor axes.
		/// </summary>
		private Axis tickAxis;
		private DoubleTickList tickList;
		private AxisBase baseAxis;
		/// <summary>
		/// Index i here matches LabelManager.AxisLabels[i], whose CurrentValue is the factor of
		/// this axis.
		/// </summary>
		private List<AxisFactor> factorAxes;

		/// <summary>
		/// Marks axes, topLeftAxes and bottomRightAxes as stale; the getters rebuild them on the
		/// next read.
		/// </summary>
		private bool axesChanged;
		private List<Axis> axes;
		private List<Axis> topLeftAxes;
		private List<Axis> bottomRightAxes;

		private bool ignoreUpdate;

		#region Constructor

		/// <summary>
		/// The base axis starts hidden and is also the first tick axis, so the tick axis is never
		/// null.
		/// </summary>
		public AbManager(Manager manager)
		{
			this.manager = manager;
			this.settings = new AbSettings();
			this.baseAxis = new AxisBase(manager, this.settings.scaleType, new AxisBaseSettings());
			this.baseAxis.Control.Visible = false;
			this.manager.View.Controls.Add(this.baseAxis.Control);
			this.factorAxes = new List<AxisFactor>();
			this.tickAxis = baseAxis;
			this.tickList = new DoubleTickList();
			this.axesChanged = true;
			this.axes = new List<Axis>();
			this.topLeftAxes = new List<Axis>();
			this.bottomRightAxes = new List<Axis>();
		}

		#endregion

		#region Axis lists

		public AxisBase BaseAxis
		{
			get { return this.baseAxis; }
		}

		/// <summary>
		/// Updates the axes[], topLeftAxes[] and bottomRightAxes[] lists
		/// </summary>
		private void UpdateAxisLists()
		{
			// clear the lists first
			this.axes.Clear();
			this.topLeftAxes.Clear();
			this.bottomRightAxes.Clear();

			LayoutManager layManager = this.manager.LayoutManager;
			// Factor axes are added in reverse order, then the base axis, and the tick axis is
			// skipped in both loops so it can be added last.
			for (int i = this.factorAxes.Count - 1; i >= 0; i--)
			{
				if (!object.ReferenceEquals(this.factorAxes[i], this.tickAxis))
				{
					// add to the appropriate list
					this.axes.Add(factorAxes[i]);
					if (layManager.GetBasePos(this.factorAxes[i].Layout.Position) == Position.TopLeft)
					{
						this.topLeftAxes.Add(this.factorAxes[i]);
					}
					else
					{
						this.bottomRightAxes.Add(this.factorAxes[i]);
					}
				}
			}
			if (!object.ReferenceEquals(this.baseAxis, this.tickAxis))
			{
				// add to the appropriate list
				this.axes.Add(this.baseAxis);
				if (layManager.GetBasePos(this.baseAxis.Layout.Position) == Position.TopLeft)
				{
					this.topLeftAxes.Add(this.baseAxis);
				}
				else
				{
					this.bottomRightAxes.Add(this.baseAxis);
				}
			}
			// add the tick axis, which is guaranteed to be present
			this.axes.Add(this.tickAxis);
			// The tick axis always ends up last in axes and last in the list for its side.
			if (layManager.GetBasePos(this.tickAxis.Layout.Position) == Position.TopLeft)
			{
				this.topLeftAxes.Add(this.tickAxis);
			}
			else
			{
				this.bottomRightAxes.Add(this.tickAxis);
			}
		}

		public List<Axis> Axes
		{
			get
			{
				// The rebuild happens on first read after a change and clears the flag, so later
				// reads return the cached lists.
				if (this.axesChanged)
				{
					this.UpdateAxisLists();
					this.axesChanged = false;
				}
				return this.axes;
			}
		}
		public List<Axis> TopLeftAxes
		{
			get
			{
				if (this.axesChanged)
				{
					this.UpdateAxisLists();
					this.axesChanged = false;
				}
				return this.topLeftAxes;
			}
		}
		public List<Axis> BottomRightAxes
		{
			get
			{
				if (this.axesChanged)
				{
					this.UpdateAxisLists();
					this.axesChanged = false;
				}
				return this.bottomRightAxes;
			}
		}

		/// <summary>
		/// Checks if the axis is the only axis in it's position
		/// </summary>
		/// <param name="axis"></param>
		/// <returns></returns>
		public bool IsAlone(Axis axis)
		{
			if (this.axesChanged)
			{
				this.UpdateAxisLists();
				this.axesChanged = false;
			}
			// Only visible axes are counted, so an axis is alone when it is the single visible
			// axis on its side.
			if (axis.Layout.Position == Position.TopLeft)
			{
				return this.TopLeftAxes.FindAll(delegate(Axis a) { return a.Control.Visible;	} ).Count == 1;
			}
			else
			{
				return this.BottomRightAxes.FindAll(delegate(Axis a) { return a.Control.Visible; }).Count == 1;
			}
		}

		#endregion

		#region properties + settings

		public AbSettings Settings
		{
			get { return this.settings; }
		}
		/// <summary>
		/// Writes the base axis settings first and then one entry per factor axis, the same order
		/// ApplySettings reads back; the manual limits are taken from the current extremes of the
		/// base scale.
		/// </summary>
		public AbSettings CreateSettings()
		{
			AbSettings newSettings = this.settings.Clone();

			newSettings.manualMin = this.baseAxis.Scale.MinExtreme;
			newSettings.manualMax = this.baseAxis.Scale.MaxExtreme;

			List<AxisBaseSettings> axisList = new List<AxisBaseSettings>(this.factorAxes.Count + 1);
			axisList.Add(this.baseAxis.CreateSettings());

			foreach (AxisFactor axis in this.factorAxes)
			{
				axisList.Add(axis.CreateSettings());
			}

			newSettings.axisSettingsList = axisList;
			return newSettings;
		}

		public void ApplySettings(AbSettings settings, SettingsActions actions)
		{
			AbSettings oldSettings = this.settings;
			this.settings = settings.Clone();

			List<AxisBaseSettings> axisList = settings.axisSettingsList;

			// layReq collects every change that needs a new layout, so it is computed once at the
			// end.
			bool layReq = oldSettings.showUnits != settings.showUnits;

			// main axis
			layReq |= this.baseAxis.ApplySettings(axisList[0]);
			// The main axis is shown only while the view is active and showMain is set.
			bool b = this.manager.View.Active && settings.showMain;
			layReq |= this.baseAxis.Control.Visible != b;
			this.baseAxis.Control.Visible = b;

			// handle removal of factor axes
			while (axisList.Count > this.manager.LabelManager.AxisLabels.Count + 1)
			{
				// Entries are dropped from index 1, so surplus entries at the front of the factor
				// part go first: with 3 axis labels and 6 entries, entries 1 and 2 are removed and
				// the base entry plus the last 3 remain. This changes the list owned by the passed
				// settings.
				axisList.RemoveAt(1);
			}

			// handle addition + settings of factor axes
			double olddelta;
			AxisFactor axis;
			int i;
			// Existing factor axes take the settings at index i+1, and missing ones are created
			// and added to the view.
			for (i = 0; i < axisList.Count - 1; i++)
			{
				olddelta = this.manager.LabelManager.AxisLabels[i].CurrentValue;
				if (i < factorAxes.Count)
				{
					axis = this.factorAxes[i];
					layReq |= axis.ApplySettings(axisList[i+1]);
				}
				else
				{
					axis = new AxisFactor(this.manager, settings.scaleType, axisList[i+1]);
					this.manager.View.Controls.Add(axis.Control);
					this.factorAxes.Add(axis);
					layReq = true;
				}
				// The factor always follows the current value of the matching axis label, whatever
				// the settings say.
				if (axis.Factor != olddelta)
				{
					axis.Factor = olddelta;
					layReq = true;
				}
			}
			// Drops factor axes that have no settings entry left; j stays fixed because RemoveAt
			// moves the next axis down to j.
			int j = axisList.Count - 1;
			while (j < factorAxes.Count)
			{
				this.manager.View.Controls.Remove(this.factorAxes[j].Control);
				this.factorAxes.RemoveAt(j);
				layReq = true;
			}

			// decide which of the present axes should become the tickaxis
			Axis old = this.tickAxis;
			// FindIndex gives the first flagged entry or -1; the base axis is used when it is
			// flagged itself or nothing else is, otherwise the flagged factor axis at tickIndex-1.
			int tickIndex = axisList.FindIndex(delegate(AxisBaseSettings s) { return s.TickGenerator; });
			if (axisList[0].TickGenerator || tickIndex < 1)
			{
				this.tickAxis = this.baseAxis;
			}
			else
			{
				this.tickAxis = this.factorAxes[tickIndex-1];
			}
			if (!object.ReferenceEquals(old, this.tickAxis))
			{
				// Markers belong to the old tick axis, so they are reset when it changes.
				this.manager.MarkerManager.Reset();
				layReq = true;
			}
			// base axis scale settings
			if (UpdateBaseExtremes())
			{
				// A new base range drops any zoom before the layout is redone.
				this.manager.View.ZoomClear(false);
				layReq = true;
			}
			if (layReq)
			{
				// A temporary Graphics is enough to measure the axes and is disposed right after
				// CalcAxes.
				using (System.Drawing.Graphics g = this.manager.View.CreateGraphics())
				{
					this.CalcAxes(g);
				}
				this.UpdatePositions();
                this.axesChanged = true;
				actions.FullLayout = true;
			}
		}

		public bool IgnoreFactorUpdate
		{
			set { this.ignoreUpdate = value; }
		}

		/// <summary>
		/// Called for each refresh; only axes whose factor changed get a new layout, and
		/// valueLayout reports whether any layout changed.
		/// </summary>
		public void UpdateFactorAxes(System.Drawing.Graphics gfx, out bool valueLayout, out bool updateMarkers)
		{
			valueLayout = false;
			updateMarkers = false;

			bool update;
			AxisFactor tickFactor = this.tickAxis as AxisFactor;
			List<AxisFactor> changedAxes = this.ChangedFactorAxes();
			// If the tick axis itself changed factor, the shared ticks move, so the base axis and
			// every factor axis get a new layout and markers must update.
			if (tickFactor != null && changedAxes.Contains(tickFactor))
			{
				this.UpdateTickList();
				update = this.baseAxis.Layout.DoLayout(gfx);
				valueLayout |= update;
				this.baseAxis.Control.Invalidate();
                changedAxes = this.factorAxes;
				updateMarkers = true;
			}

			foreach (AxisFactor axis in changedAxes)
			{
				update = axis.Layout.DoLayout(gfx);
				valueLayout |= update;
				axis.Control.Invalidate();
			}
		}

		/// <summary>
		/// Updates the base axis range with the current curve extremes.
		/// <para/>
		/// Only does so for active curves
		/// </summary>
		/// <returns><b>true</b> if the range of the base axis changed</returns>
		public bool UpdateBaseExtremes()
		{
			// Starts with inverted infinities so the first active curve sets both limits.
			double max = double.NegativeInfinity;
			double min = double.PositiveInfinity;
			
			ScaleDouble scale = this.baseAxis.Scale;

			List<Curve> activeCurves = this.manager.AcManager.Curves.FindAll(delegate(Curve c) { return c.IsActive(); });

			foreach (Curve curve in activeCurves)
			{
				if (max < curve.MaxFreq)
				{
					max = curve.MaxFreq;
				}
				// The lower limit is the smallest DeltaFreq, not a minimum frequency: curves with
				// MaxFreq 500 and 1000 and DeltaFreq 2 and 1 give the range 1 to 1000, and 0 to
				// 1000 on a linear scale.
				if (min > curve.DeltaFreq)
				{
					min = curve.DeltaFreq;
				}
			}
			// only a linear scale starts at frequency 0, a log scale can't cope with 0
			if (scale.Type == ScaleType.Linear)
			{
				min = 0;
			}

			if (this.settings.manualScale)
			{
				// Invalid manual limits turn manual scaling off. Valid limits replace max, but min
				// only rises: manual 10 to 200 with curves giving 0 results in 10 to 200.
				if (this.settings.manualMin >= this.settings.manualMax)
				{
					this.settings.manualScale = false;
				}
				else
				{
					max = this.settings.manualMax;
					if (this.settings.manualMin > min)
					{
						min = this.settings.manualMin;
                    }
				}
			}

			// Without active curves min or max stays infinite, so the range is left as it is,
			// unless valid manual limits apply on a linear scale.
			if (!double.IsInfinity(min) && !double.IsInfinity(max))
			{
				if (scale.MinExtreme != min || scale.MaxExtreme != max)
				{
					scale.SetExtremeRange(min, max);
					scale.SetRange(min, max);
					return true;
				}
			}
			return false;
		}

		public void UpdatePositions()
		{
			Position oldP;
			// A stale flag carries over, so positions that moved only add to pending changes.
			bool newAxes = this.axesChanged;
			oldP = this.baseAxis.Layout.Position;
			this.baseAxis.Layout.Position = this.manager.LayoutManager.GetBasePos(this.baseAxis.PrefPos);
			if (oldP != this.baseAxis.Layout.Position)
			{
				newAxes = true;
			}
			foreach (AxisFactor axis in this.factorAxes)
			{
				oldP = axis.Layout.Position;
				axis.Layout.Position = this.manager.LayoutManager.GetBasePos(axis.PrefPos);
				if (oldP != axis.Layout.Position)
				{
					newAxes = true;
				}
			}
			this.axesChanged |= newAxes;
		}

		/// <summary>
		/// The base axis is only hidden, while a factor axis is removed together with the axis
		/// label at the same index, which keeps both lists aligned.
		/// </summary>
		private void InternalRemove(Axis axis)
		{
			// remove from lists
			if (object.ReferenceEquals(axis, this.baseAxis))
			{
				this.settings.showMain = false;
				this.baseAxis.Control.Visible = false;
			}
			else if (this.factorAxes.IndexOf(axis as AxisFactor) >= 0)
			{
				int i = this.factorAxes.IndexOf(axis as AxisFactor);
				this.axesChanged = true;
				this.factorAxes.RemoveAt(i);
				this.manager.LabelManager.HideAxis(i);
				this.manager.View.Controls.Remove(axis.Control);
			}
			// if the removed axis is the tickaxis we set another axis as tickaxis
			if (object.ReferenceEquals(this.tickAxis, axis))
			{
                // A new tick axis is picked in this order: the visible base axis, then the first
                // factor axis, then the hidden base axis.
                if (this.baseAxis.Control.Visible)
                {
                    this.tickAxis = this.baseAxis;
				}
				else if (this.factorAxes.Count > 0)
				{
					this.tickAxis = this.factorAxes[0];
				}
				else
				{
					this.tickAxis = this.baseAxis;
				}
			}
			// refresh layout, markers and paint data
			this.manager.LayoutManager.DoLayout();
			this.manager.MarkerManager.Update();
			this.manager.CalcPaintData(null);
			this.manager.Invalidate();
		}

		/// <summary>
		/// Only axes that are visible in the cached axes list can be removed; the visible count is
		/// taken before removal.
		/// </summary>
		public void Remove(Axis axis)
		{
			List<Axis> visibleAxes = this.axes.FindAll(delegate(Axis a) { return a.Control.Visible; });
			if (visibleAxes.Contains(axis))
			{
				InternalRemove(axis);

				if (visibleAxes.Count == 1)
				{
					// if it's the last axis active we clear all curves and show the
					// base axis again
					this.manager.AcManager.Clear();
					// After the last visible axis goes, all curves are cleared and the base axis
					// becomes the tick axis again with showMain set.
					this.tickAxis = this.baseAxis;
					this.settings.showMain = true;
				}
			}
		}

		public bool Visible
		{
			set
			{
				// The base axis is shown only if showMain is also set, while factor axes follow
				// the value directly.
				this.baseAxis.Control.Visible = value && this.settings.showMain;
				foreach (AxisFactor axis in this.factorAxes)
				{
					axis.Control.Visible = value;
				}
			}
		}


		/// <summary>
		/// recalculate the axes, to be used when the range of the main axis has changed
		/// outside of the AxisManager.
		/// </summary>
		/// <returns><b>true</b> if the layout changed</returns>
		public bool CalcAxes(System.Drawing.Graphics gfx)
		{
			double factor;
			double min = this.baseAxis.CurrentScale.Min;
			double max = this.baseAxis.CurrentScale.Max;
			int i;
			for (i = 0; i < this.factorAxes.Count; i++)
			{
				factor = this.manager.LabelManager.AxisLabels[i].CurrentValue;
				// Each factor axis shows the base range divided by its factor, for example 0 to
				// 1000 Hz with factor 50 gives 0 to 20.
				this.factorAxes[i].CurrentScale.SetRange(min / factor, max / factor);
			}
			this.UpdateTickList();

			bool layout;
			
			layout = this.baseAxis.Layout.DoLayout(gfx);
			this.baseAxis.Control.Invalidate();

			foreach (AxisFactor axis in this.factorAxes)
			{
				layout |= axis.Layout.DoLayout(gfx);
				axis.Control.Invalidate();
			}
			return layout;
		}

		/// <summary>
		/// Checks if there are new factor axes or if factors have changed
		/// </summary>
		/// <returns>changed factor axes</returns>
		private List<AxisFactor> ChangedFactorAxes()
		{
			double maxfreq = double.NegativeInfinity;
			double minfreq = double.PositiveInfinity;
            List<Curve> activeCurves = this.manager.AcManager.Curves.FindAll(delegate(Curve c) { return c.IsActive(); });
			foreach (Curve curve in activeCurves)
			{
				maxfreq = Math.Max(maxfreq, curve.MaxFreq);
				minfreq = Math.Min(minfreq, curve.DeltaFreq);
			}

			// a factor that is too small or too large will not have any effect
			double minFactor = Math.Min(0.001, minfreq / 1000);
			// With no active curves minfreq and maxfreq stay infinite, which gives the bounds
			// 0.001 and 1000; with DeltaFreq 0.5 and MaxFreq 2000 they become 0.0005 and 2000000.
			double maxFactor = Math.Max(1000, maxfreq * 1000);

			double min = this.baseAxis.CurrentScale.Min;
			double max = this.baseAxis.CurrentScale.Max;

			List<AxisFactor> changedAxes = new List<AxisFactor>(this.factorAxes.Count);
			double factor;
			int i;
			for (i = 0; i < this.factorAxes.Count; i++)
			{
				// check if the factor change or if new axis appeared
				factor = this.manager.LabelManager.AxisLabels[i].CurrentValue;
				// Factors outside the open bounds are ignored, and so is a factor that is
				// unchanged.
				if (factor > minFactor &&  factor < maxFactor
					&& factor != this.factorAxes[i].Factor)
				{
					this.factorAxes[i].Factor = factor;
					changedAxes.Add(this.factorAxes[i]);
					this.factorAxes[i].CurrentScale.SetRange(min / factor, max / factor);
				}
			}
			return changedAxes;
		}

		public DoubleTickList TickList
		{
			// Returns a clone, so callers cannot change the shared tick list.
			get { return this.tickList.Clone(); }
		}
		public void UpdateTickList()
		{
			// Ticks come from the current scale of the tick axis.
			this.tickList = this.tickAxis.CurrentScale.CalcTicks(this.tickAxis);
		
			AxisFactor factorAxis = this.tickAxis as AxisFactor;
			if (factorAxis != null)
			{
				double factor = factorAxis.Factor;
               
				foreach (DoubleTick dt in this.tickList.ticks)
				{
					// Factor axis ticks are scaled back into base units, for example a tick at 4
					// on an axis with factor 50 becomes 200.
					dt.value *= factor;
				}
			}
		}
		public Axis TickAxis
		{
			get { return this.tickAxis; }
		}

		#endregion

		#region IAxes Members

		public bool IsZoomed()
		{
			return this.baseAxis.IsZoomed();
		}

		public bool IsPanning()
		{
			foreach (Axis axis in this.axes)
			{
				if (axis.Control.IsPanning())
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Pan, zoom and autoscale act only on the base scale and then carry the result to the
		/// factor axes; fullLayReq is only ever set, never cleared.
		/// </summary>
		public bool AutoScale(System.Drawing.Graphics gfx, ref bool fullLayReq)
		{
			if (this.baseAxis.AutoScale())
			{
				fullLayReq |= this.CalcAxes(gfx);
				return true;
			}
			return false;
		}

		public bool Pan(int pixFrom, int pixTo, System.Drawing.Graphics gfx, ref bool fullLayReq)
		{
			if (this.baseAxis.CurrentScale.Pan(pixFrom, pixTo))
			{
				fullLayReq |= this.CalcAxes(gfx);
				return true;
			}
			return false;
		}

		public bool Zoom(double fctZoomCenter, float fctZoom, System.Drawing.Graphics gfx, ref bool fullLayReq)
		{
			if (this.baseAxis.CurrentScale.Zoom(fctZoomCenter, fctZoom))
			{
				fullLayReq |= this.CalcAxes(gfx);
				return true;
			}
			return false;
		}

		#endregion

		#region XML

		/// <summary>
		/// Writes the manager settings, then the base axis, then each factor axis, the order
		/// LoadFromXml relies on.
		/// </summary>
		public void SaveToXml(XmlTextWriter xmlOut)
		{
			xmlOut.WriteStartElement("AbManager");
			this.settings.SaveToXml(xmlOut);
			this.baseAxis.CreateSettings().SaveToXml(xmlOut);
			foreach (AxisFactor axis in this.factorAxes)
			{
				axis.CreateSettings().SaveToXml(xmlOut);
			}
			xmlOut.WriteEndElement();
		}

		public static AbSettings LoadFromXml(XmlNode xmlIn)
		{
			AbSettings settings = new AbSettings();
			xmlIn = xmlIn["AbManager"];
			if (xmlIn != null)
			{
				settings = AbSettings.LoadFromXml(xmlIn);
				// AxisBase children are read in document order, so the first entry becomes the
				// base axis settings; a missing AbManager element yields default settings.
				XmlNodeList nodes = xmlIn.SelectNodes("child::AxisBase");
				foreach (XmlNode node in nodes)
				{
					settings.axisSettingsList.Add(AxisBaseSettings.LoadFromXml(node));
				}
			}

			return settings;
		}

		#endregion
	}
}
