/*
 * Runs an FFT chart view: it holds the chart control, the sub-managers for axes, curves, markers,
 * zones, labels and layout, and the view-wide settings, and routes changes between them.
 * Construction first migrates legacy registry preferences and then loads resource settings. It
 * then builds the hidden chart and the sub-managers and starts a 75 ms timer that polls the curves
 * for new data. Settings move as ManagerSettings snapshots: CreateSettings gathers them, and
 * ApplySettings installs copies while collecting SettingsActions flags, which PerformActions then
 * carries out in a fixed order (layout, paint data, axes, markers, chart). Each timer tick
 * rescales value axes, lays out only the sides that changed, feeds the data to the curves, updates
 * markers and observers, and repaints as little as it can. Printing uses separate bounds and swaps
 * in print resources through UsePrintResources.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;
using qualelia.FFT.Managed;
using System.Globalization;

using qualelia.View.Utility;

namespace qualelia.View.FFT
{
    /// <summary>
    /// Class verantwoordelijk voor beheersen van algemeen chart-gedrag, 
    /// zoals het tekenen van de inhoud, layout, en draggen / zoomen.
    /// Delegeert ook taken aan gespecialiseerde sub-Managers.
    /// </summary>
    internal class Manager : IDisposable
    {
        /// <summary>
        /// Hosting view. Its Provider brackets reference removal, its Printing flag picks which
        /// bounds apply, and it supplies the Graphics used for layout during ticks.
        /// </summary>
        private FFTView view;
        private GeneralSettings generalSettings;
        private ResourceSettings resSettings;
        private PrintSettings printSettings;

        /// <summary>
        /// Chart control, added to the view hidden. Chart.Invalidate alone is the cheapest repaint,
        /// used when no axis changed.
        /// </summary>
        private Chart chart;
        private qualelia.Utility.OverlayWindowManager olwManager;
        private MarkerManager markerManager;
        private Legend legend;
        private LayoutManager layManager;
        private ResourceManager resManager;
        private ZoneManager zoneManager;
        private LabelManager labelManager;
        private AcManager acManager;
        private AbManager abManager;

        /// <summary>
        /// Set by Pause. While true, a timer tick only hands new data to the curves, with no
        /// rescaling, layout, markers, observers or invalidation.
        /// </summary>
        private bool paused;
        /// <summary>
        /// Windows Forms timer, so ticks run on the UI thread. Started in the constructor with a 75
        /// ms interval and stopped in Dispose.
        /// </summary>
        private Timer tAdvance;
        /// <summary>
        /// Curves that already delivered a block in the current Z-advance round. The tick clears it
        /// once it holds as many curves as exist; ApplyGeneral clears it when input mode or Z mode
        /// changes.
        /// </summary>
        private List<Curve> zAdvanceList;

        /// <summary>
        /// On-screen bounds. printBounds is used instead while view.Printing is true, so printing
        /// does not trigger the screen relayout in the Bounds setter.
        /// </summary>
        private Rectangle bounds;
        private Rectangle printBounds;

        /// <summary>
        /// Channel ids accepted by the last drag event. Stays null until the public SetDragStrings
        /// first runs.
        /// </summary>
        private List<string> dragStrings;
        /// <summary>
        /// Optional receiver of wheel deltas. While null, ProcessMouseWheel ignores the wheel.
        /// </summary>
        private IMouseWheelHandler mouseWheelHandler = null;

        public Manager(FFTView view, bool plrHost)
        {
            // Migration runs before ResourceSettings.LoadFromRegistry, so any settings it writes
            // are already stored when the resources are read.
            this.view = view;
            this.CopyOldPreferences(plrHost);

            printSettings = new PrintSettings();
            generalSettings = new GeneralSettings();
            resSettings = ResourceSettings.LoadFromRegistry(plrHost);

            // The view background takes the loaded back color at once; ApplyResources later
            // updates it only when the colors differ.
            view.BackColor = resSettings.backColor;

            // The chart is created before the overlay window manager, which is built around it.
            // Each sub-manager receives this Manager so it can reach the others through the
            // accessors.
            chart = new Chart(this);
            chart.Visible = false;
            view.Controls.Add(chart);

            olwManager = new qualelia.Utility.OverlayWindowManager(chart);
            olwManager.Visible = true;
            markerManager = new MarkerManager(this);
            legend = new Legend(this);
            layManager = new LayoutManager(this);
            resManager = new ResourceManager();
            zoneManager = new ZoneManager();
            labelManager = new LabelManager(this);
            acManager = new AcManager(this);
            abManager = new AbManager(this);

            zAdvanceList = new List<Curve>();

            // The timer starts only after every sub-manager and zAdvanceList exist, because the
            // tick handler uses them.
            tAdvance = new Timer();
            tAdvance.Tick += new EventHandler(tAdvance_Tick);
            tAdvance.Interval = 75;
            tAdvance.Start();
        }

        #region Settings
        /// <summary>
        /// if there are no published settings, reads the old settings
        /// and saves them as the published settings
        /// </summary>
        private void CopyOldPreferences(bool plrHost)
        {
            // Returns early when the resources section (the _plr variant for a plr host) holds a
            // positive version, meaning the published settings exist. Otherwise it loads
            // ManagerSettings and overwrites fields from the legacy Preferences section, using the
            // current values as fallbacks.
            var profiler = ViewPlugin.Profiler;

            if (profiler.ReadProfileInt(plrHost ? "Resources_plr" : "Resources", "version", 0) > 0)
                return;
            
            //old settings backup
            ManagerSettings settings = ManagerSettings.LoadFromRegistry(plrHost); //loads default settings if there are no known settings

            // These locals alias sections inside settings, so every write through them ends up in
            // the object saved at the end.
            LayoutSettings ls = settings.layoutSettings;
            GeneralSettings gs = settings.generalSettings;
            ResourceSettings rs = settings.resourceSettings;
            // Only the first base axis, first curve and first value axis are migrated, so each
            // list must hold at least one entry.
            AxisBaseSettings abs = settings.abSettings.axisSettingsList[0];
            CurveSettings cs = settings.acSettings.curveSettingsList[0];
            AxisValueSettings avs = settings.acSettings.axisSettingsList[0];

            // Legacy section key; for example a non-plr host reads Preferences\FFTView.
            string sectKey = "Preferences\\" + (plrHost ? "FFTViewPlr" : "FFTView");

            settings.generalSettings.lengthUnit = profiler.ReadProfileString(sectKey, "lengthUnit", gs.lengthUnit);
            settings.generalSettings.mechanical = profiler.ReadProfileBool(sectKey, "useMechanicalNotition", gs.mechanical);
            // Legacy AxisXType 0 means linear; any other value means logarithmic.
            settings.abSettings.scaleType = (profiler.ReadProfileInt(sectKey, "AxisXType", 0) == 0) ? ScaleType.Linear : ScaleType.Logarithmic;

            ls.baseFlipped = profiler.ReadProfileBool(sectKey, "FlipXScale", ls.baseFlipped);
            ls.valueFlipped = profiler.ReadProfileBool(sectKey, "FlipYScale", ls.valueFlipped);
            ls.baseAlign = (Alignment) profiler.ReadProfileInt(sectKey, "alignment", (int) ls.baseAlign);
            // Legacy axis placement is stored as AnchorStyles flags, defaulting to Bottom|Left.
            AnchorStyles anchor = (AnchorStyles) profiler.ReadProfileInt(sectKey, "AxisPlacement", (int) (AnchorStyles.Bottom | AnchorStyles.Left));
            // With a vertical base alignment the base axes sit left/right and the value axes
            // top/bottom, so Top decides the value axis and Left the base axis; a horizontal
            // alignment swaps them. Example: Bottom|Left, horizontal gives the value axis TopLeft
            // (left side) and the base axis BottomRight (bottom).
            if (ls.baseAlign == Alignment.Vertical)
            {
                avs.prefPosition = ((anchor & AnchorStyles.Top) != 0) ? Position.TopLeft : Position.BottomRight;
                abs.Position = ((anchor & AnchorStyles.Left) != 0) ? Position.TopLeft : Position.BottomRight;
            }
            else
            {
                avs.prefPosition = ((anchor & AnchorStyles.Left) != 0) ? Position.TopLeft : Position.BottomRight;
                abs.Position = ((anchor & AnchorStyles.Top) != 0) ? Position.TopLeft : Position.BottomRight;
            }

            // All three fonts come from the single legacy "font" key. In the same way foreground
            // and grid share colorFore, and background and chart share colorBack.
            rs.fontAxis = profiler.ReadProfileFont(sectKey, "font", rs.fontAxis);
            rs.fontLabel = profiler.ReadProfileFont(sectKey, "font", rs.fontLabel);
            rs.fontLegend = profiler.ReadProfileFont(sectKey, "font", rs.fontLegend);
            rs.foreColor = profiler.ReadProfileColor(sectKey, "colorFore", rs.foreColor);
            rs.gridColor = profiler.ReadProfileColor(sectKey, "colorFore", rs.gridColor);
            rs.backColor = profiler.ReadProfileColor(sectKey, "colorBack", rs.backColor);
            rs.chartColor = profiler.ReadProfileColor(sectKey, "colorBack", rs.chartColor);
            rs.colorPool[0] = profiler.ReadProfileColor(sectKey, "colorOk", rs.colorPool[0]);
            // A nonzero legacy limitMode becomes one y zone with a static limit (default 0.75) and
            // color colorNok (default OrangeRed).
            if (profiler.ReadProfileInt(sectKey, "limitMode", 0) != 0)
            {
                ZoneSettings zs = new ZoneSettings();
                zs.Color = profiler.ReadProfileColor(sectKey, "colorNok", Color.OrangeRed);
                zs.DynSettings.SetStatic(profiler.ReadProfileDouble(sectKey, "limitValue", 0.75));
                settings.zoneSettings.ySettings.Add(zs);
            }

            cs.CurveStyle = (CurveStyle) profiler.ReadProfileInt(sectKey, "style", (int) cs.CurveStyle);
            cs.CalcSettings.ResData = profiler.ReadProfileInt(sectKey, "nrBins", cs.CalcSettings.ResData);
            cs.CalcSettings.SurpressDc = profiler.ReadProfileBool(sectKey, "suppressDC", cs.CalcSettings.SurpressDc);
            cs.CalcSettings.Window = (FFTWindow) profiler.ReadProfileInt(sectKey, "win", (int) cs.CalcSettings.Window);
            cs.CalcSettings.ValueMode = (FFTValueMode) profiler.ReadProfileInt(sectKey, "yMode", (int) cs.CalcSettings.ValueMode);
            cs.AverageCount = profiler.ReadProfileInt(sectKey, "averageCount", cs.AverageCount);
            cs.EnableAveraging = profiler.ReadProfileBool(sectKey, "applyAveraging", cs.EnableAveraging);
            cs.CalcSettings.AveragingType = (AveragingType) profiler.ReadProfileInt(sectKey, "averagingType", (int) cs.CalcSettings.AveragingType);

            // acquisitionType 0 gives zero overlap. Otherwise overlapValue is a percentage turned
            // into a fraction: the default 50 becomes 0.5.
            if (profiler.ReadProfileInt(sectKey, "acquisitionType", 0) == 0) //continuous
            {
                cs.CalcSettings.Overlap = 0;
            }
            else
            {
                cs.CalcSettings.Overlap = profiler.ReadProfileInt(sectKey, "overlapValue", 50) * 0.01f;
            }

            cs.CalcSettings.Component = (FFTComponent) profiler.ReadProfileInt(sectKey, "component", (int) FFTComponent.Power);
            // A nonzero AxisYType overrides the component just read and forces Amplitude.
            if (profiler.ReadProfileInt(sectKey, "AxisYType", 0) != 0)
                cs.CalcSettings.Component = FFTComponent.Amplitude;

            avs.min = profiler.ReadProfileDouble(sectKey, "scaleYMin", avs.min);
            avs.max = profiler.ReadProfileDouble(sectKey, "scaleYMax", avs.max);
            avs.mode = (ScalingMode) profiler.ReadProfileInt(sectKey, "scaleYMode", (int) avs.mode);

            // Settings are written only here, after every legacy value has been merged.
            settings.SaveToRegistry();
        }

        public void Dispose()
        {
            // Label and zone managers release their provider references inside this Begin/End
            // bracket. The timer is stopped before the bracket closes.
            view.Provider.BeginRemoveReferences();
            acManager.Dispose();
            labelManager.Dispose(view.Provider);
            zoneManager.Dispose(view.Provider);
            olwManager.Dispose();
            resSettings.Dispose();
            resManager.Dispose();
            tAdvance.Stop();
            view.Provider.EndRemoveReferences();
        }

        public void SaveToXml(XmlTextWriter xmlOut)
        {
            // Version 2 is what LoadFromXml checks to choose the new-style loader.
            XmlHelper.AddElement(xmlOut, "version", 2);
            printSettings.SaveToXml(xmlOut);
            resSettings.SaveToXml(xmlOut);
            generalSettings.SaveToXml(xmlOut);

            layManager.SaveToXml(xmlOut);
            markerManager.SaveToXml(xmlOut);
            zoneManager.SaveToXml(xmlOut);
            labelManager.SaveToXml(xmlOut);
            acManager.SaveToXml(xmlOut);
            abManager.SaveToXml(xmlOut);
        }

        public void LoadFromXml(XmlNode node)
        {
            // Loading starts from a snapshot of the current state. On the legacy path, fields
            // missing from the XML therefore keep their current values; the new path replaces each
            // section wholesale.
            ManagerSettings s = CreateSettings();

            int nr = XmlHelper.LoadElementInt(node, "version", 0);
            // Any number other than 2, including 0 when the element is missing, takes the legacy
            // path. That path also uses the number to choose how Delta is parsed.
            if (nr == 2)
            {
                LoadNewXmlSettings(node, s);
            }
            else
            {
                LoadOldXmlSettings(node, s, nr);
            }

            // Applying settings clears the zone and label references and rebuilds them through
            // ApplySettings.
            ApplySettings(s);

            // the view is shown when there's at least one curve; layout done on demand
            if (acManager.Curves.Count > 0)
            {
                // The view is activated and laid out only when loading left at least one curve.
                view.Active = true;
                layManager.DoLayout();
            }
        }

        /// <summary>
        /// loads new-style settings
        /// </summary>
        private void LoadNewXmlSettings(XmlNode node, ManagerSettings s)
        {
            // Each section of s is replaced. The resource loader also receives the current
            // resource settings, and the curve section is read through the acManager instance
            // rather than a static loader.
            s.printSettings = PrintSettings.LoadFromXml(node);
            s.resourceSettings = ResourceSettings.LoadFromXml(node, resSettings);
            s.generalSettings = GeneralSettings.LoadFromXml(node);

            s.layoutSettings = LayoutSettings.LoadFromXml(node);
            s.markerSettings = MarkerSettings.LoadFromXml(node);
            s.zoneSettings = ZoneManagerSettings.LoadFromXml(node);
            s.labelSettings = LabelManager.LoadFromXml(node);
            s.acSettings = acManager.LoadFromXml(node);
            s.abSettings = AbManager.LoadFromXml(node);
        }

        /// <summary>
        /// loads old-style settings, i.e. the old xml nodes
        /// </summary>
        private void LoadOldXmlSettings(XmlNode node, ManagerSettings s, int version)
        {
            // Aliases into s; writes through them change the snapshot that ApplySettings receives.
            LayoutSettings ls = s.layoutSettings;
            GeneralSettings gs = s.generalSettings;
            ResourceSettings rs = s.resourceSettings;

            XmlNode channelNode = node["Channel"];
            // Old files keep the channel in the Id attribute of a Channel child. When it is
            // missing the empty string means no curve is created below.
            string channel = (channelNode == null) ? "" : channelNode.Attributes["Id"].Value;

            XmlNode lengthNode = node["LengthBased"];
            // The presence of the LengthBased element alone marks length-based data; its
            // useLengthBased flag then picks Length or Time input.
            bool lengthBased = (lengthNode != null);

            gs.mechanical = XmlHelper.LoadElementBool(node, "useMechanicalNotition", gs.mechanical);
            if (lengthBased)
            {
                // Without that element the unit falls back to "m" and the input mode to Time.
                gs.lengthUnit = XmlHelper.LoadElementString(lengthNode, "lengthUnit", "m");
                gs.inputMode = XmlHelper.LoadElementBool(lengthNode, "useLengthBased", false) ? FFTInputMode.Length : FFTInputMode.Time;
            }
            else
            {
                gs.lengthUnit = "m";
                gs.inputMode = FFTInputMode.Time;
            }
            ls.baseFlipped = XmlHelper.LoadElementBool(node, "FlipXScale", ls.baseFlipped);
            ls.valueFlipped = XmlHelper.LoadElementBool(node, "FlipYScale", ls.valueFlipped);
            ls.baseAlign = (Alignment) XmlHelper.LoadElementInt(node, "alignment", (int) ls.baseAlign);
            s.abSettings.scaleType = (XmlHelper.LoadElementInt(node, "AxisXType", 0) == 0) ? ScaleType.Linear : ScaleType.Logarithmic;
            AnchorStyles anchor = (AnchorStyles) XmlHelper.LoadElementInt(node, "AxisPlacement", (int) (AnchorStyles.Bottom | AnchorStyles.Left));
            // Only the base axis position is set here. The value axis position is set further
            // down, and only when a channel creates a value axis.
            if (ls.baseAlign == Alignment.Vertical)
            {
                s.abSettings.axisSettingsList[0].Position = ((anchor & AnchorStyles.Left) != 0) ? Position.TopLeft : Position.BottomRight;
            }
            else
            {
                s.abSettings.axisSettingsList[0].Position = ((anchor & AnchorStyles.Top) != 0) ? Position.TopLeft : Position.BottomRight;
            }

            rs.fontAxis = XmlHelper.LoadElementFont(node, "font", rs.fontAxis);
            rs.fontLabel = XmlHelper.LoadElementFont(node, "font", rs.fontLabel);
            rs.fontLegend = XmlHelper.LoadElementFont(node, "font", rs.fontLegend);
            rs.foreColor = XmlHelper.LoadElementColor(node, "colorFore", rs.foreColor);
            rs.gridColor = XmlHelper.LoadElementColor(node, "colorFore", rs.gridColor);
            rs.backColor = XmlHelper.LoadElementColor(node, "colorBack", rs.backColor);
            rs.chartColor = XmlHelper.LoadElementColor(node, "colorBack", rs.chartColor);
            rs.colorPool[0] = XmlHelper.LoadElementColor(node, "colorOk", rs.colorPool[0]);
            // Unlike the registry migration, this limit zone gets a channel id (limitID) plus a
            // default value instead of a static limit.
            if (XmlHelper.LoadElementInt(node, "limitMode", 0) != 0)
            {
                ZoneSettings lds = new ZoneSettings();
                lds.Color = XmlHelper.LoadElementColor(node, "colorNok", Color.OrangeRed);
                lds.DynSettings.ChannelId = XmlHelper.LoadElementString(node, "limitID", "");
                lds.DynSettings.DefaultValue = XmlHelper.LoadElementDouble(node, "limitValue", 0.75);
                s.zoneSettings.ySettings.Add(lds);
            }

            // A value axis and curve settings are added only when the old file named a channel.
            if (! string.IsNullOrEmpty(channel))
            {
                AxisValueSettings avs = new AxisValueSettings();
                s.acSettings.axisSettingsList.Add(avs);

                avs.min = XmlHelper.LoadElementDouble(node, "scaleYMin", avs.min);
                avs.max = XmlHelper.LoadElementDouble(node, "scaleYMax", avs.max);
                avs.mode = (ScalingMode) XmlHelper.LoadElementInt(node, "scaleYMode", (int) avs.mode);
                if (ls.baseAlign == Alignment.Vertical)
                    avs.prefPosition = ((anchor & AnchorStyles.Top) != 0) ? Position.TopLeft : Position.BottomRight;
                else
                    avs.prefPosition = ((anchor & AnchorStyles.Left) != 0) ? Position.TopLeft : Position.BottomRight;

                string xChannel = "";
                if (lengthBased)
                {
                    XmlNode xChannelNode = lengthNode["Channel"];
                    xChannel = (xChannelNode == null) ? "" : xChannelNode.Attributes["Id"].Value;
                }
                // Curve settings start from the registry defaults for this input mode and channel
                // pair, then the XML values override them.
                CurveSettings cs = CurveSettings.LoadFromRegistry(gs.inputMode, 0, channel, xChannel);
                s.acSettings.curveSettingsList.Add(cs);

                cs.FillStyle = FillStyle.Opaque;
                cs.AverageCount = XmlHelper.LoadElementInt(node, "averageCount", cs.AverageCount);
                cs.CurveStyle = (CurveStyle) XmlHelper.LoadElementInt(node, "style", (int) cs.CurveStyle);
                cs.EnableAveraging = XmlHelper.LoadElementBool(node, "applyAveraging", cs.EnableAveraging);

                cs.CalcSettings.ResData = XmlHelper.LoadElementInt(node, "nrBins", cs.CalcSettings.ResData);
                cs.CalcSettings.SurpressDc = XmlHelper.LoadElementBool(node, "suppressDC", cs.CalcSettings.SurpressDc);
                cs.CalcSettings.Window = (FFTWindow) XmlHelper.LoadElementInt(node, "win", (int) cs.CalcSettings.Window);
                cs.CalcSettings.ValueMode = (FFTValueMode) XmlHelper.LoadElementInt(node, "yMode", (int) cs.CalcSettings.ValueMode);
                cs.CalcSettings.AveragingType = (AveragingType) XmlHelper.LoadElementInt(node, "averagingType", (int) cs.CalcSettings.AveragingType);
                cs.CalcSettings.Component = (FFTComponent) XmlHelper.LoadElementInt(node, "component", (int)FFTComponent.Power); 
                // As in the migration, a nonzero AxisYType forces Amplitude after the component is
                // read.
                if (XmlHelper.LoadElementInt(node, "AxisYType", 0) != 0)
                    cs.CalcSettings.Component = FFTComponent.Amplitude;

                if (lengthBased)
                {
                    cs.CalcSettings.ResLength = XmlHelper.LoadElementDouble(lengthNode, "lengthResolution", cs.CalcSettings.ResLength);
                }
                if (XmlHelper.LoadElementInt(node, "acquisitionType", 0) == 0) //continuous
                {
                    cs.CalcSettings.Overlap = 0;
                }
                else
                {
                    // The fallback converts the current overlap back to a percent: 0.5 becomes 50,
                    // which gives 0.5 again when the element is missing.
                    cs.CalcSettings.Overlap = 0.01f * XmlHelper.LoadElementInt(node, "overlapValue", (int) (cs.CalcSettings.Overlap * 100));
                }

                acManager.AddCurve(channel, xChannel, null);
            }

            //dynamic zoning
            XmlNode zonesNode = node["Zones"];
            // Each child of Zones becomes an x delta zone bound to the channel in its Id
            // attribute.
            if (zonesNode != null)
            {
                foreach (XmlNode zoneNode in zonesNode.ChildNodes)
                {
                    DeltaZoneSettings zs = new DeltaZoneSettings();
                    zs.DynSettings.ChannelId = zoneNode.Attributes["Id"].Value;
                    // The Color attribute is parsed as hex ARGB; for example "FF0000FF" yields an
                    // opaque blue.
                    zs.Color = Color.FromArgb(int.Parse(zoneNode.Attributes["Color"].Value, System.Globalization.NumberStyles.HexNumber));
                    // Version 0 files are parsed with the current culture; later versions use the
                    // invariant culture, so "0.5" always reads as one half.
                    if (version == 0)
                    {
                        zs.Delta = double.Parse(zoneNode.Attributes["Delta"].Value);
                    }
                    else
                    {
                        zs.Delta = double.Parse(zoneNode.Attributes["Delta"].Value, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
                    }
                    s.zoneSettings.xSettings.Add(zs);
                }
            }
        }

        /// <summary>
        /// Manager-owned sections are cloned; each sub-manager builds its own section, so the
        /// result does not alias this Manager's fields.
        /// </summary>
        public ManagerSettings CreateSettings()
        {
            return new ManagerSettings
            {
                printSettings = printSettings.Clone(),
                resourceSettings = resSettings.Clone(),
                generalSettings = generalSettings.Clone(),
                layoutSettings = layManager.CreateSettings(),
                markerSettings = markerManager.CreateSettings(),
                zoneSettings = zoneManager.CreateSettings(),
                labelSettings = labelManager.CreateSettings(),
                acSettings = acManager.CreateSettings(),
                abSettings = abManager.CreateSettings()
            };
        }

        /// <summary>
        /// Resources and general settings go first so their action flags combine with those of the
        /// sub-managers. Label, curve and base-axis sections are passed as given, not cloned. The
        /// legend runs last, after all axes are set, and the actions run only after the reference
        /// bracket closes.
        /// </summary>
        public void ApplySettings(ManagerSettings newSettings)
        {
            SettingsActions actions = new SettingsActions(false);

            // Label and zone targets are removed on each apply so they can be rebuilt in one pass.
            view.Provider.BeginRemoveReferences(); //label- en zoneDoelen worden bij elke override weggehaald, om het enzovoort voor opnieuw opbouwen efficiënt te laten verlopen.

            printSettings = newSettings.printSettings.Clone();
            ApplyResources(newSettings.resourceSettings.Clone(), actions);
            ApplyGeneral(newSettings.generalSettings.Clone(), actions);

            layManager.ApplySettings(newSettings.layoutSettings.Clone(), actions);
            zoneManager.ApplySettings(newSettings.zoneSettings.Clone(), view.Provider);
            markerManager.ApplySettings(newSettings.markerSettings.Clone(), actions);
            labelManager.ApplySettings(newSettings.labelSettings, view.Provider, actions);
            acManager.ApplySettings(newSettings.acSettings, actions);
            abManager.ApplySettings(newSettings.abSettings, actions);

            legend.ApplySettings(actions);

            view.Provider.EndRemoveReferences();
            PerformActions(actions);
        }

        /// <summary>
        /// Colors that differ clear resManager, request a paint-data recalculation and a full
        /// repaint, and update the view background. A changed axis font requests a full layout,
        /// because axis sizes are measured with fontAxis (see HorAxisHeight).
        /// </summary>
        private void ApplyResources(ResourceSettings newSettings, SettingsActions actions)
        {
            // de huidige bewaren en de nieuwe instellen
            ResourceSettings backup = resSettings;
            resSettings = newSettings;

            if (!backup.ColorsEqual(resSettings))
            {
                resManager.Clear();

                actions.calcPaintData = true; //bijv hoger -> aalkeuren, onderliggend opnieuw tekenen
                actions.InvalidateAll = true;

                view.BackColor = resSettings.backColor;
            }

            if (!backup.fontAxis.Equals(resSettings.fontAxis))
            {
                actions.FullLayout = true;
            }
        }

        /// <summary>
        /// The toolbar flag always goes to the view. A grid change only repaints the chart.
        /// Input-mode or Z-mode changes discard each curve's paint data and the advance round and
        /// request a full layout; markers are reset only for an input-mode change.
        /// </summary>
        private void ApplyGeneral(GeneralSettings newSettings, SettingsActions actions)
        {
            // de huidige bewaren en de nieuwe instellen
            GeneralSettings backup = generalSettings;
            generalSettings = newSettings;

            view.ShowToolbar = newSettings.showToolbar;

            // hele chart opnieuw tekenen
            if (backup.showGrid != newSettings.showGrid)
            {
                actions.invalidateChart = true;
            }

            if (backup.inputMode != newSettings.inputMode ||
                backup.modeZ != newSettings.modeZ)
            {
                if (backup.inputMode != newSettings.inputMode)
                {
                    markerManager.Reset();
                }

                // ereasen paintdata
                foreach (Curve c in acManager.Curves)
                {
                    c.ClearPaintData();
                }

                zAdvanceList.Clear();

                actions.FullLayout = true;
            }
        }

        /// <summary>
        /// Order matters: layout comes first because paint data depends on axis sizes, and markers
        /// update after both layout and paint data. Axes and chart are invalidated only when their
        /// flags are set.
        /// </summary>
        public void PerformActions(SettingsActions actions)
        {
            // now perform actions
            if (actions.layout)
            {
                layManager.DoLayout();
            }
            if (actions.calcPaintData)
            {
                CalcPaintData(null);
            }

            if (actions.invalidateAxes)
            {
                foreach (Axis a in abManager.Axes)
                    a.Control.Invalidate();
                foreach (AxisValue a in acManager.ValueAxes)
                    a.Control.Invalidate();
            }

            if (actions.layout || actions.calcPaintData)
                markerManager.Update();

            if (actions.invalidateChart) chart.Invalidate();
        }
        #endregion

        #region Accessors
        public FFTView View
        {
            get { return view; }
        }
        public Chart Chart
        {
            get { return chart; }
        }
        public GeneralSettings General
        {
            get { return generalSettings; }
        }
        public ResourceSettings Res
        {
            get { return resSettings; }
        }
        public ResourceManager ResManager
        {
            get { return resManager; }
        }
        public LayoutManager LayoutManager
        {
            get { return layManager; }
        }
        public AcManager AcManager
        {
            get { return acManager; }
        }
        public AbManager AbManager
        {
            get { return abManager; }
        }
        public ZoneManager ZoneManager
        {
            get { return zoneManager; }
        }
        public LabelManager LabelManager
        {
            get { return labelManager; }
        }
        public bool IsZoomed()
        {
            return AbManager.IsZoomed();
        }

        public qualelia.Utility.OverlayWindowManager OlwManager
        {
            get { return olwManager; }
        }
        public Legend Legend
        {
            get { return legend; }
        }
        public MarkerManager MarkerManager
        {
            get { return markerManager; }
        }
        /// <summary>
        /// Reads and writes go to printBounds while printing, with no side effects. On screen,
        /// setting an equal value does nothing; a new value lays out, recalculates paint data,
        /// updates markers and repaints everything.
        /// </summary>
        public Rectangle Bounds
        {
            get
            {
                if (view.Printing)
                {
                    return printBounds;
                }
                else
                {
                    return bounds;
                }
            }
            set
            {
                if(view.Printing)
                {
                    printBounds = value;
                }
                else
                {
                    if (bounds != value)
                    {
                        bounds = value;
                        layManager.DoLayout();
                        CalcPaintData(null);
                        markerManager.Update();
                        Invalidate();
                    }
                }
            }
        }
        /// <summary>
        /// Height of "]" in the axis font, plus half its width, plus 1. Example: a 13x7 pixel
        /// measure gives 13 + 3 + 1 = 17.
        /// </summary>
        public int HorAxisHeight(Graphics g)
        {
            Size size = g.MeasureString("]", Res.fontAxis).ToSize();
            return size.Height + size.Width / 2 + 1;
        }
        #endregion

        #region update
        public void UpdateAxisPositions()
        {
            abManager.UpdatePositions();
            acManager.UpdatePositions();
        }
        /// <summary>
        /// These four getters map axes to chart sides. A vertical base alignment puts base axes
        /// left/right and value axes top/bottom; otherwise base axes are top/bottom and value axes
        /// left/right.
        /// </summary>
        public List<Axis> TopAxes
        {
            get
            {
                if (layManager.BaseAlign == Alignment.Vertical)
                    return acManager.TopLeftAxes;
                return abManager.TopLeftAxes;
            }
        }
        public List<Axis> LeftAxes
        {
            get
            {
                if (layManager.BaseAlign == Alignment.Vertical)
                    return abManager.TopLeftAxes;
                return acManager.TopLeftAxes;
            }
        }
        public List<Axis> RightAxes
        {
            get
            {
                if (layManager.BaseAlign == Alignment.Vertical)
                    return abManager.BottomRightAxes;
                return acManager.BottomRightAxes;
            }
        }
        public List<Axis> BottomAxes
        {
            get
            {
                if (layManager.BaseAlign == Alignment.Vertical)
                    return acManager.BottomRightAxes;
                return abManager.BottomRightAxes;
            }
        }
        /// <summary>
        /// A layout is needed when the base extremes changed or the caller asks for it. An active
        /// zoom is cleared and also forces a layout. Without a layout only the chart repaints. The
        /// legend updates in both cases.
        /// </summary>
        private void OnCurveChange(bool layReq)
        {
            layReq = abManager.UpdateBaseExtremes() || layReq;
            if (IsZoomed())
            {
                layReq = true; //ook layout-versie omdat dit effect heeft op CalcPaintData()
                view.ZoomClear(false);
            }

            if (layReq)
            {
                layManager.DoLayout();
                markerManager.Update();
                CalcPaintData(null);
                Invalidate();
            }
            else
            {
                chart.Invalidate();
            }

            legend.Update();
        }
        public void OnCurveAdded(bool layReq)
        {
            // The view activates when the count is exactly 1 after an add, i.e. for the first
            // curve.
            if (acManager.Curves.Count == 1) view.Active = true;
            OnCurveChange(layReq);
        }
        public void OnCurveRemoved(bool layReq)
        {
            // The view deactivates once no value axes remain.
            if (acManager.ValueAxes.Count == 0) view.Active = false;
            OnCurveChange(layReq);
        }
        /// <summary>
        /// A null or non-value axis recalculates every curve and then the labels. A value axis
        /// recalculates only its own curves and skips the labels, so callers such as the timer tick
        /// recalculate labels themselves.
        /// </summary>
        public void CalcPaintData(Axis axis)
        {
            // data berekenen voor specifiek value-axis, of voor allemaal.
            AxisValue value = axis as AxisValue;
            List<Curve> curves;

            if (value == null)
                curves = acManager.Curves;
            else
                curves = acManager.GetCurves(value);

            foreach (Curve c in curves)
            {
                c.CalcPaintData();
            }

            if (value == null)
            {                
                labelManager.CalcPaintData();
            }
        }
        public void Invalidate()
        {
            foreach (Axis a in abManager.Axes)
                a.Control.Invalidate();
            foreach (AxisValue a in acManager.ValueAxes)
                a.Control.Invalidate();
            chart.Invalidate();
        }
        /// <summary>
        /// Only one side of axes repaints: the base axes when align equals the base alignment, the
        /// value axes otherwise. The chart always repaints.
        /// </summary>
        public void Invalidate(Alignment align)
        {
            if (layManager.BaseAlign == align)
            {
                foreach (Axis a in abManager.Axes)
                    a.Control.Invalidate();
            }
            else
            {
                foreach (AxisValue a in acManager.ValueAxes)
                    a.Control.Invalidate();
            }
            chart.Invalidate();
        }
        #endregion

        #region AutoAdvance
        public bool Paused
        {
            get { return paused; }
        }
        public void Pause()
        {
            paused = true;
        }
        /// <summary>
        /// Does nothing but clear the flag when not paused. Otherwise it refreshes the axis factors
        /// and unpauses each curve, telling it whether it is in the current advance round. When
        /// doReqCalc is set, it relayouts and repaints the value-aligned side after an x-factor
        /// change (or just the chart otherwise), then recalculates paint data.
        /// </summary>
        public void UnPause(bool doReqCalc)
        {
            if (paused)
            {
                // The Graphics is used only for measuring during the factor update and layout, and
                // is disposed when the block ends.
                using (Graphics g = view.CreateGraphics()) // variable gets disposed
                {
                    bool xChange, yChange;

                    abManager.UpdateFactorAxes(g, out xChange, out yChange);

                    foreach (Curve c in acManager.Curves)
                    {
                        c.UnPause(zAdvanceList.Contains(c));
                    }

                    if (doReqCalc)
                    {
                        if (xChange) //dan ook de grafiek!
                        {
                            layManager.DoLayout(g, layManager.ValueAlign);
                            Invalidate(layManager.ValueAlign);
                        }
                        else
                        {
                            chart.Invalidate();
                        }
                        CalcPaintData(null);
                    }
                }
            }

            paused = false;
        }
        /// <summary>
        /// The two lists run in parallel and the loop stops at the shorter one. Each flag is true
        /// only when no later CalcPaintData call will cover that curve in the same tick.
        /// </summary>
        private void ProcessNewData(List<Curve> newDataCurves, List<Boolean> newDataCalc)
        {
            // In scrolling mode, or with a single curve, each block is appended.
            if ((ZAxisMode)generalSettings.modeZ == ZAxisMode.Scrolling || acManager.Curves.Count == 1) //geen check op spectogram
            {
                for (int i = 0; i < newDataCurves.Count && i < newDataCalc.Count; ++i) //oplopend gesorteerd op Z
                {
                    newDataCurves[i].AddNewData(newDataCalc[i]);
                }
            }
            else // ZAxisMode.Advance
            {
                // In advance mode the first block a curve delivers in a round is added and the
                // curve is recorded; later blocks in the same round replace it. Example with
                // curves A and B: A adds, A again replaces, then B adds, and the caller clears the
                // round because 2 equals the curve count.
                for (int i = 0; i < newDataCurves.Count && i < newDataCalc.Count; ++i) //oplopend gesorteerd op Z
                {
                    if (zAdvanceList.Contains(newDataCurves[i]))
                    {
                        newDataCurves[i].ReplaceNewestData(newDataCalc[i]);
                    }
                    else
                    {
                        zAdvanceList.Add(newDataCurves[i]);
                        newDataCurves[i].AddNewestData(newDataCalc[i]);
                    }
                }
            }
        }
        /// <summary>
        /// Runs every 75 ms. It does nothing unless some curve reports new data.
        /// </summary>
        private void tAdvance_Tick(object sender, EventArgs e)
        {
            // curves met nieuwe data
            List<Curve> newDataCurves = acManager.Curves.FindAll( delegate(Curve c) { return c.HasNewData(); });
            List<bool> newDataCalc = new List<bool>(newDataCurves.Count);

            if (newDataCurves.Count > 0)
            {
                // While paused, data is stored with false flags and nothing is rescaled or
                // repainted.
                if (paused) //gewoon data toevoegen en klaar.
                {
                    foreach (Curve c in newDataCurves)
                    {
                        newDataCalc.Add(false);
                    }
                    ProcessNewData(newDataCurves, newDataCalc);

                    // A round is complete once every curve has contributed; clearing the list
                    // starts the next round.
                    if (zAdvanceList.Count == acManager.Curves.Count)
                    {
                        zAdvanceList.Clear();
                    }
                }
                else
                {
                    //rescaling
                    bool layReq = false;
                    bool xChange = false;
                    bool yChange = false;
                    // Value axes whose dynamic autoscale changed this tick.
                    List<AxisValue> targetAxes = new List<AxisValue>(acManager.ValueAxes.Count);
                    
                    using(Graphics g = View.CreateGraphics())
                    {
                        abManager.UpdateFactorAxes(g, out xChange, out yChange);

                        foreach (Curve c in newDataCurves)
                        {
                            AxisValue value = acManager.GetValueAxis(c);
                            // Autoscale gets the current tick count. When it reports a change, the
                            // axis relays itself out, repaints, and reports whether the
                            // surrounding layout must change too.
                            if (value.DynAutoScale(DateTime.Now.Ticks))
                            {
                                layReq = value.Layout.DoLayout(g) || layReq;
                                value.Control.Invalidate();
                                targetAxes.Add(value);
                            }
                        }

                        // Both changes lay out the whole chart; an x change alone lays out along
                        // the value alignment; a value-axis layout need alone lays out along the
                        // base alignment.
                        if(xChange && layReq)
                        {
                            layManager.DoLayout(g);
                        }
                        else if(xChange)
                        {
                            layManager.DoLayout(g, layManager.ValueAlign);
                        }
                        else if(layReq)
                        {
                            layManager.DoLayout(g, layManager.BaseAlign);
                        }
                    }

                    //werk data bij
                    if (xChange || layReq)
                    {
                        foreach (Curve c in newDataCurves)
                        {
                            newDataCalc.Add(false);
                        }
                        ProcessNewData(newDataCurves, newDataCalc);
                        CalcPaintData(null);
                    }
                    else if (targetAxes.Count > 0)
                    {
                        foreach (Curve c in newDataCurves)
                        {
                            newDataCalc.Add(!targetAxes.Contains(acManager.GetValueAxis(c)));
                        }
                        ProcessNewData(newDataCurves, newDataCalc);
                        
                        foreach (AxisValue a in targetAxes)
                        {
                            CalcPaintData(a);
                        }

                        // Labels are recalculated here because the per-axis CalcPaintData skips
                        // them.
                        LabelManager.CalcPaintData();                        
                    }
                    else
                    {
                        // With no axis changes every curve handles its own data, so all flags are
                        // true.
                        foreach (Curve c in newDataCurves)
                        {
                            newDataCalc.Add(true);
                        }
                        ProcessNewData(newDataCurves, newDataCalc);
                        LabelManager.CalcPaintData();                        
                    }

                    if (zAdvanceList.Count == acManager.Curves.Count)
                    {
                        zAdvanceList.Clear();
                    }

                    #region ObserverData
                    // One result per curve with new data, carrying label data, the input mode and
                    // its value axis range.
                    if (view.HasObservers())
                    {
                        foreach (Curve c in newDataCurves)
                        {
                            ObserverData data = new ObserverData();
                            c.FillObserverData(data);
                            LabelManager.FillObserverData(data);
                            data.inputMode = (InputMode)generalSettings.inputMode;
                            ScaleDouble mm = acManager.GetValueAxis(c).Scale;
                            data.yMin = mm.Min;
                            data.yMax = mm.Max;
                            view.FireObserverResult(data);
                        }
                    }
                    #endregion


                    #region Markers                    
                    if (markerManager.Enabled)
                    {
                        // An x change or panning recalculates every marker. Otherwise only the
                        // curves on rescaled axes plus those with new data are updated, without
                        // duplicates, followed by the frequency labels, layout, overlap removal
                        // and value labels.
                        if (xChange || AbManager.IsPanning())
                        {
                            markerManager.Update(); //alle curves herberekenen, bits bijwerken. 
                            //dit is onvermijdelijk aangezien een nieuwe x-as alles ophanden kon hebben.
                            //panning markert alle markers als invalid, dus we moeten die ook herberekenen
                        }
                        else
                        {
                            //voorbereiden geactualiseerde curves
                            List<Curve> markerCurves = new List<Curve>();
                            foreach (AxisValue a in targetAxes)
                                markerCurves.AddRange(acManager.GetCurves(a));
                            foreach (Curve c in newDataCurves)
                                if (!markerCurves.Contains(c))
                                    markerCurves.Add(c);

                            markerManager.UpdateValues(markerCurves);
                            markerManager.UpdateFreqLabels(null);
                            markerManager.ApplyLayout(false, true, true);
                            markerManager.RemoveFreqOverlap();
                            markerManager.UpdateValueLabels();
                        }
                    }
                    #endregion

                    #region invalidate
                    // Repaints mirror the layout choice above: both changes repaint everything,
                    // then one side, then only the chart.
                    if (xChange)
                    {
                        if (layReq)
                        {
                            Invalidate();
                        }
                        else
                        {
                            Invalidate(layManager.ValueAlign);
                        }
                    }
                    else if (layReq)
                    {
                        Invalidate(layManager.BaseAlign);
                    }
                    else
                    {
                        Chart.Invalidate();
                    }
                    #endregion
                }
            }
        }
        #endregion

        #region drag & drop
        public bool DragAllowed
        {
            // Throws if read before the public SetDragStrings first created the list.
            get { return dragStrings.Count > 0; }
        }
        public string[] DragStrings
        {
            get { return dragStrings.ToArray(); }
            set { dragStrings = new List<string>(value); }
        }
        /// <summary>
        /// Prefers the ids of a ChannelDragObject and otherwise asks the view for a single id from
        /// the data object. Only Analog, Rvalue and Rvector ids are kept; others are dropped
        /// silently. It appends, so the caller must clear the list first.
        /// </summary>
        private void SetDragStrings(IDataObject dataObject)
        {
            //data mag alleen als channel doorgegeven zijn
            qualelia.Client.Data.IChannelIdParser parser = view.ChannelParser;

            qualelia.Client.View.ChannelDragObject co = (qualelia.Client.View.ChannelDragObject) dataObject.GetData(typeof (qualelia.Client.View.ChannelDragObject));
            if ((co != null) && (co.Ids != null) && (co.Ids.Length > 0))
            {
                foreach (string id in co.Ids)
                {
                    switch (parser.GetChannelType(id))
                    {
                        case qualelia.Client.Data.ChannelType.Analog:
                        case qualelia.Client.Data.ChannelType.Rvalue:
                        case qualelia.Client.Data.ChannelType.Rvector:
                            dragStrings.Add(id);
                            break;
                    }
                }
            }
            else
            {
                String covs = view.GetChannelIdFromClipboard(dataObject);
                if (covs != null)
                {
                    switch (parser.GetChannelType(covs))
                    {
                        case qualelia.Client.Data.ChannelType.Analog:
                        case qualelia.Client.Data.ChannelType.Rvalue:
                        case qualelia.Client.Data.ChannelType.Rvector:
                            dragStrings.Add(covs);
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Creates or clears the list, fills it, then offers the allowed effect, or None when no id
        /// qualified.
        /// </summary>
        public void SetDragStrings(DragEventArgs drgevent)
        {
            if (dragStrings == null)
            {
                dragStrings = new List<string>();
            }
            else
            {
                dragStrings.Clear();
            }

            SetDragStrings(drgevent.Data);

            drgevent.Effect = DragAllowed ? drgevent.AllowedEffect : DragDropEffects.None;

        }
        /// <summary>
        /// Adds one curve per stored id with an empty x channel. The value axis is null when the
        /// drop target is not a value axis.
        /// </summary>
        public void DropCurve(Axis axis)
        {
            AxisValue value = axis as AxisValue;
            foreach(string s in dragStrings)
            {
                acManager.AddCurve(s, "", value);
            }
        }
        #endregion

        public IMouseWheelHandler MouseWheelHandler
        {
            get
            {
                return mouseWheelHandler;
            }
            set
            {
                mouseWheelHandler = value;
            }
        }

        public void ProcessMouseWheel(int delta)
        {
            if (mouseWheelHandler != null)
            {
                mouseWheelHandler.HandleMouseWheel(delta);
            }
        }

        /// <summary>
        /// F3, F4 and F5 reuse the view's zoom undo, zoom clear and auto-scale button handlers,
        /// with this Manager as sender.
        /// </summary>
        public void ProcessKeyUp(KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.F3:
                    view.BtnZoomUndoClick(this, EventArgs.Empty);
                    break;

                case Keys.F4:
                    view.BtnZoomClearClick(this, EventArgs.Empty);
                    break;

                case Keys.F5:
                    view.BtnAutoScaleAllClick(this, EventArgs.Empty);
                    break;
            }
        }

        #region print
        /// <summary>
        /// Screen resources kept aside while printing; null otherwise.
        /// </summary>
        private ResourceSettings resBackup;
        /// <summary>
        /// true clears resManager, stores a copy of the screen resources, applies the print
        /// settings to the live ones and syncs transparency. false acts only if a copy exists: it
        /// clears, disposes the print-modified resources and restores the copy.
        /// </summary>
        public bool UsePrintResources
        {
            set
            {
                if (value)
                {
                    resManager.Clear();
                    resBackup = resSettings.Clone();
                    resSettings.ApplyPrintSettings(printSettings);
                    resManager.AllowTransParant = resSettings.allowTransparant;
                }

                else
                {
                    if (resBackup != null)
                    {
                        resManager.Clear();
                        //maak resources vrij
                        resSettings.Dispose();
                        
                        //zet terug
                        resSettings = resBackup;
                        resManager.AllowTransParant = resSettings.allowTransparant;
                        resBackup = null;
                    }
                }
            }
        }

        /// <summary>
        /// Lays out with the print Graphics first; nothing is drawn if the chart ends up with zero
        /// width or height. Axes paint into their own client rectangles, then the legend, paint
        /// data, labels and markers are recomputed for this Graphics before the chart is drawn.
        /// </summary>
        public void Print(Graphics gfx, Rectangle rect)
        {
            layManager.DoLayout(gfx);

            if (chart.Width > 0 && chart.Height > 0)
            {
                foreach (Axis a in TopAxes)
                    a.Layout.Paint(gfx, a.Control.ClientRectangle);
                foreach (Axis a in LeftAxes)
                    a.Layout.Paint(gfx, a.Control.ClientRectangle);
                foreach (Axis a in RightAxes)
                    a.Layout.Paint(gfx, a.Control.ClientRectangle);
                foreach (Axis a in BottomAxes)
                    a.Layout.Paint(gfx, a.Control.ClientRectangle);
                legend.Update(gfx);

                CalcPaintData(null);
                LabelManager.CalcPaintData(gfx);
                markerManager.Update(gfx);

                // Clip and translation move drawing into the chart's rectangle. Saving and
                // restoring the state keeps them from leaking back to the caller.
                GraphicsState state =gfx.Save();
                gfx.SetClip(chart.ClientRectangle);
                gfx.TranslateTransform(chart.ClientRectangle.X, chart.ClientRectangle.Y);
                chart.DoPaint(gfx);
                if (legend.Visible)
                    legend.DoPaint(gfx, legend.Bounds);
                if (markerManager.Enabled && markerManager.UseOverlay)
                    markerManager.PaintMarkers(gfx);

                gfx.Restore(state);
            }
        }
        #endregion
    }
}
