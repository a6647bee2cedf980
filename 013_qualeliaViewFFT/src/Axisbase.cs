/*
 * Implements the base axis in two forms, plus their shared persisted settings. AxisBaseSettings
 * loads unit, notation and position from the profile when constructed. Its XML form also carries a
 * tickGenerator flag, which CreateSettings fills by checking whether the axis is the manager's
 * tick axis. AxisBase is zoomable and autoscales back to its scale's extremes, which are created
 * as 0..500. AxisFactor has a single unzoomed scale and never autoscales. Both ApplySettings
 * methods report whether a full repaint is needed, and both rebuild the scale, keeping its range,
 * when the manager's scale type differs.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using qualelia;
using qualelia.View.Utility;

namespace qualelia.View.FFT
{
    class AxisBaseSettings
    {
        const string section = "AxisBase";

        public const double DEF_MIN = 0;
        public const double DEF_MAX = 500;

        Notation notation;
        public Notation Notation { get { return notation; } set { notation = value; } }
        Position position;
        public Position Position { get { return position; } set { position = value; } }
        /// <summary>
        /// Not read from or written to the profile, so a fresh instance leaves it false. Only XML
        /// loading and CreateSettings set it.
        /// </summary>
        bool tickGenerator;
        public bool TickGenerator { get { return tickGenerator; } set { tickGenerator = value; } }
        string unit;
        public string Unit { get { return unit; } set { unit = value; } }

        public AxisBaseSettings()
        {
            LoadFromRegistry();
        }

        public void LoadFromRegistry()
        {
            Profiler prof = ViewPlugin.Profiler;
            unit = prof.ReadProfileString(section, "unit", "");
            notation = (Notation)prof.ReadProfileInt(section, "notation", (int)Notation.Standard);
            position = (Position)prof.ReadProfileInt(section, "position", (int)Position.BottomRight);
        }

        public void SaveToRegistry()
        {
            Profiler prof = ViewPlugin.Profiler;
            prof.WriteProfileString(section, "unit", unit);
            prof.WriteProfileInt(section, "notation", (int)notation);
            prof.WriteProfileInt(section, "position", (int)position);
        }

        /// <summary>
        /// Reads elements from the given node itself, not from a child named by section as
        /// AxisValueSettings does. The caller must therefore pass the AxisBase element.
        /// </summary>
        public static AxisBaseSettings LoadFromXml(XmlNode node)
        {
            AxisBaseSettings s = new AxisBaseSettings();
            s.unit = XmlHelper.LoadElementString(node, "unit", s.unit);
            s.notation = (Notation)XmlHelper.LoadElementInt(node, "notation", (int)s.notation);
            s.position = (Position)XmlHelper.LoadElementInt(node, "position", (int)s.position);
            s.tickGenerator = XmlHelper.LoadElementBool(node, "tickGenerator", s.tickGenerator);
            return s;
        }
        public void SaveToXml(XmlTextWriter xmlOut)
        {
            xmlOut.WriteStartElement(section);
            XmlHelper.AddElement(xmlOut, "unit", unit);
            XmlHelper.AddElement(xmlOut, "notation", (int)notation);
            XmlHelper.AddElement(xmlOut, "position", (int)position);
            XmlHelper.AddElement(xmlOut, "tickGenerator", tickGenerator);
            xmlOut.WriteEndElement();
        }
    }

    class AxisBase : AxisZoom
    {
        Manager manager;
        Position prefPos;

        ScaleDouble scale;
        AxisLayout layout;
        AxisBaseControl control;

        public AxisBase(Manager manager, ScaleType type, AxisBaseSettings s)
        {
            this.manager = manager;
            control = new AxisBaseControl(this);

            prefPos = s.Position;
            LayoutManager lm = manager.LayoutManager;
            // Extremes and the initial visible range are both DEF_MIN..DEF_MAX (0..500).
            scale = ScaleDouble.Create(type, AxisBaseSettings.DEF_MIN, AxisBaseSettings.DEF_MAX, AxisBaseSettings.DEF_MIN, AxisBaseSettings.DEF_MAX);
            layout = new AxisBaseLayout(this, lm.BaseAlign, lm.GetBasePos(prefPos), lm.BaseFlipped, s.Notation, -1);
            layout.Label = s.Unit;
        }

        public AxisBaseSettings CreateSettings()
        {
            // Reference equality decides whether this exact axis instance is the manager's tick
            // axis.
            return new AxisBaseSettings()
            {
                TickGenerator = object.ReferenceEquals(this, manager.AbManager.TickAxis),
                Notation      = this.layout.Notation,
                Unit          = this.layout.Label,
                Position      = this.prefPos,
            };
        }

        /// <summary>
        /// Every field that differs sets repaintFull. The scale type is taken from the manager's
        /// shared base-axis settings, not from s.
        /// </summary>
        public bool ApplySettings(AxisBaseSettings s)
        {
            bool repaintFull = false;

            if (s.Unit != layout.Label)
            {
                repaintFull = true;
                layout.Label = s.Unit;
            }
            if (s.Notation != layout.Notation)
            {
                repaintFull = true;
                layout.Notation = s.Notation;
            }
            if (prefPos != s.Position)
            {
                repaintFull = true;
                prefPos = s.Position;
            }
            if (scale.Type != manager.AbManager.Settings.scaleType)
            {
                repaintFull = true;
                // All zoom levels are dropped first, because the zoom stack holds scales of the
                // old type.
                manager.View.ZoomClear(false);
                // The new scale keeps the extremes and visible range; for example a linear 10..200
                // scale stays 10..200 under the new type.
                scale = ScaleDouble.Create(manager.AbManager.Settings.scaleType, scale.MinExtreme, scale.MaxExtreme, scale.Min, scale.Max);
            }

            return repaintFull;
        }

        #region Interface

        public override Manager Manager { get { return manager; } }
        public override ScaleDouble Scale { get { return scale; } }
        public override AxisLayout Layout { get { return layout; } }
        public override AxisControl Control { get { return control; } }
        public override Position PrefPos { get { return prefPos; } }
        public override bool AllowMouseEvents()
        {
            return true;
        }
        /// <summary>
        /// Resets the current scale to its extremes, so an unzoomed 100..300 becomes 0..500 and the
        /// method returns true.
        /// </summary>
        public override bool AutoScale()
        {
            ScaleDouble newScale = CurrentScale;
            double prevMin = newScale.Min;
            double prevMax = newScale.Max;
            newScale.SetRange(newScale.MinExtreme, newScale.MaxExtreme);
            return ((prevMin != newScale.Min) || (prevMax != newScale.Max));
        }

        public override bool IsAlone()
        {
            return manager.AbManager.IsAlone(this);
        }

        #endregion
    }

    /// <summary>
    /// A base axis without zoom: Scale and CurrentScale are the same object.
    /// </summary>
    class AxisFactor : Axis
    {
        Manager manager;
        Position prefPos;

        ScaleDouble scale;
        AxisLayout layout;
        AxisBaseControl control;
        double factor;

        public AxisFactor(Manager manager, ScaleType type, AxisBaseSettings s)
        {
            this.manager = manager;
            this.control = new AxisBaseControl(this);

            prefPos = s.Position;
            LayoutManager lm = manager.LayoutManager;
            // Created with extremes only, unlike AxisBase, which also passes the visible range.
            scale = ScaleDouble.Create(type, AxisBaseSettings.DEF_MIN, AxisBaseSettings.DEF_MAX);
            layout = new AxisFactorLayout(this, lm.BaseAlign, lm.GetBasePos(prefPos), lm.BaseFlipped, s.Notation, -1);
            layout.Label = s.Unit;
        }

        public double Factor
        {
            get { return factor; }
            set { factor = value; }
        }

        public AxisBaseSettings CreateSettings()
        {
            return new AxisBaseSettings()
            {
                TickGenerator = object.ReferenceEquals(this, manager.AbManager.TickAxis),
                Notation = this.layout.Notation,
                Unit = this.layout.Label,
                Position = this.prefPos,
            };
        }

        public bool ApplySettings(AxisBaseSettings s)
        {
            bool repaintFull = false;

            if (s.Unit != layout.Label)
            {
                repaintFull = true;
                layout.Label = s.Unit;
            }
            if (s.Notation != layout.Notation)
            {
                repaintFull = true;
                layout.Notation = s.Notation;
            }
            if (prefPos != s.Position)
            {
                repaintFull = true;
                prefPos = s.Position;
            }
            // Same rebuild as AxisBase, but with no zoom clearing, because this axis has no zoom
            // stack.
            if (scale.Type != manager.AbManager.Settings.scaleType)
            {
                repaintFull = true;
                scale = ScaleDouble.Create(manager.AbManager.Settings.scaleType, scale.MinExtreme, scale.MaxExtreme, scale.Min, scale.Max);
            }

            return repaintFull;
        }

        #region Interface

        public override Manager Manager { get { return manager; } }
        public override ScaleDouble Scale { get { return scale; } }
        public override ScaleDouble CurrentScale { get { return scale; } }
        public override AxisLayout Layout { get { return layout; } }
        public override AxisControl Control { get { return control; } }
        public override Position PrefPos { get { return prefPos; } }

        public override bool AutoScale()
        {
            return false;
        }
        public override bool AllowMouseEvents()
        {
            return true;
        }
        public override bool IsAlone()
        {
            return manager.AbManager.IsAlone(this);
        }

        #endregion
    }
}
