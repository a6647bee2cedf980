/*
 * Hosts a scope chart and wires its parts together: settings loaded from the registry, a toolbar,
 * a manager for value axes and curves, a trigger, a base axis, the chart and its overlays.
 * Settings go out as cloned snapshots through CreateSettings and come back through ApplySettings,
 * which only collects refresh flags and runs them once, in a fixed order, in ApplyActions. Live
 * data reaches the curves, the base value curve and the trigger through AdvanceTime.
 * CalcCurvePaintData turns the visible samples into pixel lists, and DoLayout splits the client
 * area into axis strips around the chart. Printing lays out again with printer graphics and
 * restores the screen layout afterwards.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.ComponentModel;
using System.Xml;

using qualelia.Client;
using qualelia.Client.Data;
using qualelia.Client.View;

using qualelia.View.Utility;

namespace qualelia.View.selleTro
{
    /// <summary>
    /// Print-capable control that owns every part of one scope panel; the ScopeView it receives
    /// supplies the toolbar, overview, signal grid and host.
    /// </summary>
    [ToolboxItem(false)]
	internal class ScopeManager : CustomPrintControl
	{		
		#region Constructor
		
		/// <summary>
		/// The order of construction matters: markerSettings must be loaded before InitToolbar
		/// reads it for the marker button image, the trigger must exist before AxisBase receives
		/// it, and avcManager must exist before ScopeChart receives it. DoLayout runs last because
		/// it reads the trigger, the axes and the resources.
		/// </summary>
		public ScopeManager(ScopeView view, bool plrHost)
		{
            AllowDrop = true;
            this.view = view;
            
            // Shared buffers for pixel coordinates, sized 1000 up front; CalcCurvePaintData
            // refills them on every call instead of allocating new lists.
            xPixList = new FastList<int>(1000);
            yPixList = new FastList<int>(1000);

            printSettings = new PrintSettings();

            resources = Resources.LoadFromRegistry(plrHost);
            generalSettings = ScopeGeneralSettings.LoadFromRegistry();
            layoutSettings = ScopeLayoutSettings.LoadFromRegistry();
            markerSettings = ScopeMarkerSettings.LoadFromRegistry();

            InitToolbar();

            avcManager = new AvCManager(this);
            triggerSettings = TriggerSettings.LoadFromRegistry();
            trigger = ScopeTrigger.Create(this,triggerSettings);
            				

			axisBase = new AxisBase(this,trigger);			
			Controls.Add(axisBase.Control);

            chart = new ScopeChart(avcManager);
			Controls.Add(chart);

            overlayManager = new ScopeOverlay(this);
						
			view.BackColor = resources.BackColor;

            DoLayout();
        }

        /// <summary>
        /// Drops the curve-to-channel links on all curves and on the base axis value curve before
        /// the base disposal, whether or not disposing is true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            resources.Dispose();
            overlayManager.Dispose();

            // no back reference to channel -> otherwise whole graph is not garbage collected
            foreach (Curve c in avcManager.Curves) c.ChannelInfo = null;
            axisBase.ValueCurve.ChannelInfo = null;
           
            base.Dispose(disposing);
        }
        #endregion

        #region Synchronisation
               
		/// <summary>
		/// Builds a snapshot with cloned settings so that a caller can edit it without touching the
		/// live objects. Curve and value axis settings are stored by position, and ApplySettings
		/// reads them back by that same position.
		/// </summary>
		public ScopeManagerSettings CreateSettings()
		{			
			ScopeManagerSettings s = new ScopeManagerSettings();
			
            s.generalSettings = generalSettings.Clone();
            s.layoutSettings = layoutSettings.Clone();
            s.markerSettings = markerSettings.Clone();
            s.printSettings = printSettings.Clone();
            s.resourcesSettings = resources.Settings.Clone();
						
			foreach (Curve c in avcManager.Curves)
				s.curveSettingsList.Add(c.Settings.Clone());
			
            // Refreshes the base axis before its settings are cloned, so the snapshot carries the
            // current state.
            axisBase.CalcAllowedMemRange();
			s.axisBaseSettings = axisBase.Settings.Clone();
			
			foreach (AxisValue av in avcManager.ValueAxes)
				s.axisValueSettingsList.Add(av.CreateSettings());
            // A fixed trigger stores its curve as an index into the curve list; IndexOf yields -1
            // when the trigger curve is not in that list. The live triggerSettings are updated
            // here, before the clone.
            if (trigger is FixedTrigger)                
                triggerSettings.fixedTriggerSettings.curveIndex = avcManager.Curves.IndexOf(trigger.TriggerCurve);

			s.triggerSettings = triggerSettings.Clone();						
			
			return s;
		}
        
		/// <summary>
		/// Compares each settings group with the current one and does work only for groups that
		/// changed. Each change sets flags on one actions object, and all the refresh work runs
		/// once at the end, however many groups changed.
		/// </summary>
		public void ApplySettings(ScopeManagerSettings newSettings)
		{
            ScopeSettingsActions actions = new ScopeSettingsActions();           
		    
			printSettings = newSettings.printSettings.Clone();

            // Resource changes affect colours everywhere, so the grid, the overlays and the whole
            // view are refreshed; only a font change forces a new manager layout, because DoLayout
            // measures strip widths through the resources.
            if (!resources.Settings.Equals(newSettings.resourcesSettings))
            {
                if (!newSettings.resourcesSettings.font.Equals(resources.Settings.font))              
                    actions.doManagerLayout = true;
                resources.ApplySettings(newSettings.resourcesSettings);   
                view.BackColor = resources.BackColor;
                actions.updateGrid = true;
                actions.updateOverlays = true;
                actions.invalidateView = true;
            }

            if (!generalSettings.Equals(newSettings.generalSettings))
            {
                ScopeGeneralSettings c = newSettings.generalSettings.Clone();              
				
                // The overview is shown only when at least one curve exists and the setting asks
                // for it.
                view.Overview.Visible = Active && c.showOverview;
                view.ToolBar.Visible = c.showToolbar;
                if (generalSettings.showGridlines != c.showGridlines)
                    actions.invalidateChart = true;
                if (view.Overview.Visible)
                    actions.updateOverview = true;
                actions.doManagerLayout = true;
                actions.doViewLayout = true;               
                generalSettings = c;
            }

            if (!markerSettings.Equals(newSettings.markerSettings))
            {
                markerSettings = newSettings.markerSettings.Clone();               
                UpdateBtnShowMarkersImage();
                actions.updateGridColumns = true;               
                actions.updateOverlays = true;                
            }

			// The snapshot lists are indexed by the current counts, so newSettings must hold at
			// least as many curve and value axis entries as there are now, in the same order, as
			// CreateSettings produces.
			for (int i = 0; i < avcManager.Curves.Count; i++)
                avcManager.Curves[i].ApplySettings(newSettings.curveSettingsList[i],actions);

			axisBase.ApplySettings(newSettings.axisBaseSettings,actions);
			
			for (int i = 0; i < avcManager.ValueAxes.Count; i++)
				avcManager.ValueAxes[i].ApplySettings(newSettings.axisValueSettingsList[i],actions);
						
			// A new trigger type needs a new trigger object, and the old one removes its toolbar
			// items first; with the same type the existing trigger takes the settings.
			if (triggerSettings.activeType != newSettings.triggerSettings.activeType)
			{
			    trigger.RemoveToolBarItems(view.ToolBar);
			                 
                triggerSettings = newSettings.triggerSettings.Clone();                
				trigger = ScopeTrigger.Create(this,triggerSettings);	  			
			}
			else
			{
				triggerSettings = newSettings.triggerSettings.Clone();                								
				trigger.ApplySettings(triggerSettings,actions);	
			}

			ApplyActions(actions);           
		}	

        /// <summary>
        /// Runs the flagged work in a fixed order: view layout before manager layout, layout before
        /// paint data, and paint data before overlays, overview and grid.
        /// </summary>
        public void ApplyActions(ScopeSettingsActions actions)
        {
            if (actions.doViewLayout)
                view.DoLayout();
            if (actions.doManagerLayout)
                DoLayout();
            if (actions.checkMemLength)
                CheckMemoryLength();
            if (actions.calcCurvePaintData) // must be called after doLayout
                CalcCurvePaintData(null, false);
            if (actions.updateOverlays)
                overlayManager.UpdateOverlays();
            if (actions.updateOverview)
                view.Overview.CalcAll(true);
            // A full grid update takes the place of the three partial grid updates below.
            if (actions.updateGrid)
                view.SignalGrid.UpdateAll();
            else
            {
                if (actions.updateGridData) view.SignalGrid.UpdateGridSource();              
                if (actions.updateGridColumns) view.SignalGrid.OnColumnVisibilyChanged();
                if (actions.updateGridValues) view.SignalGrid.UpdateMarkerValues();
            }
            // Only the widest invalidation runs; invalidating the view with its children already
            // covers this control and the chart.
            if (actions.invalidateView) view.Invalidate(true);
            else if (actions.invalidateManager) Invalidate(true);
            else if (actions.invalidateChart) chart.Invalidate();
        }
 
		/// <summary>
		/// Writes each settings group in turn, with the fixed trigger curve index refreshed first,
		/// as in CreateSettings.
		/// </summary>
		public void SaveToXml(XmlTextWriter xmlOut)
		{
			resources.SaveToXml(xmlOut);
			printSettings.SaveToXml(xmlOut);
			
			generalSettings.SaveToXml(xmlOut);
			layoutSettings.SaveToXml(xmlOut);
            markerSettings.SaveToXml(xmlOut);
			axisBase.SaveToXml(xmlOut);
			avcManager.SaveToXml(xmlOut);
            if (trigger is FixedTrigger)            
                triggerSettings.fixedTriggerSettings.curveIndex = avcManager.Curves.IndexOf(trigger.TriggerCurve);            
			triggerSettings.SaveToXml(xmlOut);			
		}				     

		/// <summary>
		/// Restores state from XML: toolbar visibility, layout alignment and marker image first,
		/// then curves and axes inside a suspended layout. The old trigger removes its toolbar
		/// items before the new trigger is created.
		/// </summary>
		public void LoadFromXml(XmlNode node)
		{
			resources.LoadFromXml(node);
			printSettings.LoadFromXml(node);
            generalSettings = ScopeGeneralSettings.LoadFromXml(node);
            view.ToolBar.Visible = generalSettings.showToolbar;
			// ApplyLayout sets alignment on the base axis and on the value axes that exist at this
			// point, which is before avcManager loads its axes.
			ApplyLayout(ScopeLayoutSettings.LoadFromXml(node));

            markerSettings = ScopeMarkerSettings.LoadFromXml(node);
            UpdateBtnShowMarkersImage();

            SuspendLayout();
			avcManager.LoadFromXml(node);			
            trigger.RemoveToolBarItems(view.ToolBar);
            triggerSettings = TriggerSettings.LoadFromXml(node);
            trigger = ScopeTrigger.Create(this, triggerSettings);
			axisBase.LoadFromXml(node);
			DoLayout();
            ResumeLayout();

            // Passing false restarts the trigger, memory length, overlays and overview like a
            // first curve, but leaves FirstCurveAdded false.
            OnFirstCurveAdded(false);
        }
		#endregion

        #region Properties
				         
		public IViewHost Host
		{
            get { return view.Host; }
		}

        public IChannelIdParser ChannelParser
		{
            get { return view.ChannelParser; }
        }
				
		public Resources Res
		{
			get {return resources;}
		}

        public ScopeLayoutSettings LaySettings
        {
            get { return layoutSettings; }
        }

        public ScopeMarkerSettings MarkerSettings
        {
            get { return markerSettings; }
        }

        public ScopeGeneralSettings GeneralSettings
        {
            get { return generalSettings; }
        }
				
		public ScopeChart Chart
		{
			get {return chart;}
		}
		
		public AxisBase BaseAxis
		{
			get {return axisBase;}
		}
		
		public AvCManager AxisCurveManager
		{
			get {return avcManager;}
		}

        public ScopeView View
        {
            get { return view; }
        }

        public ScopeOverlay OverlayManager
        {
            get { return overlayManager; }
        }

        /// <summary>
        /// True once at least one curve exists; the overview visibility and the toolbar state
        /// depend on it.
        /// </summary>
        public bool Active
        {
            get { return avcManager.Curves.Count > 0; }
        }

        /// <summary>
        /// The first curve starts the full setup through OnFirstCurveAdded; each later curve only
        /// rechecks the memory length, since its timebase may widen the range.
        /// </summary>
        public void OnCurveAdded()
        {
            // setting up memory length for selleTro
            if (avcManager.Curves.Count == 1)
                OnFirstCurveAdded(true);
            else
                CheckMemoryLength();
        }

        /// <summary>
        /// Enabling the trigger here also clears any zoom and swaps the Play and Stop buttons,
        /// through the TriggerEnabled setter.
        /// </summary>
        public void OnFirstCurveAdded(bool setFirstCurveAdded)
        {
            // enable trigger for first curve
            TriggerEnabled = true;
            view.UpdateActiveState();
            firstCurveAdded = setFirstCurveAdded;
            CheckMemoryLength();
            overlayManager.UpdateOverlays();
            view.Overview.CalcAll(true);
        }

        public bool FirstCurveAdded
        {
            get { return firstCurveAdded; }
            set { firstCurveAdded = value; }
        }

        // return true if any active
        public bool CalcMinMaxTimebase(out long tbMin, out long tbMax)
        {
            tbMin = long.MaxValue;
            tbMax = long.MinValue;

            bool anyActive = false;

            foreach (Curve c in avcManager.Curves)
            {
                if (c.IsActive)
                {
                    anyActive = true;
                    tbMin = Math.Min(tbMin, c.ChannelInfo.Data.Timebase);
                    tbMax = Math.Max(tbMax, c.ChannelInfo.Data.Timebase);
                }
            }
            if (axisBase.ValueCurve.IsActive)
            {
                anyActive = true;
                tbMin = Math.Min(tbMin, axisBase.ValueCurve.ChannelInfo.Data.Timebase);
                tbMax = Math.Max(tbMax, axisBase.ValueCurve.ChannelInfo.Data.Timebase);
            }

            return anyActive;
        }

        /// <summary>
        /// Changes the shared memory length only when some curve is active, and then gives the same
        /// value to the base axis, its value curve and every curve. Dividing by a timebase gives a
        /// sample count, so mem uses the same units as the timebases.
        /// </summary>
        private void CheckMemoryLength()
        {
            long mem = axisBase.MemoryLength;
            long tbMin, tbMax;
            if (CalcMinMaxTimebase(out tbMin, out tbMax))
            {
                long samplesAtTbMin = mem / tbMin;
                long samplesAtTbMax = mem / tbMax;

                long newMem = mem;

                // Example: mem 1,000,000 with tbMin 1 gives 1,000,000 samples, above 150,000, so
                // newMem becomes 150,000; the floor below then raises it to 500,000. Both checks
                // use the original mem, and when both fire the minimum-samples rule wins because
                // it runs second.
                if (samplesAtTbMin > 150000)
                    newMem = 150000 * tbMin;

                if (samplesAtTbMax < Curve.MIN_SAMPLES)
                    newMem = Curve.MIN_SAMPLES * tbMax;


                // The floor of 500,000 is applied last, after both sample-count rules.
                if (newMem < 500000) newMem = 500000;

                axisBase.MemoryLength = newMem;
                axisBase.ValueCurve.MemoryLength = newMem;
                foreach (Curve c in avcManager.Curves)
                {
                    c.MemoryLength = newMem;
                }
            }
        }
                
        /// <summary>
        /// Removing the last value axis stops the trigger and updates the view's active state;
        /// while other value axes remain, nothing changes.
        /// </summary>
        public void OnValueAxisRemoved()
        {
            if (avcManager.ValueAxes.Count == 0)
            {            
                TriggerEnabled = false;
                view.UpdateActiveState();
            }
        }        

        /// <summary>
        /// Rebuilds the pixel data of every drawable curve, or only of the curves on the given
        /// value axis; a null or non-value axis means all curves. The samples counter adds the x
        /// points and each curve's y points times its width, and that total feeds the forced
        /// holdoff estimate.
        /// </summary>
        public void CalcCurvePaintData(Axis axis, bool updateForcedHoldoff)
        {	            
            List<Curve> drawableCurves;
            AxisValue av = axis as AxisValue;
            if (av == null)
                drawableCurves = avcManager.Curves.FindAll(delegate(Curve c) { return c.IsDrawable; });
            else
                drawableCurves = avcManager.GetCurves(av).FindAll(delegate(Curve c) { return c.IsDrawable; });

            foreach (Curve c in drawableCurves)
                c.ClearPaintData();
			
			
            int samples = 0;

            // for inline paint calculation we always use the linear time representation Y = F(T)
            if (axisBase.Mode == AxisBaseMode.Time)
            {
                // we store the curves in dictionary regarding their timebase
                // for every timebase we transform the time values
                // than we call calcvi for every curve
                // this avoids multiple timebased transoformation                

                Dictionary<int, List<Curve>> timebaseCurveMap = new Dictionary<int, List<Curve>>();
                // Groups curves by timebase so that the x-to-pixel transform runs once per
                // timebase and not once per curve.
                foreach (Curve c in drawableCurves)
                {
                    if (!timebaseCurveMap.ContainsKey(c.ChannelInfo.Data.Timebase))
                        timebaseCurveMap.Add(c.ChannelInfo.Data.Timebase, new List<Curve>(new Curve[] { c }));
                    else
                        timebaseCurveMap[c.ChannelInfo.Data.Timebase].Add(c);
                }
                
                
                // Because xPixList is refilled for each timebase, every curve of a group must be
                // computed inside this iteration. drawStart comes from the group's first curve, so
                // all curves that share a timebase are treated as having the same draw offset.
                // Example: an offset sum of 5000 at timebase 100 gives sampleStart 50; a
                // VisibleRange of 2000 adds 20 samples, and SAMPLES_EXTRA 3 gives sampleEnd 73,
                // which is 24 points.
                foreach (KeyValuePair<int, List<Curve>> kvp in timebaseCurveMap)
                {
                    // calc the index at left side for current timebase
                    int drawStart = kvp.Value[0].DrawTimeRefOffset;

                    // calc curve indices for current timebase
                    int sampleStart = (int)((axisBase.MaxExtremeOffset + axisBase.VisibleOffset - drawStart) / kvp.Key);
                    int sampleEnd = sampleStart + (int)(axisBase.VisibleRange / kvp.Key) + SAMPLES_EXTRA;

                    // calc yValues for current timebase

                    long refValue = axisBase.MaxExtreme + axisBase.MaxExtremeOffset - drawStart - sampleStart * kvp.Key;
                    axisBase.TransformToPixel(xPixList, refValue, sampleEnd - sampleStart + 1, kvp.Key);

                    samples += xPixList.Count;
                    foreach (Curve crv in kvp.Value)
                    {
                        crv.CalcPaintData(xPixList, yPixList, sampleStart, sampleEnd);
                        samples += yPixList.Count * crv.Width;
                    }
                }
            }
            else
            {
                // In the other mode, the x positions come from the base axis value curve, and all
                // curves use the sample span and timebase of that curve.
                long sampleStart;
                long sampleEnd;
                axisBase.TransformToPixel(xPixList, out sampleStart, out sampleEnd);
                samples += xPixList.Count;
                // With no x pixels there is nothing to pair with y values, so the curves keep the
                // empty paint data cleared above.
                if (xPixList.Count > 0)
                {
                    foreach (Curve crv in drawableCurves)
                    {
                        crv.CalcPaintData(xPixList, yPixList, sampleStart, sampleEnd, axisBase.ValueCurve.ChannelInfo.Data.Timebase);
                        samples += yPixList.Count * crv.Width;
                    }
                }
            }            

            // Active overlay interactions are refreshed after the pixel data changes, and the
            // grid's base marker values likewise.
            if (overlayManager.InInteractionMode) overlayManager.InteractionUpdate();

            if (view.SignalGrid != null) 
                view.SignalGrid.UpdateBaseMarkerValues();

            // Example: 100,000 samples in Curves mode give 250,000 + 100,000 / 5 * 25 = 750,000;
            // the other mode starts from 450,000. At 50,000 samples or fewer the holdoff is 0.
            if (updateForcedHoldoff)                            
                // the holdoff calculation for points over 50.000 is not linear
                // to hold a speed of ~ 5 fps for paint, we have to calc some larger holdoff times for these cases
                // this magic numbers are calculated on a 3 GHz P4, may be we will get more idle time on faster systems..
                Trigger.ForcedHoldoff = (samples > 50000) ? 
                    (
                    ((axisBase.Mode == AxisBaseMode.Time) ? 250000 : 450000) + // calculation time per resolution spread plus zero order 
                     samples / 5 * 25) // some calc time per sample
                     : 0; // no offset for small amount of samples
        }


        // intern layout alignment movements
        private void ApplyLayout(ScopeLayoutSettings ls)
        {
            // Stores the layout settings and copies the alignment and the flip flags to the base
            // axis and to every current value axis; it does no layout itself.
            layoutSettings = ls;
            axisBase.Layout.Align = ls.baseAxisAlign;
            axisBase.Layout.Flipped = ls.baseAxisFlipped;

            foreach (AxisValue av in avcManager.ValueAxes)
            {
                av.Layout.Align = ls.ValueAxisAlign;
                av.Layout.Flipped = ls.valueAxisFlipped;
            }
        }

        // suspend layout
        public void SuspendLayout()
        {
            // Counts nested calls so that only the outermost pair reaches the base methods.
            // Example: LoadFromXml suspends (1), DoLayout suspends (2) and resumes (1), and
            // LoadFromXml resumes (0), which triggers base.ResumeLayout. These methods hide the
            // Control methods and do not override them, so a call through a Control reference
            // skips the counter.
            if (suspendCounter == 0)
                base.SuspendLayout();
            suspendCounter++;
        }
        public void ResumeLayout()
        {
            suspendCounter--;
            // Extra resumes clamp the counter at zero and resume the base again.
            if (suspendCounter <= 0)
            {
                suspendCounter = 0;
                base.ResumeLayout();
            }
        }        

        public void DoLayout()
        {
            // A temporary Graphics is needed to measure text for the axis sizes, and it is
            // disposed right after.
            Graphics gfx = CreateGraphics();
            DoLayout(gfx);
            gfx.Dispose();
        }

        /// <summary>
        /// Takes a Graphics so that printing can lay out with printer measurements. It starts with
        /// a SIDESPACE margin on every side, places the axis strips inward and gives the chart
        /// whatever rectangle remains.
        /// </summary>
        public void DoLayout(Graphics gfx)
        {
            SuspendLayout();

            int top = SIDESPACE;
            int bottom = Height - SIDESPACE;
            int left = SIDESPACE;
            int right = Width - SIDESPACE;

            // get the trigger axis
            Axis triggerAxis = Trigger.TriggerAxis;

            // get top or left axes
            List<Axis> topLeftAxes = avcManager.TopLeftAxes.FindAll(delegate(Axis a) { return (a != triggerAxis); });

            // get bottom or right axes
            List<Axis> bottomRightAxes = avcManager.BottomRightAxes.FindAll(delegate(Axis a) { return (a != triggerAxis); });

            // The trigger axis is removed from both lists and appended to its own side, so it
            // always ends up in the strip next to the chart: vertical placement appends outward to
            // inward, and horizontal placement reverses the lists.
            if (triggerAxis != null)
            {
                if (triggerAxis.Layout.Pos == Position.TopLeft)
                    topLeftAxes.Add(triggerAxis);
                else
                    bottomRightAxes.Add(triggerAxis);
            }

            // w is the thickness of one horizontal axis strip and is used for the base axis or for
            // each horizontal value axis.
            int w = resources.HorLocalWidth(gfx);
            // Vertical mode: value axes stand at the left and right, and the base axis is a
            // horizontal strip above or below. Example: with Width 400 and left axes 40 and 30
            // wide, left goes 2, 42, 72, and the chart starts at 72.
            if (axisBase.Layout.Align == Alignment.Horizontal)
            {
                // base on top or left
                if (axisBase.Layout.Pos == Position.TopLeft)
                    top += w;
                // base on bottom or right
                else
                    bottom -= w;

                // do axes vertical    
                foreach (Axis a in topLeftAxes)
                {
                    a.Control.Location = new Point(left, top);
                    a.Control.Height = bottom - top;
                    // The pixel ratio must be updated after the control size is set, because
                    // Layout.DoLayout uses the scale to decide the width.
                    a.CurrentScale.UpdatePixelRatio(a.Control.PixelMin, a.Control.PixelMax);
                    left += (a.Control.Width = a.Layout.DoLayout(gfx, a.CurrentScale));
                }
                foreach (Axis a in bottomRightAxes)
                {
                    a.Control.Top = top;
                    a.Control.Height = bottom - top;
                    a.CurrentScale.UpdatePixelRatio(a.Control.PixelMin, a.Control.PixelMax);
                    // The width is assigned first, right moves inward by it, and then the control
                    // is placed at the new right edge.
                    right -= a.Control.Width = a.Layout.DoLayout(gfx, a.CurrentScale);
                    a.Control.Left = right;
                }

                // do base
                if (axisBase.Layout.Pos == Position.TopLeft)
                    axisBase.Control.Bounds = new Rectangle(left, top - w, right - left, w);
                else
                    axisBase.Control.Bounds = new Rectangle(left, bottom, right - left, w);
                axisBase.CurrentScale.UpdatePixelRatio(axisBase.Control.PixelMin, axisBase.Control.PixelMax);
                axisBase.Layout.DoLayout(gfx, axisBase.CurrentScale);
            }                       // horizontal alignment
            else
            {
                // do axes horizontal				
                top += w * avcManager.TopLeftAxes.Count;
                bottom -= w * avcManager.BottomRightAxes.Count;

                // do base
                if (axisBase.Layout.Pos == Position.TopLeft)
                {
                    axisBase.Control.Location = new Point(left, top);
                    axisBase.Control.Height = bottom - top;
                    axisBase.CurrentScale.UpdatePixelRatio(axisBase.Control.PixelMin, axisBase.Control.PixelMax);
                    left += (axisBase.Control.Width = axisBase.Layout.DoLayout(gfx, axisBase.CurrentScale));
                }
                else
                {
                    axisBase.Control.Top = top;
                    axisBase.Control.Height = bottom - top;
                    axisBase.CurrentScale.UpdatePixelRatio(axisBase.Control.PixelMin, axisBase.Control.PixelMax);
                    right -= axisBase.Control.Width = axisBase.Layout.DoLayout(gfx, axisBase.CurrentScale);
                    axisBase.Control.Left = right;
                }

                topLeftAxes.Reverse();
                bottomRightAxes.Reverse();

                // now do the axis
                int y = top - w;
                foreach (Axis a in topLeftAxes)
                {
                    a.Control.Bounds = new Rectangle(left, y, right - left, w);
                    a.CurrentScale.UpdatePixelRatio(a.Control.PixelMin, a.Control.PixelMax);
                    a.Layout.DoLayout(gfx, a.CurrentScale);
                    y -= w;
                }

                y = bottom;
                foreach (Axis a in bottomRightAxes)
                {
                    a.Control.Bounds = new Rectangle(left, y, right - left, w);
                    a.CurrentScale.UpdatePixelRatio(a.Control.PixelMin, a.Control.PixelMax);
                    a.Layout.DoLayout(gfx, a.CurrentScale);
                    y += w;
                }

            }
            // The chart gets the rectangle left after all axis strips are placed.
            chart.Bounds = new Rectangle(left, top, right - left, bottom - top);
            ResumeLayout();
        }
				
		#endregion        

        #region Trigger & Curve Member Functions

        public ScopeTrigger Trigger
        {
            get { return trigger; }
        }

        /// <summary>
        /// The Play button is enabled only while the trigger is stopped, and Stop only while it
        /// runs. Enabling also clears the zoom with a full update before the trigger starts; the
        /// trigger overlays and the overview are refreshed in both cases.
        /// </summary>
        public bool TriggerEnabled
        {
            get { return trigger.Enabled; }
            set
            {
                // playbutton works as inverted trigger->enabled state
                btnPlay.Enabled = !value;
                btnStop.Enabled = value;

                if (value)
                    ZoomClear(true);
                    
                trigger.Enabled = value;

                overlayManager.UpdateTriggerOverlays(true,true);
                view.Overview.Invalidate();
            }
        }
        #endregion

        #region Toolbar Control
        
        void InitToolbar()
        {
            // Button images are picked by fixed position in the shared toolbar image list; images
            // 11 to 14 are left for the marker button states.
            ImageList.ImageCollection images = Resources.ToolbarImages.Images;
            btnAutoColor = new ToolStripButton(Properties.Resources.AutoColor, images[0], new EventHandler(BtnAutoColorClick));
            btnAutoColor.DisplayStyle = ToolStripItemDisplayStyle.Image;
            
            btnAutoScaleAll = new ToolStripButton(Properties.Resources.AutoScaleAll,images[1], new EventHandler(BtnAutoScaleAllClick));
            btnAutoScaleAll.DisplayStyle = ToolStripItemDisplayStyle.Image;

            btnZoomUndo = new ToolStripButton(Properties.Resources.ZoomUndo,images[2], new EventHandler(BtnZoomUndoClick));
            btnZoomUndo.DisplayStyle = ToolStripItemDisplayStyle.Image;

            btnZoomClear = new ToolStripButton(Properties.Resources.ZoomClear, images[3], new EventHandler(BtnZoomClearClick));
            btnZoomClear.DisplayStyle = ToolStripItemDisplayStyle.Image;

            btnPlay = new ToolStripButton(Properties.Resources.Play, images[4], new EventHandler(BtnPlayClick));
            btnPlay.DisplayStyle = ToolStripItemDisplayStyle.Image;

            btnStop = new ToolStripButton(Properties.Resources.Stop, images[5], new EventHandler(BtnStopClick));
            btnStop.DisplayStyle = ToolStripItemDisplayStyle.Image;

            btnShowMarkers = new ToolStripDropDownButton(Properties.Resources.ShowMarkersText);
            btnShowMarkers.DisplayStyle = ToolStripItemDisplayStyle.Image;

            UpdateBtnShowMarkersImage();

            ImageList.ImageCollection smallImages = Resources.SmallToolbarImages.Images;
            // Each marker item's Tag is a two-bit mask: bit value 1 shows base markers and bit
            // value 2 shows value markers, so 0 hides both and 3 shows both.
            ToolStripItem item = btnShowMarkers.DropDownItems.Add(Properties.Resources.ShowMarkersNone, smallImages[4], new EventHandler(OnChangeMarkerVisibility));
            item.ImageScaling = ToolStripItemImageScaling.None;
            item.Tag = 0;

            item = btnShowMarkers.DropDownItems.Add(Properties.Resources.ShowMarkersBase, smallImages[5], new EventHandler(OnChangeMarkerVisibility));
            item.ImageScaling = ToolStripItemImageScaling.None;
            item.Tag = 1;

            item = btnShowMarkers.DropDownItems.Add(Properties.Resources.ShowMarkersValue, smallImages[6], new EventHandler(OnChangeMarkerVisibility));
            item.ImageScaling = ToolStripItemImageScaling.None;
            item.Tag = 2;

            item = btnShowMarkers.DropDownItems.Add(Properties.Resources.ShowMarkersAll, smallImages[7], new EventHandler(OnChangeMarkerVisibility));
            item.ImageScaling = ToolStripItemImageScaling.None;
            item.Tag = 3;

            // Every button goes onto the view's toolbar, in the order listed, and the toolbar is
            // forced visible.
            ToolStrip toolStrip =view.ToolBar;
            toolStrip.Visible = true;
            toolStrip.Items.AddRange(new ToolStripItem[] { 
                btnPlay,
				btnStop,
				btnAutoColor,
				btnAutoScaleAll,
				btnZoomUndo,
				btnZoomClear,
                btnShowMarkers
			}); 
        }

        private void UpdateBtnShowMarkersImage()
        {
            // Computes the same image index as OnChangeMarkerVisibility from the current flags.
            // Example: base shown and value hidden gives 11 + 1 = 12.
            btnShowMarkers.Image = Resources.ToolbarImages.Images[11 + ((markerSettings.showBaseMarkers) ? 1 : 0) + ((markerSettings.showValueMarkers) ? 2 : 0)];
        }

        private void OnChangeMarkerVisibility(object sender, EventArgs e)
        {
            ToolStripItem tsmi = sender as ToolStripItem;
            if (tsmi!=null)
            {
                // change bits
                int markerBits = (int)tsmi.Tag;
                btnShowMarkers.Image = Resources.ToolbarImages.Images[11 + markerBits];
                markerSettings.showBaseMarkers = (markerBits & 1) != 0;
                markerSettings.showValueMarkers = (markerBits & 2) != 0;
                overlayManager.UpdateOverlays();
                view.SignalGrid.OnColumnVisibilyChanged();
            }
        }
        void BtnAutoColorClick(object sender, EventArgs e)
        {
            // Reassigns the curve colours, then redraws this control and its children and reloads
            // the grid so its colours match.
            avcManager.SetAutoColors();                                    
            this.Invalidate(true);
            view.SignalGrid.UpdateGridSource();
            view.SignalGrid.Control.Invalidate();
        }

        void BtnAutoScaleAllClick(object sender,EventArgs e)
        {        
            // Only axes whose AutoScale reports a change get new paint data; the layout, the
            // trigger overlays and the redraw run once afterwards, and only if something changed.
            bool changed = false;
            List<AxisValue> axes = avcManager.ValueAxes;
            foreach (AxisValue av in axes)
                if (av.AutoScale())
                {
                    changed = true;
                    CalcCurvePaintData(av, false);
                }

            if (changed)
            {
                DoLayout();

                // now we calc the new trigger and the curves with a new calc
                overlayManager.UpdateTriggerOverlays(false,true);

                Invalidate(true);

                view.SignalGrid.UpdateValueMarkerValues();
            }
        }
        void BtnZoomUndoClick(object sender, EventArgs e)
		{
			// Steps the base axis and all value axes back together; the undo and clear buttons
			// stay enabled while the base axis is still zoomed.
			if (axisBase.IsZoomed)
			{
                BaseAxis.ZoomUndo();
                foreach (AxisValue av in avcManager.ValueAxes)
					av.ZoomUndo();
                btnZoomClear.Enabled = btnZoomUndo.Enabled = BaseAxis.IsZoomed;

				DoLayout();				
				CalcCurvePaintData(null,false);
                overlayManager.UpdateTriggerOverlays(true, true);
				overlayManager.UpdateMarkerBaseText();
                view.SignalGrid.UpdateMarkerValues();
                view.Overview.CalcMem(true);

			    Invalidate(true);
			}
		}

        void BtnZoomClearClick(object sender, EventArgs e)
        {
            ZoomClear(true);
        }

        void BtnPlayClick(object sender, EventArgs e)
        {
            if (!TriggerEnabled)
                TriggerEnabled = true;
        }

        void BtnStopClick(object sender, EventArgs e)
        {
            if (TriggerEnabled)
                TriggerEnabled = false;
        }

        /// <summary>
        /// Stops a running trigger before a rectangle zoom is applied and returns whether it was
        /// running.
        /// </summary>
        public bool OnRectZoomDrawn()
        {
            bool enabled = TriggerEnabled;
            if (enabled)
                TriggerEnabled = false;
            return enabled;
        }

        /// <summary>
        /// Runs after a rectangle zoom: it enables undo and clear and refreshes the trigger
        /// overlays, the marker text, the grid values and the overview memory.
        /// </summary>
        public void OnRectZoom()
        {
            btnZoomUndo.Enabled = true;
            btnZoomClear.Enabled = true;
            overlayManager.UpdateTriggerOverlays(true,true);
            overlayManager.UpdateMarkerBaseText();
            view.SignalGrid.UpdateMarkerValues();
            view.Overview.CalcMem(true);            
        }

        /// <summary>
        /// The zoom buttons are disabled even when nothing is zoomed. With update false the axes
        /// are reset but the layout and redraw are left to the caller; the TriggerEnabled setter
        /// passes true.
        /// </summary>
        public void ZoomClear(bool update)
        {
            btnZoomUndo.Enabled = btnZoomClear.Enabled = false;
            if (axisBase.IsZoomed)
            {
                BaseAxis.ZoomClear();
                foreach (AxisValue av in avcManager.ValueAxes)
                    av.ZoomClear();
                 
                if (update)
                {
                    DoLayout();
                    CalcCurvePaintData(null, false);
                    overlayManager.UpdateTriggerOverlays(true, true);
                    overlayManager.UpdateMarkerBaseText();
                    view.SignalGrid.UpdateMarkerValues();
                    view.Overview.CalcMem(true);                    
                    Invalidate(true);
                }
            }
        }

        #endregion


        #region Drag & Drop

        public bool DragAllowed
        {
            get { return dragStrings.Count > 0; }
        }


        public string[] DragStrings
        {
            get { return dragStrings.ToArray(); }
        }

        /// <summary>
        /// Accepts either a ChannelDragObject with channel ids or, failing that, one id read
        /// through the host from the clipboard data. Only analog and digital channels are kept, so
        /// a drop of other types leaves the list empty and the drop refused.
        /// </summary>
        private void SetDragStrings(IDataObject dataObject)
        {            
            ChannelType ct;
            IChannelIdParser p = ChannelParser;
            
	        ChannelDragObject Obj = (ChannelDragObject)dataObject.GetData(typeof(ChannelDragObject));                  

            // check drag object
            if (Obj!=null && Obj.Ids != null && Obj.Ids.Length > 0)                
            {                                    
                foreach (string id in Obj.Ids)
                {
                    ct = p.GetChannelType(id);
                    if (ct == ChannelType.Analog || ct == ChannelType.Digital)                                            
	                    dragStrings.Add(id);
                }	
            }
            else
            {
                string id = Host.GetChannelIdFromClipboard(dataObject);
                if (id != null)
                {
                    ct = p.GetChannelType(id);
                    if (ct == ChannelType.Analog || ct == ChannelType.Digital)                                            
	                    dragStrings.Add(id);
                }
            }
        }

        public void SetDragStrings(DragEventArgs drgevent)
        {
			// The list is created on the first drag and cleared on later ones, so the ids always
			// come from the current drag.
			if (dragStrings == null)
				dragStrings = new List<string>();
			else
				dragStrings.Clear();

            SetDragStrings(drgevent.Data);
            // The drop cursor shows the effects the source allows only when at least one usable
            // channel was found.
            drgevent.Effect = DragAllowed ? drgevent.AllowedEffect : DragDropEffects.None;
        }

        protected override void OnDragEnter(DragEventArgs drgevent)
        {
            SetDragStrings(drgevent);
        }

        /// <summary>
        /// Adds one curve per collected id; with no value axis the manager places the curves
        /// itself, otherwise they go onto the given axis.
        /// </summary>
        public void DropCurve(Axis axis)
        {
            AxisValue av = axis as AxisValue;

            if (av == null)            
                foreach (string channelId in dragStrings)
                    avcManager.AddCurve(channelId);            
            else            
                foreach (string channelId in dragStrings)                
                    avcManager.AddCurve(channelId, av);            
        }

        /// <summary>
        /// Uses the ids collected at drag enter; the drop data is not read again.
        /// </summary>
        protected override void OnDragDrop(DragEventArgs drgevent)
        {		            
            if (DragAllowed)
                DropCurve(null);
        }                       

        #endregion

        #region Child Event Behaviour

        public IMouseWheelHandler MouseWheelHandler
        {
            get { return mouseWheelHandler; }
            set { mouseWheelHandler = value; }
        }        

        /// <summary>
        /// Wheel steps go to whichever handler is set at the time; with none, they are ignored.
        /// </summary>
        public void ProcessMouseWheel(int delta)
        {
            if (mouseWheelHandler != null)
                mouseWheelHandler.HandleMouseWheel(delta);
        }


        /// <summary>
        /// Taking focus on a click lets the mouse wheel reach this control, since Windows Forms
        /// sends wheel messages to the focused control.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (!Focused)
                Focus();
            base.OnMouseDown(e);
        }

        #endregion

        #region inline and resource functions

        /// <summary>
        /// Time only moves forward: a timeRef equal to or older than the stored one is ignored.
        /// Example: after 1000, a call with 900 changes nothing.
        /// </summary>
        public void AdvanceTime(long timeRef)
        {
            if (this.timeRef < timeRef)
            {
                // addvance every curve
                this.timeRef = timeRef;
                foreach (Curve c in avcManager.Curves)
                    c.AdvanceTime(timeRef);

                axisBase.ValueCurve.AdvanceTime(timeRef);
                trigger.AdvanceTime(timeRef);
            }              
        }

        /// <summary>
        /// Setting true keeps the current resource settings and applies a copy adjusted by the
        /// print settings; setting false restores that copy once, and further false values do
        /// nothing.
        /// </summary>
        public bool UsePrintResources
        {
            set
            {
                if (value)
                {
                    resBackup = resources.Settings;
                    ResourcesSettings settings = resources.Settings.Clone();
                    settings.ApplyPrintSettings(printSettings);

                    resources.ApplySettings(settings);                    
                    view.SignalGrid.UpdateColors();                    
                }
                else
                {
                    if (resBackup != null)
                    {
                        resources.ApplySettings(resBackup);
                        overlayManager.UpdateOverlays();                      
                        view.SignalGrid.UpdateColors();
                        resBackup = null;
                    }
                }
            }
        }        

        #endregion

        #region override methods

        /// <summary>
        /// Lays out again with the printer graphics, paints the axes and recomputes the paint data
        /// for the printed chart size before the chart and its overlays are drawn, clipped to the
        /// chart. A chart with no area prints only the base content.
        /// </summary>
        protected override void PrintTo(Graphics printGfx, Rectangle printRect)
        {
            base.PrintTo(printGfx, printRect);
            DoLayout(printGfx);
            if (chart.Width > 0 && chart.Height > 0)
            {
                foreach (Axis axis in avcManager.TopLeftAxes)
                    axis.Layout.Paint(printGfx, axis.Control.ClientRectangle);
                foreach (Axis axis in avcManager.BottomRightAxes)
                    axis.Layout.Paint(printGfx, axis.Control.ClientRectangle);

                BaseAxis.Layout.Paint(printGfx, BaseAxis.Control.ClientRectangle);

                CalcCurvePaintData(null, false);
                printGfx.FillRectangle(Res.chartBrush, chart.Bounds);
                printGfx.SetClip(chart.Bounds);
                chart.DoPaint(printGfx);
                overlayManager.UpdateOverlays();
                overlayManager.Print(printGfx);
            }
        }

        /// <summary>
        /// Restores the screen layout and the paint data that PrintTo replaced with printer
        /// measurements.
        /// </summary>
        protected override void PostPrint()
        {
            DoLayout();
            CalcCurvePaintData(null, false);
        }


        /// <summary>
        /// Fills only the clip rectangle with the back brush instead of calling the base painter.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            e.Graphics.FillRectangle(resources.backBrush, e.ClipRectangle);
        }

        protected override void OnResize(EventArgs eventargs)
        {
            base.OnResize(eventargs);
            DoLayout();
        }

        /// <summary>
        /// A right click opens a one-item menu for the view properties, greyed out while the view
        /// is locked.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                ContextMenuStrip menu = new ContextMenuStrip();
                menu.Closed += delegate(object s, ToolStripDropDownClosedEventArgs a) { BeginInvoke(new MethodInvoker(menu.Dispose)); };

                ToolStripMenuItem prop = new ToolStripMenuItem(Properties.Resources.Properties + "...", Properties.Resources.properties_small, new EventHandler(view.OnShowProperties));
                prop.Enabled = !view.Locked;
                menu.Items.Add(prop);
                menu.Show(this.PointToScreen(e.Location));
            }
            base.OnMouseUp(e);
        }

        #endregion

        #region Backreference to other Components

        /// <summary>
        /// New channel data may change the timebases, so the memory length is checked again before
        /// the chart is cleared and redrawn.
        /// </summary>
        public void OnChannelsUpdated()
        {
            CheckMemoryLength();                        
            chart.Clear();
            chart.Invalidate();
            axisBase.Control.Invalidate();
            view.SignalGrid.Control.Invalidate();
        }

        #endregion
                        
        #region Members

        public const int SIDESPACE = 2;		// space between border and outer control elements
        public const int SAMPLES_EXTRA = 3;	// adds this amount of samples on the left to the chart area

        private ScopeView view;
		private Resources resources;        		
		
        private PrintSettings printSettings;

        private ScopeGeneralSettings generalSettings;
		private ScopeLayoutSettings layoutSettings;
		private ScopeMarkerSettings markerSettings;
		private ScopeTrigger trigger;
        private TriggerSettings triggerSettings;
		private AxisBase axisBase;
        private AvCManager avcManager;
		private ScopeChart chart;
        private ScopeOverlay overlayManager;

        /// <summary>
        /// x pixels hold one timebase group at a time, and y pixels hold one curve at a time,
        /// during CalcCurvePaintData.
        /// </summary>
        private FastList<int> xPixList;
        private FastList<int> yPixList;

        private bool firstCurveAdded;

		/// <summary>
		/// Nesting depth of SuspendLayout calls; it never drops below zero.
		/// </summary>
		private int suspendCounter = 0;

        // toolstrip        
        private ToolStripButton btnAutoColor;		
		private ToolStripButton btnAutoScaleAll;	
		private ToolStripButton btnZoomUndo;	
		private ToolStripButton btnZoomClear;	
		private ToolStripButton btnPlay;		
		private ToolStripButton btnStop;
        /// <summary>
        /// Its image and dropdown items follow the two marker visibility bits.
        /// </summary>
        private ToolStripDropDownButton btnShowMarkers;

        // drag & drop
		private List<string> dragStrings;

         // mouse wheel manager
        private IMouseWheelHandler mouseWheelHandler;

        // inline acq
        private long timeRef;

        // resources
        private ResourcesSettings resBackup;
		#endregion
    }
}
