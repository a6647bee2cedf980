/*
 * Defines the FFT view's settings objects and how they are stored. SettingsActions gathers flags
 * saying which refresh steps an applied change needs. GeneralSettings reads and writes the general
 * view options under one section name, both in the profile store and in XML. ManagerSettings
 * groups all sub-settings and builds a default set, part of it read from the profile.
 */
using System.Collections.Generic;
using System.Xml;

using qualelia.Utility;
using qualelia.Client;
using qualelia.Client.Data;
using qualelia.View.Utility;
using qualelia.FFT.Managed;

namespace qualelia.View.FFT
{
  /// <summary>
  /// Flags telling the caller which refresh work an applied setting needs; the constructor sets all
  /// four to one value.
  /// </summary>
  class SettingsActions
  {
    public bool layout;
    public bool calcPaintData;
    public bool invalidateAxes;
    public bool invalidateChart;

    public SettingsActions(bool initialValue)
    {
      layout = initialValue;
      calcPaintData = initialValue;
      invalidateAxes = initialValue;
      invalidateChart = initialValue;
    }
    /// <summary>
    /// Write-only shortcut that sets both invalidate flags without touching layout or paint data.
    /// </summary>
    public bool InvalidateAll
    {
      set
      {
        invalidateAxes = value;
        invalidateChart = value;
      }
    }
    /// <summary>
    /// Write-only shortcut that sets all four flags at once.
    /// </summary>
    public bool FullLayout
    {
      set
      {
        layout = value;
        calcPaintData = value;
        invalidateAxes = value;
        invalidateChart = value;
      }
    }
	}


#region GeneralSettings
  class GeneralSettings
  {
    /// <summary>
    /// Serves as both the profile section and the XML element name, so the two stores share key
    /// names.
    /// </summary>
    private const string section = "General";

    public bool showGrid;
    public bool mechanical;
    public bool showLegend;
    public bool showToolbar;
    public int modeZ;
    public string lengthUnit;
    public float startLength;
    public FFTInputMode inputMode;

    /// <summary>
    /// Construction reads the profile, so every new instance starts from stored values rather than
    /// field defaults.
    /// </summary>
    public GeneralSettings()
    {
      LoadFromRegistry();
    }
    /// <summary>
    /// A reciprocal length such as "1/m" in non-Time modes; otherwise the Hz resource string.
    /// </summary>
    public string BaseAxisUnit
    {
      get
      {
        if (inputMode != FFTInputMode.Time)
          return "1/" + lengthUnit;
        else
          return Properties.Resources.Hz;
      }
    }

    /// <summary>
    /// Each read supplies its own default for a missing key; inputMode is stored as an int and cast
    /// back to the enum, and startLength is read as a double and narrowed to float.
    /// </summary>
    public void LoadFromRegistry()
    {
      qualelia.View.Utility.Profiler profiler = ViewPlugin.Profiler;

      mechanical = profiler.ReadProfileBool(section, "mechanical", false);
      showLegend = profiler.ReadProfileBool(section, "showLegend", true);
      showToolbar = profiler.ReadProfileBool(section, "showToolbar", true);
      showGrid = profiler.ReadProfileBool(section, "showGrid", true);
      modeZ = profiler.ReadProfileInt(section, "modeZ", 0);
			lengthUnit = profiler.ReadProfileString(section, "lengthUnit", "m");
			startLength = (float)profiler.ReadProfileDouble(section, "startLength", 0);
			inputMode = (FFTInputMode)profiler.ReadProfileInt(section, "inputMode", 0);
    }
    public void SaveToRegistry()
    {
      qualelia.View.Utility.Profiler profiler = ViewPlugin.Profiler;

      profiler.WriteProfileBool(section, "mechanical", mechanical);
      profiler.WriteProfileBool(section, "showLegend", showLegend);
      profiler.WriteProfileBool(section, "showToolbar", showToolbar);
      profiler.WriteProfileBool(section, "showGrid", showGrid);
      profiler.WriteProfileInt(section, "modeZ", modeZ);
			profiler.WriteProfileString(section, "lengthUnit", lengthUnit);
			profiler.WriteProfileDouble(section, "startLength", startLength);
			profiler.WriteProfileInt(section, "inputMode", (int)inputMode);
    }

