/*
 * Keeps a map from "address\signal name" keys to setting strings and writes matching entries onto
 * a capture device's named analog channels. The map starts empty, so ApplySettings does nothing
 * until entries are added.
 */
using CaptureDevice = VideoServerConnection;
using System;
using System.Collections.Generic;
using System.Xml;

internal partial class AnalogSettingsApplier
{
  private DateTime lastUpdate;
  private Dictionary<string, string> settings;

  public AnalogSettingsApplier()
  {
    settingsDocument = null;
    DateTime initialTime = new DateTime(1970, 1, 1);
    this.lastUpdate = initialTime;
    this.settings = new Dictionary<string, string>();
  }

  #region Public Interface
  public void ApplySettings(CaptureDevice device)
  {
    string value = null;

    if (this.settings.Count != 0)
    {
      // Only the analog signals of the device's first channel group are visited.
      CameraChannel[] signals = device.GetChannels()[0].Analog as CameraChannel[];
      for (int s = 0; s < signals.Length; s++)
      {
        if (!string.IsNullOrEmpty(signals[s].Name))
        {
          value = signals[s].GetSetting();
          string key = device.VideoServerAddress + "\\" + signals[s].Name;
          if (this.settings.TryGetValue(key, out value))
            signals[s].SetSetting(value);
        }
      }
    }
  }
  #endregion

  #region Private helper members
  /// <summary>
  /// Returns an empty string, not null, when the node lacks the attribute.
  /// </summary>
  private string GetAttribute(XmlNode node, string name)
  {
    XmlAttribute attribute = node.Attributes[name];
    if (attribute == null)
      return "";
    return attribute.Value;
  }
  #endregion Private helper members
}
