/*
 * Places and paints frequency markers on a chart: one main marker, harmonic markers at integer
 * divisions and multiples of its frequency, and sideband markers at fixed offsets around it.
 * Update runs a fixed pipeline where each step reads what the previous one filled in: frequencies,
 * then pixels, then curve values at those frequencies, then frequency labels, then the layout swap
 * for vertical charts, then the hover popup, then label overlap removal. Drawing goes through an
 * overlay window when UseOverlay is set; otherwise the chart is invalidated instead. A second
 * overlay shows the value nearest the cursor, and mouse handlers let the user drag the main
 * marker.
 */
using DevExpress.XtraGrid;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Drawing2D = System.Drawing.Drawing2D;
using System.Xml;
using qualelia.Utility;
using qualelia.View.Utility;

namespace qualelia.View.FFT
{
    /// <summary>
    /// Creates two overlay windows from the manager's overlay manager: one paints all markers and
    /// values, the other only the hover popup.
    /// </summary>
    class MarkerManager
    {
        private Manager manager;
        /// <summary>
        /// ApplySettings compares the new settings against this object before replacing it, to
        /// decide whether the marker lists must be rebuilt.
        /// </summary>
        private MarkerSettings settings;

        private bool enabled;
        /// <summary>
        /// When false, the marker overlay stays hidden and changes invalidate the chart instead.
        /// </summary>
        private bool useOverlay;

        private OverlayWindow olwPopup;
        private OverlayWindow olwMarkers;

        /// <summary>
        /// The only marker the user can drag; every other marker's frequency is derived from its
        /// tickFreq, and it stays in markers and markers_large at all times.
        /// </summary>
        private Marker marker;
        /// <summary>
        /// The harmonic lists (below, above) and sideband lists (sideBelow, sideAbove) are resized
        /// only by ApplySettings.
        /// </summary>
        private List<Marker> below;
        private List<Marker> above;
        private List<Marker> sideBelow;
        private List<Marker> sideAbove;
        /// <summary>
        /// markers holds every marker, markers_small holds the sidebands and markers_large holds
        /// the main marker plus the harmonics; only large markers get drag handles and frequency
        /// labels.
        /// </summary>
        private List<Marker> markers;
        private List<Marker> markers_small;
        private List<Marker> markers_large;

        /// <summary>
        /// Parallel lists sharing one index: valueCurves[i] is the curve, valueList[i] its points
        /// at the visible markers, valueAlign[i] the orientation those points are currently stored
        /// in.
        /// </summary>
        private List<Curve> valueCurves;
        private List<Alignment> valueAlign;
        private List<List<MarkerValue>> valueList;
        /// <summary>
        /// Set by UpdateValueLabels to the point near the cursor and its curve; both are null when
        /// no point is within reach.
        /// </summary>
        private Curve curvePopup;
        private MarkerValue valuePopup;

        /// <summary>
        /// Endpoints of the two solid lines joining the outermost lower and upper sidebands.
        /// </summary>
        private Point sideMax1, sideMax2;
        private Point sideMin1, sideMin2;
        /// <summary>
        /// Subsets of the marker lists whose frequency lies inside the current tick scale; rebuilt
        /// by each UpdateFrequencies.
        /// </summary>
        private List<Marker> visMarkers;
        private List<Marker> visMarkers_small;
        private List<Marker> visMarkers_large;

        /// <summary>
        /// Both overlays start hidden with empty bounds, and only the main marker exists until
        /// ApplySettings creates harmonics and sidebands.
        /// </summary>
        public MarkerManager(Manager manager)
        {
            this.manager = manager;

            this.settings = new MarkerSettings();

            this.olwMarkers = manager.OlwManager.CreateOverlayWindow(
                Rectangle.Empty, new PaintEventHandler(OnPaintMarkers));
            this.olwMarkers.Visible = false;

            this.olwPopup = manager.OlwManager.CreateOverlayWindow(
                Rectangle.Empty, new PaintEventHandler(OnPaintPopup));
            this.olwPopup.Visible = false;

            this.marker = new Marker(true, true);
            this.below = new List<Marker>();
            this.above = new List<Marker>();
            this.sideBelow = new List<Marker>();
            this.sideAbove = new List<Marker>();
            this.markers = new List<Marker>();
            this.visMarkers = new List<Marker>();

            this.markers_small = new List<Marker>();
            this.markers_large = new List<Marker>();

            this.markers.Add(this.marker);
            this.markers_large.Add(this.marker);

            this.valueList = new List<List<MarkerValue>>();
            this.valueAlign = new List<Alignment>();
            this.valueCurves = new List<Curve>();
            this.valuePopup = null;
        }

