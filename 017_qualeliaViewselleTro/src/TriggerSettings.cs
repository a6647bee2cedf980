/*
 * Holds the scope view's trigger configuration: the active trigger type plus the fixed-trigger
 * settings. It reads and writes both through the profile store or XML, passing the nested part to
 * FixedTriggerSettings. ScopeTrigger.Create reads activeType to choose which trigger to build.
 */
using System.Xml;
using qualelia.View.Utility;

namespace qualelia.View.selleTro
{
  internal class TriggerSettings
  {
    /// <summary>
    /// Number of trigger kinds; ScopeTrigger.Create accepts only Fixed.
    /// </summary>
    public const int TriggerTypeCount = 1;
    private const string section = "Trigger";
    public TriggerType activeType;
    public FixedTriggerSettings fixedTriggerSettings;

    private TriggerSettings()
    {
    }

    public static TriggerSettings LoadFromRegistry()
    {
      Profiler p = ScopeViewPlugin.Profiler;
      TriggerSettings settings = new TriggerSettings();
      // Defaults to enum value 0 when the entry is missing; ScopeTrigger.Create throws for any
      // type other than Fixed.
      settings.activeType = (TriggerType)p.ReadProfileInt(section, "activeType", 0);
      settings.fixedTriggerSettings = FixedTriggerSettings.LoadFromRegistry();
      return settings;
    }

    public void SaveToRegistry()
    {
      Profiler p = ScopeViewPlugin.Profiler;
      p.WriteProfileInt(section, "activeType", (int)activeType);
      fixedTriggerSettings.SaveTorRegistry();
    }

    public static TriggerSettings LoadFromXml(XmlNode node)
    {
      // Expects a TriggerSettings child element; FixedTriggerSettings.LoadFromXml then reads its
      // own child element inside it.
      node = node["TriggerSettings"];
      TriggerSettings settings = new TriggerSettings();
      settings.activeType = (TriggerType)XmlHelper.LoadElementInt(node, "activeType", 0);
      settings.fixedTriggerSettings = FixedTriggerSettings.LoadFromXml(node);
      return settings;
    }

    public void SaveToXml(XmlTextWriter xmlOut)
    {
      xmlOut.WriteStartElement("TriggerSettings");
      XmlHelper.AddElement(xmlOut, "activeType", (int)activeType);
      fixedTriggerSettings.SaveToXml(xmlOut);
      xmlOut.WriteEndElement();
    }

    /// <summary>
    /// Deep copy: the nested fixed settings are cloned too, so edits to one copy don't reach the
    /// other.
    /// </summary>
    public TriggerSettings Clone()
    {
      TriggerSettings settings = new TriggerSettings();
      settings.activeType = activeType;
      settings.fixedTriggerSettings = fixedTriggerSettings.Clone();
      return settings;
    }
  }
}
