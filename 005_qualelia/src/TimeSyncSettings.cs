/*
 * Holds a time-sync setup: an active flag, signal ids for a Unix-time value and a microsecond
 * value, and a local-time conversion flag. Saves and loads it as a "TimeSync" XML element.
 */
using System;
using System.Xml;
using qualelia;
using qualelia.Utility;

[Serializable]
public class TimeSyncSettings
{
  public bool Active;
  public qualelia.SignalId UnixTimeSignal;
  public qualelia.SignalId MicrosecTimeSignal;
  public bool ConvertToLocal;

  public TimeSyncSettings()
  {
    Active = false;
    ConvertToLocal = false;
    UnixTimeSignal = SignalId.Unassigned;
    MicrosecTimeSignal = SignalId.Unassigned;
  }
  public void LoadXml(XmlNode nodeParent)
  {
    XmlNode node = null;
    node = nodeParent.SelectSingleNode("TimeSync");

    // Without a TimeSync element, every field keeps its current value.
    if (node == null)
      return;

    Active = qualelia.Utility.XmlHelper.LoadElementBool(node, "Active", Active);
    // When inactive, both signals are reset to Unassigned whatever the XML holds. When active, a
    // missing signal element keeps the current id.
    if (Active)
    {
      SignalId tempId = SignalId.Parse(qualelia.Utility.XmlHelper.LoadElementString(node, "UnixTimeSignal", UnixTimeSignal.ToString()));
      UnixTimeSignal = tempId;

      tempId = SignalId.Parse(qualelia.Utility.XmlHelper.LoadElementString(node, "MicrosecTimeSignal", MicrosecTimeSignal.ToString()));
      MicrosecTimeSignal = tempId;
    }
    else
    {
      UnixTimeSignal = SignalId.Unassigned;
      MicrosecTimeSignal = SignalId.Unassigned;
    }
    // Read whether or not the sync is active, falling back to the current value.
    ConvertToLocal = qualelia.Utility.XmlHelper.LoadElementBool(node, "ConvertToLocal", ConvertToLocal);
  }

  public XmlElement ToXml(XmlDocument xmlDoc)
  {
    XmlElement res = null;
    res = xmlDoc.CreateElement ("TimeSync");

    XmlHelper.AddElement(res, "Active", Active);
    XmlHelper.AddElement(res, "UnixTimeSignal", UnixTimeSignal.ToString());
    XmlHelper.AddElement(res, "MicrosecTimeSignal", MicrosecTimeSignal.ToString());
    XmlHelper.AddElement(res, "ConvertToLocal", ConvertToLocal);

    return res;
  }
}