        /// <summary>
        /// Returns a copy so the caller can edit settings without affecting the active ones until
        /// they are passed to ApplySettings.
        /// </summary>
        public MarkerSettings CreateSettings()
        {
            return this.settings.Clone();
        }

        /// <summary>
        /// Rebuilds the list with fresh markers only when its length differs from count, and
        /// returns whether it did; frequencies are filled in later by UpdateFrequencies. For
        /// example, 3 markers with count 3 keeps the existing objects and returns false.
        /// </summary>
        private bool ApplySettings(List<Marker> list, int count)
        {
            if (list.Count != count)
            {
                list.Clear();
                for (int i = 0; i < count; i++)
                    list.Add(new Marker(false, false));
                return true;
            }
            else return false;
        }

        /// <summary>
        /// The combined lists are rebuilt only when a count, the sideband offset or the label flag
        /// changed; otherwise the new settings are simply stored.
        /// </summary>
        public void ApplySettings(MarkerSettings newSettings, SettingsActions actions)
        {
            bool recalcMarkers = false;

            recalcMarkers |= ApplySettings(this.below, newSettings.harmonicBelow);
            recalcMarkers |= ApplySettings(this.above, newSettings.harmonicAbove);
            recalcMarkers |= ApplySettings(this.sideBelow, newSettings.sidebandCount);
            recalcMarkers |= ApplySettings(this.sideAbove, newSettings.sidebandCount);

            // These comparisons must run before this.settings is replaced below, or they would
            // compare the new settings with themselves.
            recalcMarkers |= (this.settings.sidebandOffset != newSettings.sidebandOffset);
            recalcMarkers |= (this.settings.showBaseLabels != newSettings.showBaseLabels);
            
            this.settings = newSettings;

            // Sidebands are added to markers before the large markers, so in the visible list
            // painted later the large markers are drawn on top.
            if (recalcMarkers)
            {
                this.markers.Clear();
                this.markers_small.Clear();
                this.markers_large.Clear();

                this.markers_small.AddRange(this.sideBelow);
                this.markers_small.AddRange(this.sideAbove);

                this.markers_large.Add(this.marker);
                this.markers_large.AddRange(this.below);
                this.markers_large.AddRange(this.above);

                this.markers.AddRange(this.markers_small);
                this.markers.AddRange(this.markers_large);

                // showBaseLabels applies to the harmonics; the main marker is set back to showing
                // text afterwards, so it is always labeled.
                foreach (var item in this.markers_large)
                    item.showText = this.settings.showBaseLabels;
                this.marker.showText = true;

                // Update does nothing while disabled, but the chart is flagged for invalidation
                // either way.
                Update();
                actions.invalidateChart = true;
            }
        }

        public void SaveToXml(XmlTextWriter xmlOut)
        {
            this.settings.SaveToXml(xmlOut);
        }

        public bool Enabled
        {
            get { return this.enabled; }
            set
            {
                // enabled is assigned before Update because Update only runs its pipeline when
                // this flag is set, so positions are fresh before the overlay is shown.
                if (this.enabled != value)
                {
                    this.enabled = value;
                    if (value) Update();
                    if (this.useOverlay) this.olwMarkers.Visible = value;
                    else this.manager.Chart.Invalidate();
                }
            }
        }

        public bool UseOverlay
        {
            get { return this.useOverlay; }
            set
            {
                if (this.useOverlay != value)
                {
                    // Invalidating the chart lets its own painting add or drop the markers, while
                    // the overlay is shown only when markers are also enabled.
                    this.useOverlay = value;
                    this.manager.Chart.Invalidate();
                    this.olwMarkers.Visible = this.enabled && value;
                }
            }
        }

        /// <summary>
        /// NaN makes the next UpdateFrequencies put the main marker back at the middle of the tick
        /// axis.
        /// </summary>
        public void Reset()
        {
            this.marker.tickFreq = double.NaN;
        }

