/*
 * Keeps the configuration of the base axis and the axis that uses it. AxisBaseSettings saves and
 * loads the axis configuration to the profiler and to XML; the axis position is stored through
 * ScopeLayoutSettings rather than in the axis section. AxisBase owns one TimeScale and one
 * LinDoubleScale at all times and exposes the one that matches baseMode as Scale, so switching
 * mode keeps the other scale's state. ApplySettings compares old and new settings field by field,
 * updates the scales and layout, and sets flags on ScopeSettingsActions for the caller to act on.
 * Many steps repeat one pattern: create a Graphics from the control, rerun the layout, then
 * request a manager layout if the axis width changed, or repaint only the control if it did not.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Xml;

namespace qualelia.View.selleTro
{
    /// <summary>
    /// A mutable set of fields with no validation. memoryMin and memoryMax are excluded from Equals
    /// and from persistence, so changing only those two does not count as a settings change.
    /// </summary>
    internal class AxisBaseSettings
    {
        public bool timeCenter;
        public string channelId;
        public AxisBaseMode baseMode;
        public AxisValueMode valueMode;
        public double valueMin;
        public double valueMax;
        public AxisLayout.Notation valueNotation;
        /// <summary>
        /// Converts memoryRange to DateTime ticks of 100 ns, the unit the time scale shares with
        /// DateTime.Now.Ticks, so 10000 ticks is one millisecond; memoryRange 1000 gives 10,000,000
        /// ticks, one second.
        /// </summary>
        public long MemoryTicks { get { return memoryRange * 10000L; } }
        public int memoryRange;
        public Position position;
        /// <summary>
        /// memoryMin and memoryMax are the allowed memoryRange bounds in milliseconds. They start
        /// at 100 and 100000 on a registry load and are recomputed by AxisBase.CalcAllowedMemRange;
        /// an XML load leaves them at 0.
        /// </summary>
        public int memoryMin;
        public int memoryMax;

        #region Profiler

        const string section = "AxisBase";

        /// <summary>
        /// channelId and baseMode are not written here, so every registry load starts a fresh axis
        /// in time mode with no value channel.
        /// </summary>
        public void SaveToRegistry()
        {
            Utility.Profiler p = ScopeViewPlugin.Profiler;
            p.WriteProfileBool(section, "timeCenter", timeCenter);
            p.WriteProfileInt(section, "memoryRange", memoryRange);
            p.WriteProfileInt(section, "valueNotation", (int)valueNotation);
            p.WriteProfileInt(section, "valueMode", (int)valueMode);
            p.WriteProfileDouble(section, "valueMin", valueMin);
            p.WriteProfileDouble(section, "valueMax", valueMax);

            //filter them through layoutsettings
            ScopeLayoutSettings setts = ScopeLayoutSettings.LoadFromRegistry();
            setts.baseAxisPosition = position;
            setts.SaveToRegistry();
        }

        public static AxisBaseSettings LoadFromRegistry()
        {
            Utility.Profiler p = ScopeViewPlugin.Profiler;
            AxisBaseSettings ret = new AxisBaseSettings();

            // These are always reset instead of read, so the defaults do not depend on what was
            // last used.
            ret.channelId = "";
            ret.baseMode = AxisBaseMode.Time;
            ret.valueNotation = (AxisLayout.Notation)p.ReadProfileInt(section, "valueNotation", 0);
            ret.valueMode = (AxisValueMode)p.ReadProfileInt(section, "valueMode", 0);
            ret.valueMin = p.ReadProfileDouble(section, "valueMin", -10f);
            ret.valueMax = p.ReadProfileDouble(section, "valueMax", 10f);
            ret.memoryMin = 100;
            ret.memoryMax = 100000;

            //bool
            ret.timeCenter = p.ReadProfileBool(section, "timeCenter", true);
            //int
            ret.memoryRange = p.ReadProfileInt(section, "memoryRange", 1000);

            //filter them through layoutsettings
            ScopeLayoutSettings setts = ScopeLayoutSettings.LoadFromRegistry();
            ret.position = setts.baseAxisPosition;

            return ret;
        }

        #endregion

        /// <summary>
        /// Private, so instances come only from the two loaders and Clone.
        /// </summary>
        private AxisBaseSettings()
        { }

        #region Xml

        public void SaveToXml(XmlTextWriter xmlOut)
        {
            xmlOut.WriteStartElement("AxisBaseSettings");
            Utility.XmlHelper.AddElement(xmlOut, "mode", (int)baseMode);
            Utility.XmlHelper.AddElement(xmlOut, "channelId", channelId);
            Utility.XmlHelper.AddElement(xmlOut, "timeCenter", timeCenter);
            Utility.XmlHelper.AddElement(xmlOut, "valueNotation", (int)valueNotation);
            Utility.XmlHelper.AddElement(xmlOut, "valueMode", (int)valueMode);
            Utility.XmlHelper.AddElement(xmlOut, "valueMin", valueMin);
            Utility.XmlHelper.AddElement(xmlOut, "valueMax", valueMax);
            Utility.XmlHelper.AddElement(xmlOut, "memoryRange", memoryRange);
            Utility.XmlHelper.AddElement(xmlOut, "position", (int)position);
            xmlOut.WriteEndElement();
        }

        /// <summary>
        /// Takes the parent node and reads its AxisBaseSettings child. A missing element falls back
        /// to the given default; position defaults to 1 here as a raw int cast. memoryMin and
        /// memoryMax are not read and stay 0.
        /// </summary>
        public static AxisBaseSettings LoadFromXml(XmlNode node)
        {
            node = node["AxisBaseSettings"];
            AxisBaseSettings ret = new AxisBaseSettings();


            ret.channelId = Utility.XmlHelper.LoadElementString(node, "channelId", "");
            ret.timeCenter = Utility.XmlHelper.LoadElementBool(node, "timeCenter", true);
            ret.baseMode = (AxisBaseMode)Utility.XmlHelper.LoadElementInt(node, "mode", 0);

            ret.valueNotation = (AxisLayout.Notation)
                Utility.XmlHelper.LoadElementInt(node, "valueNotation", 0);
            ret.valueMode = (AxisValueMode)
                Utility.XmlHelper.LoadElementInt(node, "valueMode", 0);
            ret.valueMin = Utility.XmlHelper.LoadElementDouble(node, "valueMin", -10d);
            ret.valueMax = Utility.XmlHelper.LoadElementDouble(node, "valueMax", 10d);
            ret.memoryRange = Utility.XmlHelper.LoadElementInt(node, "memoryRange", 1000);
            ret.position = (Position)Utility.XmlHelper.LoadElementInt(node, "position", 1);

            return ret;
        }

        #endregion

        /// <summary>
        /// Copies every field, memoryMin and memoryMax included. ApplySettings stores this copy, so
        /// later edits to the caller's object do not reach the axis.
        /// </summary>
        public AxisBaseSettings Clone()
        {
            AxisBaseSettings ret = new AxisBaseSettings();
            ret.baseMode = baseMode;
            ret.channelId = channelId;
            ret.timeCenter = timeCenter;
            ret.valueNotation = valueNotation;
            ret.valueMode = valueMode;
            ret.valueMin = valueMin;
            ret.valueMax = valueMax;
            ret.position = position;
            ret.memoryRange = memoryRange;

            ret.memoryMax = memoryMax;
            ret.memoryMin = memoryMin;

            return ret;
        }

        /// <summary>
        /// Compares every persisted field, with channelId compared as string values. A null
        /// argument throws NullReferenceException on the first member access.
        /// </summary>
        public bool Equals(AxisBaseSettings s)
        {
            return
                s.baseMode == baseMode &&
                s.channelId == channelId &&
                s.timeCenter == timeCenter &&
                s.valueMode == valueMode &&
                s.valueMin == valueMin &&
                s.valueMax == valueMax &&
                s.valueNotation == valueNotation &&
                s.position == position &&
                s.memoryRange == memoryRange;
        }
    }

    /// <summary>
    /// Uses the time scale or the value scale by settings.baseMode. In value mode, samples of
    /// valueCurve are drawn against the value scale, and the time scale is still kept to choose
    /// which samples are visible.
    /// </summary>
    class AxisBase : Axis
    {
        #region Members
        ScopeManager manager;

        AxisBaseSettings settings;
        TimeScale timeScale;
        CurveBase valueCurve;
        int visValueSampleCount;
        LinDoubleScale valueScale;
        float valueVisMin;
        float valueVisMax;

        AxisLayout layout;
        AxisControl control;

        /// <summary>
        /// Offset passed in by OnTriggerFired; it is added back in TransformToOffset and in the
        /// sample window computed by TransformToPixel.
        /// </summary>
        long oMaxExtreme;
        SlidingCalculator slider = new SlidingCalculator(500);
        #endregion

        /// <summary>
        /// Settings come from the registry, but position is then overwritten from
        /// manager.LaySettings so that the layout and the settings agree.
        /// </summary>
        public AxisBase(ScopeManager manager, ScopeTrigger trigger)
        {
            this.manager = manager;
            settings = AxisBaseSettings.LoadFromRegistry();
            control = new AxisControl(this);

            ScopeLayoutSettings ls = manager.LaySettings;
            layout = new AxisLayout(this, ls.baseAxisAlign, ls.baseAxisPosition, ls.baseAxisFlipped, settings.valueNotation, manager.Res, -1);
            settings.position = ls.baseAxisPosition;

            //time scale
            long timeLength = (long)(trigger.FctMemLength * settings.MemoryTicks);
            // A centered scale works in relative time from 0. With the numbers above, maxExtreme
            // is 10,000,000 - 2,500,000 = 7,500,000 and the visible max is 5,000,000.
            if (settings.timeCenter)
            {
                timeScale = new TimeScale(
                    settings.MemoryTicks / 2L, //max,
                    settings.MemoryTicks, //range,
                    settings.MemoryTicks - timeLength, //maxExtreme,
                    settings.MemoryTicks, //extremeRange,
                    settings.timeCenter);
            }
            else
            {
                // A non-centered scale is anchored to the local clock, with maxExtreme at now.
                // With the same numbers the visible max is now - 10,000,000 + 2,500,000 +
                // 5,000,000 = now - 2,500,000.
                long now = DateTime.Now.Ticks;
                timeScale = new TimeScale(
                    now - settings.MemoryTicks + timeLength + settings.MemoryTicks / 2L, //max, 
                    settings.MemoryTicks, //range,
                    now, //maxExtreme,
                    settings.MemoryTicks, //extremeRange,
                    settings.timeCenter);
            }

            //value scale
            valueCurve = new CurveBase(manager.AxisCurveManager, settings.channelId, false);
            valueScale = new LinDoubleScale(settings.valueMin, settings.valueMax);
        }

        #region Properties

        /// <summary>
        /// Copies the live value-scale limits into settings first, so callers see limits changed by
        /// autoscaling. It returns the axis's own instance, not a clone.
        /// </summary>
        public AxisBaseSettings Settings
        {
            get
            {
                settings.valueMin = valueScale.Min;
                settings.valueMax = valueScale.Max;
                return settings;
            }
        }

        public AxisBaseMode Mode
        {
            get { return settings.baseMode; }
        }

        /// <summary>
        /// Only the scale for the current mode is returned; the other one keeps its state for when
        /// the mode switches back.
        /// </summary>
        public override AxisScale Scale
        {
            get
            {
                if (settings.baseMode == AxisBaseMode.Time)
                {
                    return timeScale;
                }
                else
                {
                    return valueScale;
                }

            }
        }

        public TimeScale TimeScale
        { get { return timeScale; } }

        public CurveBase ValueCurve
        { get { return valueCurve; } }

        public override AxisLayout Layout
        { get { return layout; } }

        public override AxisControl Control
        { get { return control; } }

        public override ScopeManager ScopeManager
        { get { return manager; } }

        /// <summary>
        /// The length in ticks, equal to the time scale's extreme range.
        /// </summary>
        public long MemoryLength
        {
            get { return timeScale.ExtremeRange; }
            set
            {
                // In centered mode maxExtreme is recomputed from the trigger fraction the same way
                // as in the constructor; otherwise the current maxExtreme stays and only the range
                // grows or shrinks.
                if (value != timeScale.ExtremeRange)
                {
                    //just set the extreme range, this will keep the pixel ratio
                    if (settings.timeCenter)
                    {
                        timeScale.SetExtremeRange(value, value - (long)(manager.Trigger.FctMemLength * value));
                    }
                    else
                    {
                        timeScale.SetExtremeRange(value, timeScale.MaxExtreme);
                    }

                    //LAYOUT
                    if (settings.baseMode == AxisBaseMode.Time && !IsZoomed)
                    {
                        int oldSize = control.LocalWidth;
                        Graphics g = control.CreateGraphics();
                        int newSize = layout.DoLayout(g, CurrentScale);
                        g.Dispose();
                        if (oldSize != newSize)
                        {
                            manager.DoLayout();
                        }
                        else
                        {
                            control.Invalidate();
                        }
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Derives the allowed memory range from the manager's min and max timebase. The min is
        /// multiplied by Curve.MIN_SAMPLES and then raised to at least 50 ms; the max is multiplied
        /// by 150000 and then capped at 100000 ms. For example, a max timebase of 10,000 ticks
        /// gives 1,500,000,000 ticks, which is capped to 1,000,000,000, that is 100000 ms.
        /// </summary>
        public void CalcAllowedMemRange()
        {
            long min;
            long max;
            if (manager.CalcMinMaxTimebase(out min, out max))
            {
                min *= Curve.MIN_SAMPLES;
                max *= 150000L;
                if (min < 50 * 10000L)
                {
                    min = 50 * 10000L;
                }
                if (max > 100000 * 10000L)
                {
                    max = 100000 * 10000L;
                }
            }
            else
            {
                min = 50 * 10000L;
                max = 100000 * 10000L;
            }
            // All three values are converted back to milliseconds; memoryRange is resynced from
            // the actual MemoryLength.
            settings.memoryMin = (int)(min / 10000L);
            settings.memoryMax = (int)(max / 10000L);
            settings.memoryRange = (int)(MemoryLength / 10000L);
        }

        #region Zoomlevel

        /// <summary>
        /// In time mode these read the current, possibly zoomed, scale. In value mode CurrentScale
        /// is the value scale, so they fall back to the unzoomed timeScale.
        /// </summary>
        public long ExtremeRange
        {
            get
            {
                return (settings.baseMode == AxisBaseMode.Time ? CurrentScale as TimeScale : timeScale).ExtremeRange;
            }
        }

        public long MaxExtreme
        {
            get
            {
                return (settings.baseMode == AxisBaseMode.Time ? CurrentScale as TimeScale : timeScale).MaxExtreme;
            }
        }

        public long VisibleRange
        {
            get
            {
                return (settings.baseMode == AxisBaseMode.Time ? CurrentScale as TimeScale : timeScale).Range;
            }
        }

        /// <summary>
        /// The distance from the visible max back to maxExtreme; it is 0 when the view ends at the
        /// newest data.
        /// </summary>
        public long VisibleOffset
        {
            get
            {
                TimeScale s = settings.baseMode == AxisBaseMode.Time ? CurrentScale as TimeScale : timeScale;
                return s.MaxExtreme - s.Max;
            }
        }

        public long MaxExtremeOffset
        {
            get { return oMaxExtreme; }
        }

        /// <summary>
        /// Called when the trigger fires
        /// </summary>
        /// <param name="maxExtreme">Time of trigger</param>
        /// <param name="oMaxExtreme">Now</param>
        public bool OnTriggerFired(long maxExtreme, long oMaxExtreme)
        {
            // oMaxExtreme is stored in every mode so that offset conversions stay current.
            this.oMaxExtreme = oMaxExtreme;
            bool relayout = false;
            // Only a non-centered time scale follows absolute time. It is panned by the gap
            // between the trigger time, converted from server to local clock, and the current
            // maxExtreme.
            if (settings.baseMode == AxisBaseMode.Time && !settings.timeCenter)
            {
                timeScale.PanExtreme(manager.Host.TimeSynchronizer.ServerToLocal(maxExtreme) - timeScale.MaxExtreme);
                // No layout while zoomed or while the user pans, so the view under interaction is
                // not redone. A true return tells the caller that the width changed and a manager
                // layout is needed.
                if (!IsZoomed && !Control.IsPanning)
                {
                    Graphics g = control.CreateGraphics();
                    relayout = (layout.DoLayout(g, timeScale) != control.LocalWidth);
                    g.Dispose();
                    if (!relayout)
                    {
                        control.Invalidate();
                    }
                }
            }
            // The value curve is refreshed in both modes.
            if (valueCurve.IsActive)
            {
                valueCurve.UpdateVisualData();
            }
            return relayout;
        }
        #endregion

        /// <summary>
        /// Moves a scale's maxExtreme to its centered position or to now, and keeps its visible
        /// range and its distance from maxExtreme. The extreme range always comes from the unzoomed
        /// timeScale, so all zoom levels share it.
        /// </summary>
        void UpdateCenter(TimeScale s)
        {
            // Captured before SetExtremeRange because that call moves MaxExtreme. Example:
            // centered, ExtremeRange 10,000,000, FctMemLength 0.25 gives maxExtreme 7,500,000; an
            // old offset of 1,000,000 then puts the max at 6,500,000.
            long range = s.Range;
            long offset = s.MaxExtreme - s.Max;
            if (settings.timeCenter)
            {
                s.SetExtremeRange(timeScale.ExtremeRange, (long)((1d - manager.Trigger.FctMemLength) * timeScale.ExtremeRange));
            }
            else
            {
                s.SetExtremeRange(timeScale.ExtremeRange, DateTime.Now.Ticks);
            }
            s.SetRange(range, s.MaxExtreme - offset);
            s.Centered = settings.timeCenter;
        }

        #region Apply/LoadSave Settings
        /// <summary>
        /// Does nothing when Equals reports no change. Each changed field updates the axis directly
        /// or sets flags on actions for the caller to carry out afterwards.
        /// </summary>
        public void ApplySettings(AxisBaseSettings newSettings, ScopeSettingsActions actions)
        {
            if (!settings.Equals(newSettings)) //a change has occurred?
            {
                AxisBaseSettings oldSettings = settings;
                // Old settings are kept so that each block below can detect its own change.
                settings = newSettings.Clone();

                //Position
                if (oldSettings.position != settings.position)
                {
                    layout.Pos = settings.position;
                    control.Invalidate();
                    manager.OverlayManager.UpdateLayout();

                    actions.doManagerLayout = true;
                    actions.updateOverlays = true;
                }

                //Memory length
                if (oldSettings.memoryRange != settings.memoryRange)
                {
                    MemoryLength = settings.MemoryTicks; //this will relayout if it's time but the layout is cached so no prob
                    actions.checkMemLength = true;
                    actions.updateOverview = true;
                    actions.updateOverlays = true;
                    if (!IsZoomed)
                    {
                        actions.calcCurvePaintData = true;
                        actions.updateGridValues = true;
                        actions.invalidateChart = true;
                    }
                }

                //Notation
                if (oldSettings.valueNotation != settings.valueNotation)
                {
                    layout.NumberNotation = settings.valueNotation;//this will cause a relayout
                }

                //Curvechannel
                if (oldSettings.channelId != settings.channelId)
                {
                    valueCurve.Id = settings.channelId;
                    valueCurve.UpdateChannelInfo();
                    actions.checkMemLength = true; //maybe with a different channel the scope can cause more samples
                }

                //Valuemode and limits
                if (oldSettings.valueMode != settings.valueMode ||
                    (settings.valueMode == AxisValueMode.Manual &&
                    (settings.valueMin != valueScale.Min ||
                    settings.valueMax != valueScale.Max)))
                {
                    if (settings.valueMode == AxisValueMode.Manual)
                    {
                        valueScale.SetRange(settings.valueMin, settings.valueMax);
                        if (settings.baseMode == AxisBaseMode.Value && !IsZoomed)
                        {
                            Graphics g = control.CreateGraphics();
                            if (control.LocalWidth != layout.DoLayout(g, valueScale))
                            {
                                actions.doManagerLayout = true;
                            }
                            else
                            {
                                control.Invalidate();
                            }
                            g.Dispose();

                            actions.invalidateChart = true;
                            actions.calcCurvePaintData = true;
                        }
                    }
                    else
                    {
                        // DynAutoScale reads settings.valueMode, so it is forced to DynAuto to get
                        // a full sliding autoscale on the switch, and DynAutoInc is put back
                        // afterwards.
                        bool autoInc = settings.valueMode == AxisValueMode.DynAutoInc;
                        settings.valueMode = AxisValueMode.DynAuto;//DynAutoScale acts on the settings.valuemode
                        // Snapshot of the limits, used to tell whether the chart needs repainting
                        // even when the width did not change.
                        double min = valueScale.Min;
                        double max = valueScale.Max;
                        if (DynAutoScale(DateTime.Now.Ticks))
                        {
                            actions.doManagerLayout = true;
                        }
                        if (min != valueScale.Min || max != valueScale.Max)
                        {
                            actions.invalidateChart = true;
                            actions.calcCurvePaintData = true;
                        }
                        if (autoInc)
                        {
                            settings.valueMode = AxisValueMode.DynAutoInc;
                        }
                    }
                }

                //Basemode (Value/Time)
                if (oldSettings.baseMode != settings.baseMode)//This will cause the graph and overview to repaint
                {
                    //Zoom clear
                    bool relayout = false;
                    // A zoomed axis is reset before the mode switch and always forces a manager
                    // layout.
                    if (IsZoomed)
                    {
                        relayout = true;
                        manager.ZoomClear(false);
                    }

                    UpdateCenter(timeScale);
                    // The pixel ratio of the newly selected scale must be set before its layout is
                    // measured.
                    Scale.UpdatePixelRatio(control.PixelMin, control.PixelMax);
                    Graphics g = control.CreateGraphics();
                    relayout |= (control.LocalWidth != layout.DoLayout(g, Scale));

                    //Setting triggermovetranslator
                    OnBaseTriggerMoved(g);
                    g.Dispose();

                    if (relayout)
                    {
                        actions.doManagerLayout = true;
                        actions.invalidateManager = true;
                    }
                    else
                    {
                        control.Invalidate();
                        actions.invalidateChart = true;
                    }
                    actions.calcCurvePaintData = true;
                    actions.updateOverlays = true;
                    actions.updateOverview = true;
                    actions.updateGridColumns = true;
                    return; //so that we do not get here in the elseif
                }

                //TimeCenter
                bool bAxisNeedsInvalidate = false;
                // A change of centering re-anchors the base scale and every zoom level, so each
                // keeps its visible range and offset.
                if (settings.baseMode == AxisBaseMode.Time
                    && oldSettings.timeCenter != settings.timeCenter)
                {
                    UpdateCenter(timeScale);
                    foreach (TimeScale s in zoomStack)
                    {
                        UpdateCenter(s);
                    }
                    bAxisNeedsInvalidate = true;
                }
                else if (settings.baseMode == AxisBaseMode.Value
                    && oldSettings.valueNotation != settings.valueNotation)
                {
                    bAxisNeedsInvalidate = true;
                }
                // Only measures the width; a changed width needs a full manager layout, otherwise
                // the axis and chart are just repainted.
                if (bAxisNeedsInvalidate)
                {
                    Graphics g = control.CreateGraphics();
                    int res = layout.DoLayout(g, CurrentScale);
                    g.Dispose();
                    if (control.LocalWidth != res)
                    {
                        actions.doManagerLayout = true;
                        actions.invalidateManager = true;
                        actions.calcCurvePaintData = true;
                    }
                    else
                    {
                        control.Invalidate();
                        actions.invalidateChart = true;
                    }
                }
            }
        }

        #endregion

        public override void Dispose()
        {
            control.Dispose();
        }

        #region Transforms
        public int TransformToPixel(long value)
        {
            // Time-mode conversions cast CurrentScale to TimeScale; value-mode ones cast it to
            // LinDoubleScale, so each overload fits only one mode.
            return (CurrentScale as TimeScale).TransformToPixel(value);
        }

        public int TransformToPixel(double value)
        {
            return (CurrentScale as LinDoubleScale).TransformToPixel(value);
        }

        public void TransformToPixel(FastList<int> pixels, long start, int count, int timeBase)
        {
            (CurrentScale as TimeScale).TransformToPixel(pixels, start, count, timeBase);
        }

        /// <summary>
        /// Maps the visible samples of the value curve to pixels and reports the time offsets of
        /// the first and last sample. The buffer index comes from the time offset divided by the
        /// timebase. Example: timeBase 10000 and an offset sum of 50000 give start 5; VisibleRange
        /// 1,000,000 gives last 5 + 100 + 3 = 108, which drops to 49 for a buffer of 50 samples.
        /// </summary>
        public void TransformToPixel(FastList<int> pixels, out long oFirst, out long oLast)
        {
            // Output is reset first, so a curve that cannot be drawn yields no pixels and a sample
            // count of 0.
            pixels.Clear();
            oFirst = oLast = 0L;
            visValueSampleCount = 0;

            if (valueCurve.IsDrawable)
            {
                int timeBase = valueCurve.ChannelInfo.Data.Timebase;
                int start = (int)(((MaxExtremeOffset + VisibleOffset - valueCurve.DrawTimeRefOffset) / timeBase));
                int last = start + (int)(VisibleRange / timeBase) + 3;
                if (start < valueCurve.DrawBuffer.Count - 1)
                {
                    if (last >= valueCurve.DrawBuffer.Count)
                    {
                        last = valueCurve.DrawBuffer.Count - 1;
                    }
                    if (start <= last)
                    {
                        oFirst = valueCurve.DrawBuffer.TimeRefOffset + start * timeBase;
                        oLast = oFirst + (last - start) * timeBase;

                        (CurrentScale as LinDoubleScale).TransformToPixel(
                            pixels,
                            valueCurve.DrawBuffer,
                            start, last, 1, //from data.drawbuffer to pixels
                            out valueVisMin, out valueVisMax);

                        visValueSampleCount = pixels.Count;
                    }
                }
            }
        }

        /// <summary>
        /// The count is only meaningful in value mode; in time mode it is 0.
        /// </summary>
        public int VisualValueSampleCount
        {
            get { return Mode == AxisBaseMode.Value ? visValueSampleCount : 0; }
        }

        public long TransformToTime(int pixValue)
        {
            return (CurrentScale as TimeScale).TransformToScale(pixValue);
        }

        public double TransformToDouble(int pixValue)
        {
            return (CurrentScale as LinDoubleScale).TransformToScale(pixValue);
        }

        /// <summary>
        /// Finds the pixel of the point at fraction fctMemLength of the memory, counted back from
        /// timeScale.MaxExtreme. With MaxExtreme 7,500,000, MemoryLength 10,000,000 and 0.25 it
        /// converts time 0.
        /// </summary>
        public int TransformToPixel(float fctMemLength)
        {
            TimeScale s = settings.baseMode == AxisBaseMode.Time ? CurrentScale as TimeScale : timeScale;
            return s.TransformToPixel(
                 timeScale.MaxExtreme - (long)((1d - fctMemLength) * MemoryLength));
        }

        /// <summary>
        /// Distance in ticks from the pixel's time back to maxExtreme, shifted by the offset stored
        /// at the last trigger.
        /// </summary>
        public long TransformToOffset(int pixValue)
        {
            TimeScale s = settings.baseMode == AxisBaseMode.Time ? CurrentScale as TimeScale : timeScale;
            return oMaxExtreme + (s.MaxExtreme - s.TransformToScale(pixValue));
        }

        /// <summary>
        /// Moves the visible max back from maxExtreme by a fraction of the extreme range and keeps
        /// the visible range; with ExtremeRange 10,000,000 and value 0.1, max becomes MaxExtreme -
        /// 1,000,000.
        /// </summary>
        public void SetPctMaxOffset(float value)
        {
            TimeScale s = settings.baseMode == AxisBaseMode.Time ? CurrentScale as TimeScale : timeScale;
            s.SetRange(
                s.Range,
                s.MaxExtreme - (long)(value * s.ExtremeRange));

            if (settings.baseMode == AxisBaseMode.Time)
            {
                Graphics g = Control.CreateGraphics();
                bool needsRelayout = Layout.DoLayout(g, s) != Control.LocalWidth;
                g.Dispose();
                if (needsRelayout)
                {
                    ScopeManager.DoLayout();
                    ScopeManager.Invalidate(true);
                }
                else
                {
                    Control.Invalidate();
                    ScopeManager.Chart.Invalidate();
                }
            }

            //let the others handle this
            ScopeManager.OverlayManager.EnterInteractionMode(this);
            ScopeManager.CalcCurvePaintData(this, false);
            ScopeManager.OverlayManager.LeaveInteractionMode();
        }
        #endregion

        /// <summary>
        /// Acts only on a centered time scale. It re-anchors maxExtreme to the current trigger
        /// fraction and keeps the visible range and offset captured before the move. The caller
        /// owns and disposes the Graphics.
        /// </summary>
        public void OnBaseTriggerMoved(Graphics bAxisGfx)
        {
            if (settings.baseMode == AxisBaseMode.Time)
            {
                if (settings.timeCenter)
                {
                    long vRange = VisibleRange;
                    long vOffset = VisibleOffset;
                    timeScale.SetExtremeRange(MemoryLength, MemoryLength - (long)(manager.Trigger.FctMemLength * MemoryLength));
                    timeScale.SetRange(vRange, timeScale.MaxExtreme - vOffset);
                    if (settings.baseMode == AxisBaseMode.Time && !IsZoomed)
                    {
                        Layout.DoLayout(bAxisGfx, timeScale);
                        Control.Invalidate();
                    }
                }
            }
        }

        #region Autoscale
        public override bool IsAutoScaleable()
        {
            return Mode == AxisBaseMode.Value;
        }

        /// <summary>
        /// Uses the visible extremes from the last sample transform, so it reflects only what was
        /// drawn most recently.
        /// </summary>
        public override bool AutoScale()
        {
            if (IsAutoScaleable())
            {
                return (CurrentScale as LinDoubleScale).AutoScale(valueVisMin, valueVisMax, 0.01f);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Returns true only when the scale changed and the axis width changed too; a scale change
        /// alone just repaints the control.
        /// </summary>
        public bool DynAutoScale(long timeRef)
        {
            bool ret = false;

            long timeRefLocal = manager.Host.TimeSynchronizer.ServerToLocal(timeRef);
            // Skipped in time mode, in manual mode, while zoomed, or when the curve cannot be
            // drawn.
            if (Mode == AxisBaseMode.Value &&
                settings.valueMode != AxisValueMode.Manual && !IsZoomed &&
                valueCurve.IsDrawable)
            {
                if (settings.valueMode == AxisValueMode.DynAutoInc)
                {
                    ret = valueScale.AutoIncreaseScale(valueVisMin, valueVisMax, 0.01f);
                }
                else if (settings.valueMode == AxisValueMode.DynAuto)
                {
                    // DynAuto feeds the visible extremes into the sliding window with local time
                    // and scales to the extremes over that window.
                    slider.Add(valueVisMin, valueVisMax, timeRefLocal);
                    ret = valueScale.AutoScale(slider.MinMin, slider.MaxMax, 0.075f);
                }
            }
            if (ret)
            {
                Graphics g = control.CreateGraphics();
                ret = (Layout.DoLayout(g, valueScale) != Control.LocalWidth);
                g.Dispose();
                control.Invalidate();

            }
            return ret;
        }

        #endregion

        #region load/save settings to xml
        /// <summary>
        /// Takes the parent node and reads its AxisBase child. The settings are replaced whole, so
        /// memoryMin and memoryMax become 0 until CalcAllowedMemRange runs.
        /// </summary>
        public void LoadFromXml(XmlNode node)
        {
            node = node["AxisBase"];
            settings = AxisBaseSettings.LoadFromXml(node);
            layout.Pos = settings.position;
            layout.NumberNotation = settings.valueNotation;

            long range = (long)Utility.XmlHelper.LoadElementDouble(node, "VisibleRange");
            long offset = (long)Utility.XmlHelper.LoadElementDouble(node, "VisibleOffset");
            // The time scale is re-anchored as in the constructor. The offset is counted back from
            // maxExtreme, so a non-centered view reopens at the same distance from now.
            long timeLength = (long)(manager.Trigger.FctMemLength * settings.MemoryTicks);
            if (settings.timeCenter)
            {
                timeScale.SetExtremeRange(settings.MemoryTicks, settings.MemoryTicks - timeLength);
                timeScale.SetRange(range, timeScale.MaxExtreme - offset);
            }
            else
            {
                timeScale.SetExtremeRange(settings.MemoryTicks, DateTime.Now.Ticks);
                timeScale.SetRange(range, timeScale.MaxExtreme - offset);
            }
            timeScale.Centered = settings.timeCenter;

            valueScale.SetRange(settings.valueMin, settings.valueMax);

            valueCurve.Id = settings.channelId;
            valueCurve.UpdateChannelInfo();

        }

        /// <summary>
        /// Visible range and offset are written as doubles; LoadFromXml reads them back and casts
        /// them to long.
        /// </summary>
        public void SaveToXml(XmlTextWriter xmlOut)
        {
            xmlOut.WriteStartElement("AxisBase");
            settings.SaveToXml(xmlOut);
            Utility.XmlHelper.AddElement(xmlOut, "VisibleRange", (double)VisibleRange);
            Utility.XmlHelper.AddElement(xmlOut, "VisibleOffset", (double)VisibleOffset);
            xmlOut.WriteEndElement();
        }

        #endregion

    }
}
