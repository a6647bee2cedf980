/*
 * Implements the value axis of the plot and its persisted settings. AxisValueSettings reads the
 * profile on construction, and those profile values are the fallbacks when loading from XML.
 * AxisValue builds a linear scale from the settings. On each DynAutoScale call it recomputes the
 * range from the visible extremes of the active curves that the manager attaches to this axis,
 * padded by ten pixels at each end. Depending on the scaling mode it then keeps that range, only
 * widens it, or follows a sliding window. ApplySettings compares new settings with current state
 * and relayouts or repositions only what changed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using qualelia;
using qualelia.View.Utility;

namespace qualelia.View.FFT
{
	class AxisValueSettings
	{
		/// <summary>
		/// Serves as both the profile section and the XML element name, so the two persistence
		/// paths share it.
		/// </summary>
		const string section = "AxisValue";

        public Notation notation;
        public Position prefPosition;
        public ScalingMode mode;
        public double min, max;

        const double DEF_MIN = -1;
        const double DEF_MAX = +1;

        public AxisValueSettings()
        {
            // Every new instance starts from the last saved profile values, not from zeroed
            // fields.
            LoadFromRegistry();
        }

        public void LoadFromRegistry()
        {
            Profiler prof = ViewPlugin.Profiler;
            notation = (Notation)prof.ReadProfileInt(section, "notation", (int)Notation.Standard);
            prefPosition = (Position)prof.ReadProfileInt(section, "position", (int)Position.TopLeft);
            mode = (ScalingMode)prof.ReadProfileInt(section, "mode", (int)ScalingMode.Manual);
            min = prof.ReadProfileDouble(section, "min", DEF_MIN);
            max = prof.ReadProfileDouble(section, "max", DEF_MAX);
        }

        public void SaveToRegistry()
        {
            Profiler prof = ViewPlugin.Profiler;
            prof.WriteProfileInt(section, "notation", (int)notation);
            prof.WriteProfileInt(section, "position", (int)prefPosition);
            prof.WriteProfileInt(section, "mode", (int)mode);
            prof.WriteProfileDouble(section, "min", min);
            prof.WriteProfileDouble(section, "max", max);
        }

		public static AxisValueSettings LoadFromXml(System.Xml.XmlNode node)
		{
            // Steps into the child element named by section, so the caller passes the parent node.
            node = node[section];
            // The fresh instance holds profile values, and each of them is passed as the fallback
            // for its XML element.
            AxisValueSettings s = new AxisValueSettings();
            s.notation = (Notation)XmlHelper.LoadElementInt(node, "notation", (int) s.notation);
            s.prefPosition = (Position)XmlHelper.LoadElementInt(node, "position", (int)s.prefPosition);
            s.mode = (ScalingMode)XmlHelper.LoadElementInt(node, "mode", (int)s.mode);
            s.min = XmlHelper.LoadElementDouble(node, "min", s.min);
            s.max = XmlHelper.LoadElementDouble(node, "max", s.max);

			return s;
		}
		public void SaveToXml(System.Xml.XmlTextWriter xmlOut)
		{
			xmlOut.WriteStartElement(section);
            XmlHelper.AddElement(xmlOut, "notation", (int)notation);
            XmlHelper.AddElement(xmlOut, "position", (int)prefPosition);
            XmlHelper.AddElement(xmlOut, "mode", (int)mode);
            XmlHelper.AddElement(xmlOut, "min", min);
            XmlHelper.AddElement(xmlOut, "max", max);
			xmlOut.WriteEndElement();
		}
	}

    class AxisValue : AxisZoom
    {
        Manager manager;
        
        ScaleDouble scale;
        AxisLayout layout;
        AxisValueControl control;

        ScalingMode mode;
        Position prefPos;
        /// <summary>
        /// Stays true until the first DynAutoScale call that finds finite extremes. That call then
        /// runs a full AutoScale whatever the mode. LoadFromXml clears the flag for Manual mode.
        /// </summary>
        bool firstDynScale = true;

        /// <summary>
        /// Collects the padded ranges added in DynAuto mode and reports their overall MinMin and
        /// MaxMax.
        /// </summary>
        SlideCalc slider = new SlideCalc(1000);

        public AxisValue(Manager manager, int colorIndex)
        {
            this.manager = manager;
            control = new AxisValueControl(this);

            AxisValueSettings s = new AxisValueSettings();
            LayoutManager lm = manager.LayoutManager;

            this.mode = s.mode;
            this.prefPos = s.prefPosition;
            // Extremes span the whole double range. The visible range comes from the settings, for
            // example -1..+1 when nothing was saved.
            this.scale = ScaleDouble.Create(ScaleType.Linear, double.MinValue, double.MaxValue, s.min, s.max);
            this.layout = new AxisValueLayout(this, lm.ValueAlign, lm.GetValuePos(prefPos), lm.ValueFlipped, s.notation, colorIndex);
        }

        /// <summary>
        /// Min and max come from the base Scale, not from CurrentScale, so an active zoom is not
        /// part of the snapshot.
        /// </summary>
        public AxisValueSettings CreateSettings()
        {
            return new AxisValueSettings()
            {
                mode = this.mode,
                prefPosition = this.prefPos,
                min = this.scale.Min,
                max = this.scale.Max,
                notation = this.layout.Notation
            };
        }

        /// <summary>
        /// A notation or scaling change runs DoLayout. When DoLayout returns true the request is
        /// passed up through actions.FullLayout; otherwise only this control is invalidated.
        /// </summary>
        public void ApplySettings(AxisValueSettings s, SettingsActions actions)
        {
            if (s.notation != layout.Notation)
            {
                layout.Notation = s.notation;
                using (Graphics g = control.CreateGraphics())
                {
                    if (layout.DoLayout(g))
                        actions.FullLayout = true;
                    else
                        control.Invalidate();
                }
            }

            // Saved min and max matter only in Manual mode. In the automatic modes the range is
            // recomputed at once from the curves, with the current tick count as the time
            // reference.
            if (mode != s.mode || ((mode == ScalingMode.Manual) && (s.min != scale.Min || s.max != scale.Max)))
            {
                mode = s.mode;
                if (mode == ScalingMode.Manual)
                    scale.SetRange(s.min, s.max);
                else DynAutoScale(DateTime.Now.Ticks);

                using (Graphics g = control.CreateGraphics())
                {
                    if (layout.DoLayout(g))
                        actions.FullLayout = true;
                    else
                        control.Invalidate();
                }
            }

            // A position change goes through the manager's UpdatePositions and always requests a
            // full layout.
            if (prefPos != s.prefPosition)
            {
                prefPos = s.prefPosition;
                manager.AcManager.UpdatePositions();
                actions.FullLayout = true;
            }
        }

        #region Interface

        public override Manager Manager { get { return manager; } }
        public override ScaleDouble Scale { get { return scale; } }
        public override AxisLayout Layout { get { return layout; } }
        public override AxisControl Control { get { return control; } }
        public override Position PrefPos { get { return prefPos; } }

        public override bool IsAlone()
        {
            return manager.AcManager.IsAlone(this);
        }

        #endregion


        public override bool AllowMouseEvents()
        {
            // In automatic modes the base scale is rewritten by DynAutoScale, so mouse input is
            // allowed there only once a zoom level exists.
            return (mode == ScalingMode.Manual) || IsZoomed();
        }

        /// <summary>
        /// Fits the current scale, which is the top zoom level when zoomed, to the active curves.
        /// It first sets the exact data range, then widens it by mapping the pixels ten past each
        /// end back to values. If no active curve gives finite extremes it returns false and leaves
        /// the scale unchanged.
        /// </summary>
        public override bool AutoScale()
        {
            double min, max;
            GetVisibleExtremes(out min, out max);
            if (double.IsInfinity(min) || double.IsInfinity(max))
                return false;

            ScaleDouble newScale = CurrentScale;
            double prevMin = newScale.Min;
            double prevMax = newScale.Max;
            newScale.SetRange(min, max);
            min = newScale.TransformToScale(control.PixelPastMin(10));
            max = newScale.TransformToScale(control.PixelPastMax(10));
            newScale.SetRange(min, max);
            // True when either bound moved.
            return ((prevMin != newScale.Min) || (prevMax != newScale.Max));
        }

        /// <summary>
        /// Constructs with colour index 0, then overwrites the profile-based state with the XML
        /// values. Here the layout position is set from prefPosition directly, whereas the
        /// constructor maps it through LayoutManager.GetValuePos.
        /// </summary>
        public static AxisValue LoadFromXml(XmlNode node, Manager manager)
        {
            AxisValueSettings s = AxisValueSettings.LoadFromXml(node);

            AxisValue av = new AxisValue(manager, 0);
            av.scale = ScaleDouble.Create(ScaleType.Linear, double.MinValue, double.MaxValue, s.min, s.max);
            av.mode = s.mode;
            // Keeps a loaded manual range from being replaced by the one-time first autoscale.
            if (s.mode == ScalingMode.Manual)
                av.firstDynScale = false;
            av.layout.Notation = s.notation;
            av.prefPos = s.prefPosition;
            av.layout.Position = s.prefPosition;

            return av;
        }
        public void SaveToXml(XmlTextWriter xmlOut)
        {
            CreateSettings().SaveToXml(xmlOut);
        }

        /// <summary>
        /// Seeds with +inf and -inf, so both stay infinite when no curve is active, which is what
        /// callers test for. Each active curve then widens the range.
        /// </summary>
        private void GetVisibleExtremes(out double vMin, out double vMax)
        {
            vMin = double.PositiveInfinity;
            vMax = double.NegativeInfinity;
            double min, max;
            foreach (Curve c in manager.AcManager.GetCurves(this))
            {
                if (c.IsActive())
                {
                    c.GetVisibleExtremes(out min, out max);
                    vMin = Math.Min(vMin, min);
                    vMax = Math.Max(vMax, max);
                }
            }
        }

        /// <summary>
        /// Returns false when there is no finite data or the mode is Manual. Otherwise it pads the
        /// data range on the base scale and applies the mode rule. It returns true only if a bound
        /// changed.
        /// </summary>
        public bool DynAutoScale(long localTimeRef)
        {
            double min, max;
            GetVisibleExtremes(out min, out max);
            if (double.IsInfinity(min) || double.IsInfinity(max))
                return false;

            // always perform autoscale at the first DynAutoScale call.
            if (firstDynScale)
            {
                firstDynScale = false;
                return AutoScale();
            }

            if (mode == ScalingMode.Manual)
                return false;

            double prevMin = scale.Min;
            double prevMax = scale.Max;
            // Sets the data range on the base scale before the padding pixels are mapped, so
            // TransformToScale works against that range.
            scale.SetRange(min, max);
            min = scale.TransformToScale(control.PixelPastMin(10));
            max = scale.TransformToScale(control.PixelPastMax(10));
           
            if (mode == ScalingMode.DynAutoInc)
            {
                // The range only grows: with a previous range of 0..10 and a new padded range of
                // -2..8, the result is -2..10.
                min = Math.Min(prevMin, min);
                max = Math.Max(prevMax, max);
                scale.SetRange(min, max);
            }
            else if (mode == ScalingMode.DynAuto)
            {
                // The shown range is the slider's MinMin and MaxMax over everything added, not
                // just the latest data.
                slider.Add(min, max, localTimeRef);
                scale.SetRange(slider.MinMin, slider.MaxMax);
            }

            return ((prevMin != scale.Min) || (prevMax != scale.Max));
        }

        public ScalingMode Mode { get { return mode; } }
        public int ColorIndex
        {
            get { return layout.ColorIndex; }
            set { layout.ColorIndex = value; }
        }
    }
}