        public void UpdateBounds(Graphics gfx)
        {
            // The marker overlay covers exactly the front plane.
            this.olwMarkers.Bounds = this.manager.LayoutManager.FrontPlaneBounds;
        }

        /// <summary>
        /// Both public overloads pass forced as false, so the pipeline runs only while enabled.
        /// </summary>
        public void Update()
        {
            Update(null, false);
        }

        public void Update(Graphics gfx)
        {
            Update(gfx, false);
        }

        /// <summary>
        /// Order matters: pixels need the visible lists, values need baseFreq and pxFreq, labels
        /// need pxFreq, and the layout swap must run once on freshly computed horizontal
        /// coordinates before the popup and overlap steps read the final positions.
        /// </summary>
        private void Update(Graphics gfx, bool forced)
        {
            if (this.enabled || forced)
            {
                UpdateFrequencies();
                UpdatePixels();
                // A null curve list makes UpdateValues recompute every active curve.
                UpdateValues(null);
                UpdateFreqLabels(gfx);
                ApplyLayout(true, true, true);
                bool invalPopup = UpdateValueLabels(gfx);
                RemoveFreqOverlap();

                if (this.enabled)
                {
                    if (invalPopup)
                        InvalidatePopup();
                    if (this.useOverlay)
                        this.olwMarkers.Invalidate();
                }
            }
        }

        private void UpdateFrequencies()
        {
            ScaleDouble tScale = this.manager.AbManager.TickAxis.CurrentScale;
            AxisControl tAxis = this.manager.AbManager.TickAxis.Control;
            ScaleDouble bScale = this.manager.AbManager.BaseAxis.CurrentScale;

            // Math.Min takes the lower pixel end, so an inverted axis still yields its midpoint;
            // for example, ends 450 and 50 with range 400 give pixel 50 + 200 = 250.
            if (double.IsNaN(this.marker.tickFreq))
            {
                int px = Math.Min(tAxis.PixelMin, tAxis.PixelMax) + tAxis.PixelRange / 2;
                this.marker.tickFreq = tScale.TransformToScale(px);
            }

            // Harmonics below divide by 2, 3, ... and harmonics above multiply by 2, 3, ...; with
            // the main marker at 1000 this gives 500, 333.3, ... and 2000, 3000, ...
            for (int i = 0; i < this.below.Count; i++)
                this.below[i].tickFreq = this.marker.tickFreq / (i + 2);

            for (int i = 0; i < this.above.Count; i++)
                this.above[i].tickFreq = this.marker.tickFreq * (i + 2);

            // Sidebands step outward by the offset; with 1000 and offset 50 this gives 950, 900,
            // ... below and 1050, 1100, ... above.
            for (int i = 0; i < this.sideBelow.Count; i++)
                this.sideBelow[i].tickFreq = this.marker.tickFreq - (i + 1) * settings.sidebandOffset;

            for (int i = 0; i < this.sideAbove.Count; i++)
                this.sideAbove[i].tickFreq = this.marker.tickFreq + (i + 1) * settings.sidebandOffset;

            // Maps each tick-axis frequency to the base axis through the shared pixel position;
            // UpdateValues reads the curves at this base value.
            foreach (Marker marker in this.markers)
                marker.baseFreq = bScale.TransformToScale(tScale.TransformToPixel(marker.tickFreq));

            // Visibility is inclusive of both scale ends; new lists are built on every call.
            this.visMarkers_small = this.markers_small.FindAll(m => tScale.Min <= m.tickFreq && m.tickFreq <= tScale.Max);
            this.visMarkers_large = this.markers_large.FindAll(m => tScale.Min <= m.tickFreq && m.tickFreq <= tScale.Max);
            this.visMarkers = new List<Marker>();
            this.visMarkers.AddRange(this.visMarkers_small);
            this.visMarkers.AddRange(this.visMarkers_large);
        }

