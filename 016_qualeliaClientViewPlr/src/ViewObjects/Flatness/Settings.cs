/*
 * Holds four groups of settings for the flatness rotor view: print colors, general display
 * options, axis scaling, and value-range colors. Each class fills its fields from the plugin
 * profile in its constructor by calling LoadFromRegistry. Afterwards it can overwrite them from an
 * XML node and write them back to either store. Most XML loads pass the current field values as
 * fallbacks, so a value that is missing from the XML keeps what the profile supplied. Each Clone
 * builds a new instance, which reads the profile again, and then copies the source's values over
 * it.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using qualelia.Client.View.Plr.Properties;
using qualelia.View.Utility;
using System.Collections.Generic;

namespace qualelia.Client.View.Plr.ViewObjects.Flatness
{
  /// <summary>
  /// Keeps its three colors in the inherited printColors list by position: index 0 is background, 1
  /// is foreground, 2 is strip. The properties, LoadFromXml and SaveToRegistry all rely on the
  /// order set in LoadFromRegistry.
  /// </summary>
  class SettingsPrint : PrintColorSettings
  {
    /// <summary>
    /// This is a Printing subkey under the view's section, so its value names do not collide with
    /// the plain color keys that SettingsColor uses.
    /// </summary>
    private const string section = @"Preferences\FlatnessRotorView\Printing";

    public SettingsPrint()
    {
      // Loading here fills printColors before any property or LoadFromXml indexes into it; without
      // it those indexes would have no list to read.
      LoadFromRegistry();
    }

    public void LoadFromRegistry()
    {
      // Sets the inherited defaults flag; LoadFromXml clears it.
      defaults = true;
      // A new list replaces the old one on every call, so PrintColor objects held from an earlier
      // load are no longer part of this instance.
      printColors = new List<PrintColor>();
      Profiler prof = PlrViewPlugin.Profiler;
      printColors.Add(new PrintColor(Resources.Background,
        ColorPurpose.Printing, prof.ReadProfileColor(section, "Background", Color.White)));
      printColors.Add(new PrintColor(Resources.Foreground,
        ColorPurpose.Profile, prof.ReadProfileColor(section, "Foreground", Color.Black)));
      printColors.Add(new PrintColor(Resources.Strip,
        ColorPurpose.PrintingEmphasize, prof.ReadProfileColor(section, "Strip", Color.WhiteSmoke)));
    }

    public void LoadFromXml(XmlNode xmlIn)
    {
      // The flag is cleared before the try block, so it ends up false even when the XML has no
      // usable Printing element.
      defaults = false;
      try
      {
        // The XmlNode indexer returns null when there is no Printing child. A
        // NullReferenceException anywhere in this block is swallowed by the catch, and any color
        // not yet assigned keeps its previous value.
        xmlIn = xmlIn["Printing"];
        // The fallbacks are constants, not the current colors as in the other classes.
        printColors[0].Color = XmlHelper.LoadElementColor(xmlIn, "Background", Color.White);
        printColors[1].Color = XmlHelper.LoadElementColor(xmlIn, "Foreground", Color.Black);
        printColors[2].Color = XmlHelper.LoadElementColor(xmlIn, "Strip", Color.WhiteSmoke);
      }
      catch (System.NullReferenceException)
      { }
    }
    
    /// <summary>
    /// Writes through the properties, so the profile receives whatever sits at list positions 0 to
    /// 2.
    /// </summary>
    public override void SaveToRegistry()
    {
      Profiler prof = PlrViewPlugin.Profiler;
      prof.WriteProfileColor(section, "Background", BackColor);
      prof.WriteProfileColor(section, "Foreground", ForeColor);
      prof.WriteProfileColor(section, "Strip", StripColor);
    }

    /// <summary>
    /// Wraps the colors in a Printing element, which LoadFromXml looks for. The caller therefore
    /// passes the parent node to LoadFromXml, not this element.
    /// </summary>
    public void SaveToXml(XmlTextWriter xmlOut)
    {
      xmlOut.WriteStartElement("Printing");
      XmlHelper.AddElement(xmlOut, "Background", BackColor);
      XmlHelper.AddElement(xmlOut, "Foreground", ForeColor);
      XmlHelper.AddElement(xmlOut, "Strip", StripColor);
      xmlOut.WriteEndElement();
    }

    public Color BackColor
    {
      get
      {
        return printColors[0].Color;
      }
    }

    public Color ForeColor
    {
      get
      {
        return printColors[1].Color;
      }
    }

    public Color StripColor
    {
      get
      {
        return printColors[2].Color;
      }
    }

    public override bool SupportTransparency
    {
      get { return false; }
    }

    /// <summary>
    /// The new instance has already read the profile, so only colors and allowTransparent need
    /// copying; its defaults flag stays as the constructor set it.
    /// </summary>
    public SettingsPrint Clone()
    {
      SettingsPrint clone = new SettingsPrint()
      {
        allowTransparent = allowTransparent
      };
      // The loop is bounded by both counts, so it copies only the positions present in both lists,
      // which is three after a normal load.
      for (int i = 0; i < printColors.Count && i < clone.printColors.Count; i++)
        clone.printColors[i].Color = printColors[i].Color;
      return clone;
    }
  }



  /// <summary>
  /// Holds general display options for the view. They share the profile section with SettingsAxes
  /// and SettingsColor, so the value names of the three classes must stay distinct.
  /// </summary>
  class SettingsGeneral
  {
    private const string section = @"Preferences\FlatnessRotorView";

    public Alignment alignment;
    public int rotorCount;
    public Style style;
    public string title;
    public bool showTitle;
    public Font font;
    public int updateMilis;
    public AnchorStyles axisPlacement;

    public SettingsGeneral()
    {
      LoadFromRegistry();

    }

    public void LoadFromRegistry()
    {
      Profiler prof = PlrViewPlugin.Profiler;
      // The stored int is cast to the enum without a range check, so an unknown number is kept as
      // it is.
      alignment = (Alignment)prof.ReadProfileInt(section, "alignment", 0);
      style = (Style)prof.ReadProfileInt(section, "style", 0);
      rotorCount = prof.ReadProfileInt(section, "rotorCount", 20);
      title = prof.ReadProfileString(section, "title", Resources.FlatnessRotorView);
      showTitle = prof.ReadProfileBool(section, "showTitle", true);
      font = prof.ReadProfileFont(section, "font", new Font("arial", 9));
      updateMilis = prof.ReadProfileInt(section, "updateMilis", 150);
      // AnchorStyles is a flags enum stored as its int. The default Left (4) | Bottom (2) is
      // written as 6.
      axisPlacement = (AnchorStyles)prof.ReadProfileInt(section, "AxisPlacement", (int)(AnchorStyles.Left | AnchorStyles.Bottom));
    }

    /// <summary>
    /// The key names, including the capitalised AxisPlacement, must match LoadFromRegistry exactly,
    /// or the saved value is not found on the next load.
    /// </summary>
    public void SaveToRegistry()
    {
      Profiler prof = PlrViewPlugin.Profiler;
      prof.WriteProfileInt(section, "alignment", (int)alignment);
      prof.WriteProfileInt(section, "rotorCount", rotorCount);
      prof.WriteProfileInt(section, "style", (int)style);
      prof.WriteProfileString(section, "title", title);
      prof.WriteProfileBool(section, "showTitle", showTitle);
      prof.WriteProfileFont(section, "font", font);
      prof.WriteProfileInt(section, "updateMilis", updateMilis);
      prof.WriteProfileInt(section, "AxisPlacement", (int)axisPlacement);
		}

		/// <summary>
		/// Reads the elements directly under xmlIn, with no wrapper element. The fallbacks are the
		/// current fields, so the profile values survive any missing element.
		/// </summary>
		public void LoadFromXml(XmlNode xmlIn)
		{
			alignment = (Alignment)XmlHelper.LoadElementInt(xmlIn, "alignment", (int)alignment);
			rotorCount = XmlHelper.LoadElementInt(xmlIn, "rotorCount", rotorCount);
			style = (Style)XmlHelper.LoadElementInt(xmlIn, "style", (int)style);
			title = XmlHelper.LoadElementString(xmlIn, "title", title);
			showTitle = XmlHelper.LoadElementBool(xmlIn, "showTitle", showTitle);
			font = XmlHelper.LoadElementFont(xmlIn, "font", font);
			updateMilis = XmlHelper.LoadElementInt(xmlIn, "updateMilis", updateMilis);
			axisPlacement = (AnchorStyles)XmlHelper.LoadElementInt(xmlIn,
				"AxisPlacement", (int)axisPlacement);
		}

		/// <summary>
		/// Writes bare elements into whatever element the caller has open. The caller must open and
		/// close an enclosing element and pass that node to LoadFromXml.
		/// </summary>
		public void SaveToXml(XmlTextWriter xmlOut)
		{
			XmlHelper.AddElement(xmlOut, "alignment", (int)alignment);
			XmlHelper.AddElement(xmlOut, "rotorCount", rotorCount);
			XmlHelper.AddElement(xmlOut, "style", (int)style);
			XmlHelper.AddElement(xmlOut, "title", title);
			XmlHelper.AddElement(xmlOut, "showTitle", showTitle);
			XmlHelper.AddElement(xmlOut, "font", font);
			XmlHelper.AddElement(xmlOut, "updateMilis", updateMilis);
			XmlHelper.AddElement(xmlOut, "AxisPlacement", (int)axisPlacement);
		}

    /// <summary>
    /// The constructor reads the profile first; the initializer then overwrites every field.
    /// </summary>
    public SettingsGeneral Clone()
    {
      return new SettingsGeneral()
      {
        rotorCount = rotorCount,
        alignment = alignment,
        style = style,
        title = title,
        showTitle = showTitle,
        font = new Font(font, font.Style),
        updateMilis = updateMilis,
        axisPlacement = axisPlacement
      };
    }
  }


  /// <summary>
  /// Holds the axis settings: labels, units, step sizes, decimals and grid flags for X and Y, plus
  /// the Y scale limits as DynValueSettings.
  /// </summary>
  class SettingsAxes
  {
    private const string section = @"Preferences\FlatnessRotorView";

    public bool baseRelative;

    public string axisXName;
		public string axisXUnit;
    public bool bandWidthDivided;
		public bool flipXScale;
		public double bandWidth;
		public double scaleXMajorStep;
		public int scaleXRelStep;
		public bool scaleXRelGrid;
		public double scaleXMinorStep;
		public bool showXMinorTick;
		public int scaleXDecimals;
		public bool showXGrid;

		public string axisYName;
		public string axisYUnit;
		public bool flipYScale;
		public bool showYGrid;
    /// <summary>
    /// The profile stores only DefaultValue for the Y limits; ChannelId is kept only through XML.
    /// </summary>
    public DynValueSettings scaleYMin;
    public DynValueSettings scaleYMax;
		public double scaleYMajorStep;
		public double scaleYMinorStep;
		public bool showYMinorTick;
		public int scaleYDecimals;

    public SettingsAxes()
    {
      LoadFromRegistry();

    }

    public void LoadFromRegistry()
    {
      Profiler prof = PlrViewPlugin.Profiler;
      baseRelative = prof.ReadProfileBool(section, "baseRelative", false);
      axisXName = prof.ReadProfileString(section, "AxisXName", Resources.Width);
      axisXUnit = prof.ReadProfileString(section, "AxisXUnit", "mm");
      bandWidthDivided = prof.ReadProfileBool(section, "bandWidthDivided", true);
      flipXScale = prof.ReadProfileBool(section, "FlipXScale", false);
      bandWidth = prof.ReadProfileDouble(section, "bandWidth", 2.0);
      scaleXMajorStep = prof.ReadProfileDouble(section, "ScaleXMajorStep", .2);
			scaleXRelStep = prof.ReadProfileInt(section, "scaleXRelStep", 1);
			scaleXRelGrid = prof.ReadProfileBool(section, "scaleXRelGrid", false);
      scaleXMinorStep = prof.ReadProfileDouble(section, "ScaleXMinorStep", .05);
      showXMinorTick = prof.ReadProfileBool(section, "ShowXMinorTick", true);
			scaleXDecimals = prof.ReadProfileInt(section, "scaleXDecimals", 2);
      showXGrid = prof.ReadProfileBool(section, "showXGrid", false);

      axisYName = prof.ReadProfileString(section, "AxisYName", Resources.Signal);
      axisYUnit = prof.ReadProfileString(section, "AxisYUnit", "");
      flipYScale = prof.ReadProfileBool(section, "FlipYScale", false);
      showYGrid = prof.ReadProfileBool(section, "showYGrid", true);
      // The limits are built from the profile's double alone, so after a profile load their
      // ChannelId is whatever DynValueSettings sets by default.
      scaleYMin = new DynValueSettings(prof.ReadProfileDouble(section, "ScaleYMin", -1));
      scaleYMax = new DynValueSettings(prof.ReadProfileDouble(section, "ScaleYMax", 1));
      scaleYMajorStep = prof.ReadProfileDouble(section, "ScaleYMajorStep", .25);
      scaleYMinorStep = prof.ReadProfileDouble(section, "ScaleYMinorStep", .05);
      showYMinorTick = prof.ReadProfileBool(section, "ShowYMinorTick", true);
			scaleYDecimals = prof.ReadProfileInt(section, "scaleYDecimals", 2);
    }

    public void SaveToRegistry()
    {
      Profiler prof = PlrViewPlugin.Profiler;
      prof.WriteProfileBool(section, "baseRelative", baseRelative);
      prof.WriteProfileString(section, "AxisXName", axisXName);
      prof.WriteProfileString(section, "AxisXUnit", axisXUnit);
      prof.WriteProfileBool(section, "bandWidthDivided", bandWidthDivided);
      prof.WriteProfileBool(section, "FlipXScale", flipXScale);
      prof.WriteProfileDouble(section, "bandWidth", bandWidth);
      prof.WriteProfileDouble(section, "ScaleXMajorStep", scaleXMajorStep);
      prof.WriteProfileInt(section, "scaleXRelStep", scaleXRelStep);
      prof.WriteProfileBool(section, "scaleXRelGrid", scaleXRelGrid);
      prof.WriteProfileDouble(section, "ScaleXMinorStep", scaleXMinorStep);
      prof.WriteProfileBool(section, "ShowXMinorTick", showXMinorTick);
      prof.WriteProfileInt(section, "scaleXDecimals", scaleXDecimals);
      prof.WriteProfileBool(section, "showXGrid", showXGrid);

      prof.WriteProfileString(section, "AxisYName", axisYName);
      prof.WriteProfileString(section, "AxisYUnit", axisYUnit);
      prof.WriteProfileBool(section, "FlipYScale", flipYScale);
      prof.WriteProfileBool(section, "showYGrid", showYGrid);
      // Only DefaultValue is saved here, so a ChannelId set on a limit is not kept in the profile.
      prof.WriteProfileDouble(section, "ScaleYMin", scaleYMin.DefaultValue);
      prof.WriteProfileDouble(section, "ScaleYMax", scaleYMax.DefaultValue);
      prof.WriteProfileDouble(section, "ScaleYMajorStep", scaleYMajorStep);
      prof.WriteProfileDouble(section, "ScaleYMinorStep", scaleYMinorStep);
      prof.WriteProfileBool(section, "ShowYMinorTick", showYMinorTick);
      prof.WriteProfileInt(section, "scaleYDecimals", scaleYDecimals);
    }

    /// <summary>
    /// Most fallbacks are the current fields. The Y limits are the exception and fall back to the
    /// constants -1 and 1 and an empty channel.
    /// </summary>
    public void LoadFromXml(XmlNode xmlIn)
    {
      baseRelative = XmlHelper.LoadElementBool(xmlIn, "baseRelative", baseRelative);
      axisXName = XmlHelper.LoadElementString(xmlIn, "AxisXName", axisXName);
      axisXUnit = XmlHelper.LoadElementString(xmlIn, "AxisXUnit", axisXUnit);
      bandWidthDivided = XmlHelper.LoadElementBool(xmlIn, "bandWidthDivided", bandWidthDivided);
      flipXScale = XmlHelper.LoadElementBool(xmlIn, "FlipXScale", flipXScale);
			bandWidth = XmlHelper.LoadElementDouble(xmlIn, "bandWidth", bandWidth);
      scaleXMajorStep = XmlHelper.LoadElementDouble(xmlIn, "ScaleXMajorStep", scaleXMajorStep);
			scaleXRelStep = XmlHelper.LoadElementInt(xmlIn, "scaleXRelStep", scaleXRelStep);
			scaleXRelGrid = XmlHelper.LoadElementBool(xmlIn, "scaleXRelGrid", scaleXRelGrid);
      scaleXMinorStep = XmlHelper.LoadElementDouble(xmlIn, "ScaleXMinorStep", scaleXMinorStep);
      showXMinorTick = XmlHelper.LoadElementBool(xmlIn, "ShowXMinorTick", showXMinorTick);
			scaleXDecimals = XmlHelper.LoadElementInt(xmlIn, "scaleXDecimals", scaleXDecimals);
      showXGrid = XmlHelper.LoadElementBool(xmlIn, "showXGrid", showXGrid);

      axisYName = XmlHelper.LoadElementString(xmlIn, "AxisYName", axisYName);
      axisYUnit = XmlHelper.LoadElementString(xmlIn, "AxisYUnit", axisYUnit);
      flipYScale = XmlHelper.LoadElementBool(xmlIn, "FlipYScale", flipYScale);
      showYGrid = XmlHelper.LoadElementBool(xmlIn, "showYGrid", showYGrid);

      // Two layouts are accepted for each Y limit. The new layout is a ScaleYMin element holding
      // Default and ChannelID children, as SaveToXml writes.
      XmlNode n = xmlIn["ScaleYMin"];
      // At least two child nodes picks the new layout. An old value element such as
      // <ScaleYMin>-2</ScaleYMin> has one text child, so it takes the old branch and reads -2.
      if (n != null && n.ChildNodes.Count >= 2) // new format
      {
        scaleYMin.DefaultValue = XmlHelper.LoadElementDouble(n, "Default", -1);
        scaleYMin.ChannelId = XmlHelper.LoadElementString(n, "ChannelID", "");
      }
      else // old format
      {
        // In the old layout the value sits in ScaleYMin itself and the channel sits in a sibling
        // element, ScaleYMinId.
        scaleYMin.DefaultValue = XmlHelper.LoadElementDouble(xmlIn, "ScaleYMin", -1);
        scaleYMin.ChannelId = XmlHelper.LoadElementString(xmlIn, "ScaleYMinId", "");
      }

      // Same detection as ScaleYMin. A missing element sets the upper limit to 1 and the channel
      // to empty.
      n = xmlIn["ScaleYMax"];
      if (n != null && n.ChildNodes.Count >= 2) // new format
      {
        scaleYMax.DefaultValue = XmlHelper.LoadElementDouble(n, "Default", 1);
        scaleYMax.ChannelId = XmlHelper.LoadElementString(n, "ChannelID", "");
      }
      else // old format
      {
        scaleYMax.DefaultValue = XmlHelper.LoadElementDouble(xmlIn, "ScaleYMax", 1);
        scaleYMax.ChannelId = XmlHelper.LoadElementString(xmlIn, "ScaleYMaxId", "");
      }
      scaleYMajorStep = XmlHelper.LoadElementDouble(xmlIn, "ScaleYMajorStep", scaleYMajorStep);
      scaleYMinorStep = XmlHelper.LoadElementDouble(xmlIn, "ScaleYMinorStep", scaleYMinorStep);
      showYMinorTick = XmlHelper.LoadElementBool(xmlIn, "ShowYMinorTick", showYMinorTick);
			scaleYDecimals = XmlHelper.LoadElementInt(xmlIn, "scaleYDecimals", scaleYDecimals);
    }

    /// <summary>
    /// Always writes the Y limits in the new two-child layout, so a saved file reloads through the
    /// new branch of LoadFromXml.
    /// </summary>
    public void SaveToXml(XmlTextWriter xmlOut)
    {
      XmlHelper.AddElement(xmlOut, "baseRelative", baseRelative);
      XmlHelper.AddElement(xmlOut, "AxisXName", axisXName);
      XmlHelper.AddElement(xmlOut, "AxisXUnit", axisXUnit);
      XmlHelper.AddElement(xmlOut, "bandWidthDivided", bandWidthDivided);
      XmlHelper.AddElement(xmlOut, "FlipXScale", flipXScale);
			XmlHelper.AddElement(xmlOut, "bandWidth", bandWidth);
      XmlHelper.AddElement(xmlOut, "ScaleXMajorStep", scaleXMajorStep);
			XmlHelper.AddElement(xmlOut, "scaleXRelStep", scaleXRelStep);
			XmlHelper.AddElement(xmlOut, "scaleXRelGrid", scaleXRelGrid);
			XmlHelper.AddElement(xmlOut, "ScaleXMinorStep", scaleXMinorStep);
      XmlHelper.AddElement(xmlOut, "ShowXMinorTick", showXMinorTick);
			XmlHelper.AddElement(xmlOut, "scaleXDecimals", scaleXDecimals);
      XmlHelper.AddElement(xmlOut, "showXGrid", showXGrid);

      XmlHelper.AddElement(xmlOut, "AxisYName", axisYName);
      XmlHelper.AddElement(xmlOut, "AxisYUnit", axisYUnit);
      XmlHelper.AddElement(xmlOut, "FlipYScale", flipYScale);
      XmlHelper.AddElement(xmlOut, "showYGrid", showYGrid);
      // Default must be written before ChannelID only for readability; LoadFromXml finds both by
      // name.
      xmlOut.WriteStartElement("ScaleYMin");
      XmlHelper.AddElement(xmlOut, "Default", scaleYMin.DefaultValue);
      XmlHelper.AddElement(xmlOut, "ChannelID", scaleYMin.ChannelId);
      xmlOut.WriteEndElement();
      xmlOut.WriteStartElement("ScaleYMax");
      XmlHelper.AddElement(xmlOut, "Default", scaleYMax.DefaultValue);
      XmlHelper.AddElement(xmlOut, "ChannelID", scaleYMax.ChannelId);
      xmlOut.WriteEndElement();
      XmlHelper.AddElement(xmlOut, "ScaleYMajorStep", scaleYMajorStep);
      XmlHelper.AddElement(xmlOut, "ScaleYMinorStep", scaleYMinorStep);
      XmlHelper.AddElement(xmlOut, "ShowYMinorTick", showYMinorTick);
			XmlHelper.AddElement(xmlOut, "scaleYDecimals", scaleYDecimals);
    }

    /// <summary>
    /// Cloning the DynValueSettings keeps the clone's limits from being shared with this instance.
    /// </summary>
    public SettingsAxes Clone()
    {
      return new SettingsAxes()
      {
        baseRelative = baseRelative,
        axisXName = axisXName,
	      axisXUnit = axisXUnit,
	      bandWidthDivided = bandWidthDivided,
        flipXScale = flipXScale,
        bandWidth = bandWidth,
        scaleXMajorStep = scaleXMajorStep,
        scaleXRelStep = scaleXRelStep,
        scaleXRelGrid = scaleXRelGrid,
        scaleXMinorStep = scaleXMinorStep,
        showXMinorTick = showXMinorTick,
        scaleXDecimals = scaleXDecimals,
        showXGrid = showXGrid,

        axisYName = axisYName,
	      axisYUnit = axisYUnit,
		    flipYScale = flipYScale,
        showYGrid = showYGrid,
        scaleYMin = scaleYMin.Clone(),
        scaleYMax = scaleYMax.Clone(),
        scaleYMajorStep = scaleYMajorStep,
        scaleYMinorStep = scaleYMinorStep,
        showYMinorTick = showYMinorTick,
        scaleYDecimals = scaleYDecimals
      };
    }
  }


  /// <summary>
  /// Holds the view's fixed colors plus a list of Entry ranges, each with an ok and a nok color.
  /// The profile keeps only the first entry; XML keeps all of them.
  /// </summary>
  class SettingsColor
  {
    /// <summary>
    /// Pairs a min..max range with ok and nok colors, and nothing checks that min is at most max. A
    /// new Entry has 0 for both bounds and default Color values.
    /// </summary>
    public class Entry
    {
      private double min;
      private double max;
      private Color ok;
      private Color nok;
      public double Max
      {
        get { return max; }
        set { max = value; }
      }

      public double Min
      {
        get { return min; }
        set { min = value; }

      }

      public Color Nok
      {
        get { return nok; }
        set { nok = value; }

      }

      public Color Ok
      {
        get { return ok; }
        set { ok = value; }

      }

      public void SaveToXml(XmlTextWriter xmlOut)
      {
        xmlOut.WriteStartElement("color");
        XmlHelper.AddElement(xmlOut, "min", min);
        XmlHelper.AddElement(xmlOut, "max", max);
        XmlHelper.AddElement(xmlOut, "ok", ok);
        XmlHelper.AddElement(xmlOut, "nok", nok);
        xmlOut.WriteEndElement();
      }

      /// <summary>
      /// The fallbacks come from a fresh Entry, so a missing element yields 0 or a default Color
      /// rather than a profile value.
      /// </summary>
      public static Entry LoadFromXml(XmlNode node)
      {
        Entry e = new Entry();
        e.min = XmlHelper.LoadElementDouble(node, "min", e.min);
        e.max = XmlHelper.LoadElementDouble(node, "max", e.max);
        e.ok = XmlHelper.LoadElementColor(node, "ok", e.ok);
        e.nok = XmlHelper.LoadElementColor(node, "nok", e.nok);
        return e;
      }

      public Entry Clone()
      {
        // Color is a struct, so the copied colors are independent of the source.
        return new Entry() { min = min, max = max, nok = nok, ok = ok };
      }
    }

    private const string section = @"Preferences\FlatnessRotorView";

    public Color colorFore;
    public Color colorBack;
    public Color colorNoChannel;
    public Color colorProfile;
    public Color colorStrip;
    public Color colorGrid;

    public List<Entry> entries;

    public SettingsColor()
    {
      entries = new List<Entry>();
      LoadFromRegistry();
    }

    /// <summary>
    /// Replaces the whole list with one entry whose colors come from the profile and whose min and
    /// max stay 0.
    /// </summary>
    public void LoadFromRegistry()
    {
      Profiler prof = PlrViewPlugin.Profiler;
      Entry e = new Entry();
      e.Ok = prof.ReadProfileColor(section, "colorOk", Color.DeepSkyBlue);
      e.Nok = prof.ReadProfileColor(section, "colorNok", Color.OrangeRed);
      entries.Clear();
      entries.Add(e);
      colorFore = prof.ReadProfileColor(section, "colorFore", Color.White);
      colorBack = prof.ReadProfileColor(section, "colorBack", Color.Black);
      colorNoChannel = prof.ReadProfileColor(section, "colorNoChannel", Color.Gray);
      colorProfile = prof.ReadProfileColor(section, "colorProfile", Color.LimeGreen);
      colorStrip = prof.ReadProfileColor(section, "colorStrip", Color.FromArgb(40, 40, 40));
      colorGrid = prof.ReadProfileColor(section, "colorGrid", Color.LightGray);
    }

    public void SaveToRegistry()
    {
      Profiler prof = PlrViewPlugin.Profiler;
      // Only the first entry is written, which needs at least one entry in the list; any further
      // entries are kept only in XML.
      prof.WriteProfileColor(section, "colorOk", entries[0].Ok);
      prof.WriteProfileColor(section, "colorNok", entries[0].Nok);
      prof.WriteProfileColor(section, "colorFore", colorFore);
      prof.WriteProfileColor(section, "colorBack", colorBack);
      prof.WriteProfileColor(section, "colorNoChannel", colorNoChannel);
      prof.WriteProfileColor(section, "colorProfile", colorProfile);
      prof.WriteProfileColor(section, "colorStrip", colorStrip);
      prof.WriteProfileColor(section, "colorGrid", colorGrid);
    }

    public void LoadFromXml(XmlNode xmlIn)
    {
      // If a colors element exists, the list is rebuilt from its color children; an empty colors
      // element leaves the list empty.
      XmlNode n = xmlIn["colors"];
      if (n != null)
      {
        entries.Clear();
        // The child axis selects only direct children named color, so elements nested deeper are
        // ignored.
        XmlNodeList nl = n.SelectNodes("child::color");
        foreach (XmlNode node in nl)
        {
          entries.Add(Entry.LoadFromXml(node));
        }
      }
      else
      {
        // In the old layout only the first entry's colors are updated, using constant fallbacks.
        // This relies on the constructor having placed one entry in the list.
        entries[0].Ok = XmlHelper.LoadElementColor(xmlIn, "colorOk", Color.DeepSkyBlue);
        entries[0].Nok= XmlHelper.LoadElementColor(xmlIn, "colorNok", Color.OrangeRed);
      }
      
      // These colors use the current values as fallbacks, so any that are missing keep what the
      // profile gave.
      colorFore = XmlHelper.LoadElementColor(xmlIn, "colorFore", colorFore);
      colorBack = XmlHelper.LoadElementColor(xmlIn, "colorBack", colorBack);
      colorNoChannel = XmlHelper.LoadElementColor(xmlIn, "colorNoChannel", colorNoChannel);
      colorProfile = XmlHelper.LoadElementColor(xmlIn, "colorProfile", colorProfile);
      colorStrip = XmlHelper.LoadElementColor(xmlIn, "colorStrip", colorStrip);
      colorGrid = XmlHelper.LoadElementColor(xmlIn, "colorGrid", colorGrid);
    }

    public void SaveToXml(XmlTextWriter xmlOut)
    {
      // The colors wrapper is always written, even for an empty list, so a saved file reloads
      // through the list branch of LoadFromXml.
      xmlOut.WriteStartElement("colors");
      foreach (Entry entry in entries)
      {
        entry.SaveToXml(xmlOut);
      }
      xmlOut.WriteEndElement();
      XmlHelper.AddElement(xmlOut, "colorFore", colorFore);
      XmlHelper.AddElement(xmlOut, "colorBack", colorBack);
      XmlHelper.AddElement(xmlOut, "colorNoChannel", colorNoChannel);
      XmlHelper.AddElement(xmlOut, "colorProfile", colorProfile);
      XmlHelper.AddElement(xmlOut, "colorStrip", colorStrip);
      XmlHelper.AddElement(xmlOut, "colorGrid", colorGrid);
    }

    public SettingsColor Clone()
    {
      // The constructor reads the profile and adds one entry. Clearing the list and copying each
      // entry produces a list independent of the source.
      SettingsColor n = new SettingsColor();
      n.entries.Clear();
      foreach (Entry entry in entries)
      {
          n.entries.Add(entry.Clone());
      }
      n.colorBack = colorBack;
      n.colorFore = colorFore;
      n.colorNoChannel = colorNoChannel;
      n.colorProfile = colorProfile;
      n.colorStrip = colorStrip;
      n.colorGrid = colorGrid;
      return n;
    }

  }
}