    /// <summary>
    /// Starts from profile values and overrides only the elements present under the General child,
    /// each current value serving as the fallback; without that child the profile values are
    /// returned unchanged.
    /// </summary>
    public static GeneralSettings LoadFromXml(XmlNode node)
    {
      GeneralSettings settings = new GeneralSettings();
      node = node[section];
      if (node != null)
      {
        settings.mechanical = XmlHelper.LoadElementBool(node, "mechanical", settings.mechanical);
        settings.showLegend = XmlHelper.LoadElementBool(node, "showLegend", settings.showLegend);
        settings.showToolbar = XmlHelper.LoadElementBool(node, "showToolbar", settings.showToolbar);
        settings.showGrid = XmlHelper.LoadElementBool(node, "showGrid", settings.showGrid);
        settings.modeZ = XmlHelper.LoadElementInt(node, "modeZ", settings.modeZ);
				settings.lengthUnit = XmlHelper.LoadElementString(node, "lengthUnit", settings.lengthUnit);
				settings.startLength = (float)XmlHelper.LoadElementDouble(node, "startLength", settings.startLength);
				settings.inputMode = (FFTInputMode)XmlHelper.LoadElementInt(node, "inputMode", (int)settings.inputMode);
      }

      return settings;
    }
    /// <summary>
    /// Writes the same eight keys that LoadFromXml reads, inside a General element.
    /// </summary>
    public void SaveToXml(XmlTextWriter xmlOut)
    {
      xmlOut.WriteStartElement(section);
      XmlHelper.AddElement(xmlOut, "mechanical", mechanical);
      XmlHelper.AddElement(xmlOut, "showLegend", showLegend);
      XmlHelper.AddElement(xmlOut, "showToolbar", showToolbar);
      XmlHelper.AddElement(xmlOut, "showGrid", showGrid);
      XmlHelper.AddElement(xmlOut, "modeZ", modeZ);
      XmlHelper.AddElement(xmlOut, "lengthUnit", lengthUnit);
      XmlHelper.AddElement(xmlOut, "startLength", startLength);
			XmlHelper.AddElement(xmlOut, "inputMode", (int)inputMode);

			xmlOut.WriteEndElement();
    }
    /// <summary>
    /// The constructor reads the profile first, then all eight fields are overwritten from this
    /// instance, so the copy does not depend on the stored values.
    /// </summary>
    public GeneralSettings Clone()
    {
      GeneralSettings settings = new GeneralSettings();
      settings.mechanical = mechanical;
      settings.showLegend = showLegend;
      settings.showToolbar = showToolbar;
      settings.showGrid = showGrid;
      settings.modeZ = modeZ;
			settings.inputMode = inputMode;
			settings.lengthUnit = lengthUnit;
			settings.startLength = startLength;

      return settings;
    }
  }

#endregion GeneralSettings

  /// <summary>
  /// Groups all sub-settings of the view manager, one object per area, plus acSettings and
  /// abSettings.
  /// </summary>
  class ManagerSettings
  {
    public PrintSettings printSettings;
    public ResourceSettings resourceSettings;
    public GeneralSettings generalSettings;
    public LayoutSettings layoutSettings;
    public MarkerSettings markerSettings;
    public ZoneManagerSettings zoneSettings;
    public List<LabelSettings> labelSettings;

    public AcSettings acSettings;
    public AbSettings abSettings;

    /// <summary>
    /// Builds defaults: most parts are fresh objects, resources and acSettings are read from the
    /// profile, and two base-axis settings are added, of which only the first has TickGenerator
    /// switched on.
    /// </summary>
    public static ManagerSettings LoadFromRegistry(bool plrHost)
    {
      ManagerSettings settings = new ManagerSettings();
      settings.printSettings = new PrintSettings();
      settings.resourceSettings = ResourceSettings.LoadFromRegistry(plrHost);
      settings.generalSettings = new GeneralSettings();
      settings.layoutSettings = new LayoutSettings();
      settings.markerSettings = new MarkerSettings();
      settings.zoneSettings = new ZoneManagerSettings();
      settings.labelSettings = new List<LabelSettings>();

      settings.acSettings = AcSettings.LoadFromRegistry();
      settings.abSettings = new AbSettings();
      settings.abSettings.axisSettingsList.Add(new AxisBaseSettings());
      settings.abSettings.axisSettingsList.Add(new AxisBaseSettings());
      settings.abSettings.axisSettingsList[0].TickGenerator = true;

      return settings;
    }
    /// <summary>
    /// Writes each part to the profile; for the axis and curve lists only the first entry is
    /// written, so those lists must not be empty.
    /// </summary>
    public void SaveToRegistry()
    {
      printSettings.SaveToRegistry();
      resourceSettings.SaveToRegistry();
      generalSettings.SaveToRegistry();
      layoutSettings.SaveToRegistry();
      markerSettings.SaveToRegistry();
      abSettings.axisSettingsList[0].SaveToRegistry();
      acSettings.axisSettingsList[0].SaveToRegistry();
      acSettings.curveSettingsList[0].SaveToRegistry();
    }
  }
}