        /// <summary>
        /// Positions are computed as if the base axis were horizontal: x is the frequency pixel and
        /// y values come from the first value axis; ApplyLayout swaps them for vertical charts.
        /// </summary>
        private void UpdatePixels()
        {
            int px;
            ScaleDouble scale = this.manager.AbManager.TickAxis.CurrentScale;
            AxisControl axis = this.manager.AcManager.ValueAxes[0].Control;
            int p1 = axis.PixelMin;
            int r1 = axis.PixelPastMin(-10);
            int p2 = axis.PixelMax;
            int r2 = axis.PixelPastMax(-10);

            foreach (Marker marker in this.visMarkers_large)
            {
                px = marker.pxFreq = scale.TransformToPixel(marker.tickFreq);
                marker.p1 = new Point(px, p1);
                marker.p2 = new Point(px, p2);
                // A 3-pixel-wide, 11-pixel-tall handle centered on px at each end of the line;
                // MouseOverMarker hit-tests the main marker's pair.
                marker.r1 = new Rectangle(px - 1, Math.Min(p1, r1), 3, 11);
                marker.r2 = new Rectangle(px - 1, Math.Min(p2, r2), 3, 11);
            }

            // Sideband markers only span between the two inner positions and get no handles.
            foreach (Marker marker in this.visMarkers_small)
            {
                px = marker.pxFreq = scale.TransformToPixel(marker.tickFreq);
                marker.p1 = new Point(px, r1);
                marker.p2 = new Point(px, r2);
            }

            // The last element of each sideband list is the outermost one, since the offset grows
            // with the index.
            if (this.settings.sidebandCount > 0)
            {
                double baseMin = this.sideBelow[this.sideBelow.Count - 1].tickFreq;
                double baseMax = this.sideAbove[this.sideAbove.Count - 1].tickFreq;
                // The connector points are updated only when the sideband span overlaps the scale;
                // otherwise they keep their previous values.
                if (baseMin < scale.Max && baseMax > scale.Min)
                {
                    px = scale.TransformToPixel(baseMin);
                    this.sideMin1 = new Point(px, r1);
                    this.sideMax1 = new Point(px, r2);
                    px = scale.TransformToPixel(baseMax);
                    this.sideMin2 = new Point(px, r1);
                    this.sideMax2 = new Point(px, r2);
                }
            }
        }

        /// <summary>
        /// Curves in calcCurves are recomputed; other active curves keep their previous point
        /// lists, found by their index in the old lists, and curves that are no longer active are
        /// dropped.
        /// </summary>
        public void UpdateValues(List<Curve> calcCurves)
        {
            ScaleDouble valScale;
            List<MarkerValue> curveValues;
            var activeCurves = this.manager.AcManager.Curves.FindAll(c => c.IsActive());
            
            if (calcCurves == null)
            {
                calcCurves = activeCurves;
            }

            var tmpCurves = this.valueCurves;
            var tmpAlign = this.valueAlign;
            var tmpList = this.valueList;
            
            this.valueCurves = new List<Curve>(activeCurves.Count);
            this.valueAlign = new List<Alignment>(activeCurves.Count);
            this.valueList = new List<List<MarkerValue>>(activeCurves.Count);

            foreach (Curve curve in activeCurves)
            {
                if (calcCurves.Contains(curve))
                {
                    valScale = this.manager.AcManager.GetValueAxis(curve).CurrentScale;

                    curveValues = new List<MarkerValue>(this.visMarkers.Count);
                    foreach (Marker marker in this.visMarkers)
                    {
                        double val = curve.VisibleValueAt(marker.baseFreq);
                        // Points that are NaN or outside the value scale are skipped, so a curve's
                        // list can be shorter than visMarkers.
                        if (!(double.IsNaN(val) || val < valScale.Min || val > valScale.Max))
                            curveValues.Add(new MarkerValue(
                                marker.tickFreq, val, marker.pxFreq, valScale.TransformToPixel(val)));
                    }
                    
                    this.valueCurves.Add(curve);
                    this.valueList.Add(curveValues);
                    // New points are stored in horizontal orientation; ApplyLayout swaps them when
                    // the base alignment differs.
                    this.valueAlign.Add(Alignment.Horizontal);
                }
                else 
                {
                    // A reused list keeps its recorded alignment, so ApplyLayout will not swap it
                    // a second time.
                    int index = tmpCurves.IndexOf(curve);
                    if (0 <= index && index < tmpList.Count)
                    {
                        this.valueCurves.Add(curve);
                        this.valueList.Add(tmpList[index]);
                        this.valueAlign.Add(tmpAlign[index]);
                    }
                }
            }
        }

        public void UpdateFreqLabels(Graphics gfx)
        {
            Font font = this.manager.Res.fontLabel;
            Axis axis = this.manager.AbManager.TickAxis;
            List<Marker> markers = this.visMarkers_large.FindAll(m => m.showText);
            // Decimals follow the scale units per pixel: range 1000 over 500 pixels gives log10(2)
            // = 0.3, floor 0, so 0 decimals; range 10 over 500 gives log10(0.02) = -1.7, floor -2,
            // so 2 decimals.
            int format = Math.Max(0, -(int)Math.Floor(
                Math.Log10((axis.CurrentScale.Max - axis.CurrentScale.Min) / (axis.Control.PixelRange))));
            int px;
            Size size;
            string suffix = string.Concat(" ", this.manager.AbManager.TickAxis.Layout.Label); 
            int y = this.manager.AcManager.ValueAxes[0].Control.PixelPastMax(-5);

            foreach (Marker marker in markers)
            {
                marker.text = string.Concat(marker.tickFreq.ToString("f" + format), suffix);
                size = Utility.MeasureText(gfx,marker.text,font);
                // The label sits to the right of the marker when it fits within the axis pixel
                // range, and otherwise flips to the left; gapLeft records which side was chosen.
                if (marker.pxFreq + size.Width + Marker.HGAP < axis.Control.PixelRange)
                {
                    marker.gapLeft = true;
                    px = marker.pxFreq;
                }
                else
                {
                    marker.gapLeft = false;
                    px = marker.pxFreq - size.Width - Marker.HGAP;
                }
                marker.rText = new Rectangle(px, y, size.Width + Marker.HGAP, size.Height);
            }
        }

        /// <summary>
        /// Each flag selects one group to convert from the horizontal coordinates computed earlier
        /// to the current base alignment.
        /// </summary>
        public void ApplyLayout(bool markers, bool values, bool freqLabels)
        {
            Alignment b_alg = this.manager.LayoutManager.BaseAlign;
            bool v_flip = this.manager.LayoutManager.ValueFlipped;
            int i;

            // Every call with a vertical base swaps the marker and sideband coordinates again, so
            // it is meant to follow a fresh UpdatePixels.
            if (markers && b_alg == Alignment.Vertical)
            {
                foreach (Marker marker in this.visMarkers)
                    marker.FlipAlign();
                this.sideMin1 = new Point(this.sideMin1.Y, this.sideMin1.X);
                this.sideMax1 = new Point(this.sideMax1.Y, this.sideMax1.X);
                this.sideMin2 = new Point(this.sideMin2.Y, this.sideMin2.X);
                this.sideMax2 = new Point(this.sideMax2.Y, this.sideMax2.X);
            }

            if (values)
            {
                i = 0;
                foreach (List<MarkerValue> valList in this.valueList)
                {
                    // Only lists whose recorded alignment differs from the base alignment are
                    // swapped, and the new alignment is then recorded against them.
                    if (this.valueAlign[i++] != b_alg)
                    {
                        this.valueAlign[i - 1] = b_alg;
                        foreach (MarkerValue val in valList)
                            val.Location = new Point(val.Location.Y, val.Location.X);
                    }
                }
            }

            if (freqLabels)
            {
                List<Marker> labelMarkers = this.visMarkers_large.FindAll(m => m.showText);
                // In these two orientations the label must extend the other way from its reference
                // line, so it is shifted by its own height before any transpose.
                if ((b_alg == Alignment.Horizontal && v_flip) || 
                    (b_alg == Alignment.Vertical && !v_flip)) 
                {
                    foreach (Marker marker in labelMarkers)
                        marker.rText.Y -= marker.rText.Height;
                }
                // For a vertical base the label rectangle is transposed; PaintMarkers draws the
                // text rotated 90 degrees into it.
                if (b_alg == Alignment.Vertical)
                {
                    foreach (Marker marker in labelMarkers)
                        marker.rText = new Rectangle(
                            marker.rText.Y, marker.rText.X,
                            marker.rText.Height, marker.rText.Width);
                }
            }
        }

        /// <summary>
        /// Recomputes the popup and refreshes its overlay only when the popup rectangle changed.
        /// </summary>
        public void UpdateValueLabels()
        {
            if (UpdateValueLabels(null))
                InvalidatePopup();
        }
        
        /// <summary>
        /// Picks the value point closest to the cursor within 20 pixels across all curves; on ties
        /// the first one found wins, because the test is a strict less-than. Returns true when the
        /// popup rectangle differs from the previous one.
        /// </summary>
        private bool UpdateValueLabels(Graphics gfx)
        {
            // The old rectangle is captured before the popup is cleared, so the return value can
            // detect appearance, disappearance or movement.
            Rectangle oldRect = (this.valuePopup == null) ?
                Rectangle.Empty : this.valuePopup.rText;
            this.valuePopup = null;
            this.curvePopup = null;
           
            Size offs = this.manager.LayoutManager.FrontPlaneOffset;
            Rectangle bounds = this.manager.LayoutManager.FrontPlaneBounds;
            Point mousePos = this.manager.Chart.PointToClient(Cursor.Position);

            if (this.enabled && bounds.Contains(mousePos))
            {
                // Value locations are relative to the front plane, so the cursor is shifted by the
                // plane offset before distances are measured.
                mousePos -= offs;
                int dx, dy, dist, min = Int32.MaxValue; 

                for (int i = 0; i < this.valueList.Count; i++)
                {
                    List<MarkerValue> valList = this.valueList[i];
                    foreach (MarkerValue val in valList)
                    {
                        dx = mousePos.X - val.Location.X;
                        dy = mousePos.Y - val.Location.Y;
                        // Distance is truncated to an integer: dx 12 and dy 16 give 20, which is
                        // not below 20, so that point is not picked.
                        dist = (int) Math.Sqrt(dx*dx + dy*dy);
                        if (dist < 20 && dist < min)
                        {
                            min = dist;
                            this.valuePopup = val;
                            this.curvePopup = this.valueCurves[i];
                        }
                    }
                }
            }

            if (this.valuePopup != null)
            {
                Axis ax_x = this.manager.AbManager.TickAxis;
                Axis ax_y = this.manager.AcManager.GetValueAxis(this.curvePopup);
                int format_y = Math.Max(0, -(int)Math.Floor(
                    Math.Log10((ax_y.CurrentScale.Max - ax_y.CurrentScale.Min) / (ax_y.Control.PixelRange))));
                int format_x = Math.Max(0, -(int)Math.Floor(
                    Math.Log10((ax_x.CurrentScale.Max - ax_x.CurrentScale.Min) / (ax_x.Control.PixelRange))));

                this.valuePopup.text = " x = " + this.valuePopup.x.ToString("f" + format_x);
                this.valuePopup.text += "\n y = " + this.valuePopup.y.ToString("f" + format_y);

                Point p = this.valuePopup.Location;
                Size s = Utility.MeasureText(gfx, this.valuePopup.text, this.manager.Res.fontLabel);
                // The text goes 10 pixels right of the point unless that would pass the plane
                // width, and then 10 pixels to its left.
                p.X += (p.X + s.Width + 10 < bounds.Width) ? 10 : -s.Width - 10;
                // Above the point with a 7-pixel gap when it fits below the top edge, otherwise 7
                // pixels below.
                p.Y += (p.Y - s.Height - 7 > 0) ? -s.Height - 7 : 7;
                this.valuePopup.rText = new Rectangle(p, s);

                // The overlay bounds are in chart coordinates and cover both the text box and the
                // point itself, grown by 1 pixel on every side.
                Rectangle r1 = new Rectangle(p + offs, s);
                Rectangle r2 = new Rectangle(this.valuePopup.Location + offs, Size.Empty);
                olwPopup.Bounds = Rectangle.Inflate(Rectangle.Union(r1, r2), 1, 1);
            }

            return oldRect != ((this.valuePopup == null) ?
                Rectangle.Empty : this.valuePopup.rText);
        }

        /// <summary>
        /// Sorts by descending tick frequency.
        /// </summary>
        private int Compare(Marker m1, Marker m2)
        {
            return m2.tickFreq.CompareTo(m1.tickFreq);
        }

        /// <summary>
        /// Label rectangles are listed first in descending frequency, followed by the legend and
        /// the visible labels. Starting from the lowest frequency, each label is tested against
        /// every rectangle after it; on a hit it is pushed one label size plus 2 pixels away from
        /// the axis and retested, until it collides with none of them.
        /// </summary>
        public void RemoveFreqOverlap()
        {
            List<Marker> markers = this.visMarkers_large.FindAll(m => m.showText);
            markers.Sort(this.Compare);
            List<Rectangle> rects = new List<Rectangle>(
                this.manager.LabelManager.VisibleLabels.Count + markers.Count + 1);
            Rectangle rect;
            foreach (Marker marker in markers)
                rects.Add(marker.rText);
            if (this.manager.Legend.Visible)
            {
                LayoutManager lMgr = this.manager.LayoutManager;
                rect = this.manager.Legend.Bounds;
                // With more than one plane the legend bounds are moved into front-plane
                // coordinates to match the label rectangles.
                if (lMgr.PlaneCount > 1)
                {
                    Size offs = lMgr.FrontPlaneOffset;
                    rect.Offset(-offs.Width, -offs.Height);
                }
                rects.Add(rect);
            }
            foreach (Label label in this.manager.LabelManager.VisibleLabels)
                rects.Add(label.rText);

            int i, j;
            for (i = markers.Count - 1; i >= 0; i--)
            {
                for (j = i + 1; j < rects.Count; j++)
                {
                    rect = rects[i];
                    if (rect.IntersectsWith(rects[j]))
                    {
                        if (this.manager.LayoutManager.BaseAlign == Alignment.Horizontal)
                        {
                            if (this.manager.LayoutManager.ValueFlipped)
                                markers[i].rText.Y -= rects[i].Height + 2;
                            else
                                markers[i].rText.Y += rects[i].Height + 2;
                        }
                        else
                        {
                            if (this.manager.LayoutManager.ValueFlipped)
                                markers[i].rText.X += rects[i].Width + 2;
                            else
                                markers[i].rText.X -= rects[i].Width + 2;
                        }
                        // i++ cancels the loop's i--, so after the break the same label is tested
                        // again at its new position.
                        rects[i] = markers[i].rText;
                        i++;
                        break;
                    }
                }
            }

        }

        public void PaintMarkers(Graphics gfx)
        {
            // The transform and the dash style of the managed pen are saved here and restored at
            // the end, because the pen is obtained from the resource manager rather than created
            // here.
            Drawing2D.Matrix tr = gfx.Transform.Clone();
            ResourceSettings res = this.manager.Res;
            ResourceManager resMgr = this.manager.ResManager;
            LayoutManager lMgr = this.manager.LayoutManager;
            Size offs = lMgr.FrontPlaneOffset;
            gfx.TranslateTransform(offs.Width, offs.Height);

            Brush brush = resMgr.ManagedBrush(res.markerColor, false);
            Pen pen = resMgr.ManagedPen(res.markerColor);
            Drawing2D.DashStyle dash = pen.DashStyle;

            // Marker lines are dashed, while the sideband connector lines below are solid.
            pen.DashStyle = Drawing2D.DashStyle.Dash;
            foreach (Marker marker in this.visMarkers)
                marker.Paint(gfx, brush, pen);
            pen.DashStyle = Drawing2D.DashStyle.Solid;
            if (this.visMarkers_small.Count > 0)
            {
                gfx.DrawLine(pen, this.sideMin1, this.sideMin2);
                gfx.DrawLine(pen, this.sideMax1, this.sideMax2);
            }

            // Value points are not drawn while the base axis is panning.
            if (!this.manager.AbManager.IsPanning())
            {
                int j = 0;
                foreach (List<MarkerValue> list in this.valueList)
                {
                    // j walks valueCurves alongside valueList, so each point list is drawn in its
                    // own curve's pool color.
                    brush = resMgr.ManagedBrush(res.colorPool[this.valueCurves[j++].ColorIndex], false);
                    foreach (MarkerValue val in list)
                        val.Paint(gfx, brush, pen);
                }
            }

            // The brush was replaced by curve colors above, so the marker colors are fetched again
            // for the labels.
            pen = resMgr.ManagedPen(res.markerColor);
            brush = resMgr.ManagedBrush(res.markerColor, false);
            Brush back = resMgr.ManagedBrush(res.backColor, false);

            if (lMgr.BaseAlign == Alignment.Horizontal)
            {
                foreach (Marker marker in this.visMarkers_large)
                    marker.PaintLabel(gfx, brush, back, pen, res.fontLabel, false);
            }
            else
            {
                // For a vertical base each label is drawn with a transform rotated 90 degrees
                // about the top-right corner of its transposed rectangle.
                Drawing2D.Matrix tr2 = gfx.Transform;
                foreach (Marker marker in this.visMarkers_large)
                {
                    Drawing2D.Matrix trn2 = tr2.Clone();
                    trn2.Translate(marker.rText.Right, marker.rText.Top);
                    trn2.Rotate(90);
                    gfx.Transform = trn2;

                    marker.PaintLabel(gfx, brush, back, pen, res.fontLabel, true);
                    trn2.Dispose();
                }
                tr2.Dispose();
            }

            // Restores the dash style saved at the start along with the original transform.
            pen.DashStyle = dash;
            gfx.Transform = tr;
            tr.Dispose();
        }

        /// <summary>
        /// Paint handler of the marker overlay.
        /// </summary>
        public void OnPaintMarkers(object sender, PaintEventArgs e)
        {
            PaintMarkers(e.Graphics);
        }
        
        /// <summary>
        /// When visibility has to change, toggling it is all that happens here; an explicit
        /// invalidate is issued only when the popup stays visible.
        /// </summary>
        private void InvalidatePopup()
        {
            if (olwPopup.Visible != (valuePopup != null))
            {
                olwPopup.Visible = valuePopup != null;
                return;
            }
            if (olwPopup.Visible)
                olwPopup.Invalidate();
        }

        /// <summary>
        /// Draws the popup in the color of its curve, translated into front-plane coordinates; this
        /// handler belongs to the popup overlay, which InvalidatePopup shows only while valuePopup
        /// is set.
        /// </summary>
        public void OnPaintPopup(object sender, PaintEventArgs e)
        {
            Drawing2D.Matrix tr = e.Graphics.Transform.Clone();
            Size offs = this.manager.LayoutManager.FrontPlaneOffset;
            e.Graphics.TranslateTransform(offs.Width, offs.Height);

            ResourceSettings res = this.manager.Res;
            ResourceManager resMgr = this.manager.ResManager;
            Color c = res.colorPool[this.curvePopup.ColorIndex];
            Pen pen = resMgr.ManagedPen(c);
            Brush brush = resMgr.ManagedBrush(c, false);
            Brush back = resMgr.ManagedBrush(res.backColor, false);
            this.valuePopup.PaintLabel(e.Graphics, brush, back, pen, res.fontLabel);

            e.Graphics.Transform = tr;
            tr.Dispose();
        }

        /// <summary>
        /// Only the main marker's two end handles count as hits, tested in front-plane coordinates.
        /// </summary>
        public bool MouseOverMarker(MouseEventArgs e)
        {
            if (this.enabled)
            {
                Point p = e.Location - this.manager.LayoutManager.FrontPlaneOffset;
                if (this.marker.r1.Contains(p) || this.marker.r2.Contains(p))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Uses the cursor's X or Y depending on the base alignment, and recalculates only when the
        /// pixel actually changed.
        /// </summary>
        public void MoveMarker(MouseEventArgs e)
        {
            if (this.enabled)
            {
                ScaleDouble scale = this.manager.AbManager.TickAxis.CurrentScale;
                Point p = e.Location - this.manager.LayoutManager.FrontPlaneOffset;
                int px = scale.TransformToPixel(this.marker.tickFreq);
                int newPx = (this.manager.LayoutManager.BaseAlign == Alignment.Horizontal) ? p.X : p.Y;
                if (px != newPx)
                {
                    this.marker.tickFreq = scale.TransformToScale(newPx);
                    // The new frequency is clamped to the visible scale; for example, a scale of 0
                    // to 1000 with the cursor mapping to 1200 stores 1000.
                    if (this.marker.tickFreq < scale.Min) 
                        this.marker.tickFreq = scale.Min;
                    else if (this.marker.tickFreq > scale.Max)
                        this.marker.tickFreq = scale.Max;
                    Update();
                    // With the overlay in use, Update invalidates it; otherwise the chart itself
                    // has to repaint.
                    if (!this.useOverlay)
                        this.manager.Chart.Invalidate();
                }
            }
        }
    }
}
