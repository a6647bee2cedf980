/*
 * Holds settings for two DCF77 channels (active flag, signal id, polarity, UTC and DST flags) plus
 * one shared seconds-sync flag. Reads and writes them as a "DCF77" XML element whose child names
 * carry the channel index, e.g. "Polarity_1".
 */
using System;
using System.Xml;
using qualelia;
using qualelia.Utility;

[Serializable]
public class Dcf77Settings
{
  public bool[] Active;
  public SignalId[] Id;
  public ushort[] Polarity;
  public bool[] UtcTime;
  public bool[] CompensateDST;
  public bool SyncOnSeconds;

  public Dcf77Settings()
  {
    Active = new bool[2];
    Id = new SignalId[2];
    Id[0] = SignalId.Unassigned;
    Id[1] = SignalId.Unassigned;
    Polarity = new ushort[2];
    UtcTime = new bool[2];
    CompensateDST = new bool[2];
    SyncOnSeconds = false;
  }
  public void LoadXml(XmlNode nodeParent)
  {
    XmlNode node = null;
    string str = null;

    node = nodeParent.SelectSingleNode("DCF77");
    // Without a DCF77 element, every field keeps its current value.
    if (node == null)
      return;

    for ( int i = 0; i < Active.Length; i++ )
    {
      Active[i] = qualelia.Utility.XmlHelper.LoadElementBool(node, "Active_" + i, Active[i]);

      // An inactive channel has its signal reset to Unassigned even if the XML holds one. An
      // active channel keeps its current id when Signal_i is missing.
      if (Active[i])
      {
        str = qualelia.Utility.XmlHelper.LoadElementString(node, "Signal_" + i, Id[i].ToString());

        SignalId tempId;
        tempId = SignalId.Parse(str);
        Id[i] = tempId;

      }
      else
      {
        Id[i] = SignalId.Unassigned;
      }

      // These three default to 0 or false when missing, not to the current values.
      Polarity[i] = (ushort)qualelia.Utility.XmlHelper.LoadElementInt(node, "Polarity_" + i, 0);
      UtcTime[i] = qualelia.Utility.XmlHelper.LoadElementBool(node, "UtcTime_" + i, false);
      CompensateDST[i] = qualelia.Utility.XmlHelper.LoadElementBool(node, "CompensateDST_" + i, false);
    }

    SyncOnSeconds = qualelia.Utility.XmlHelper.LoadElementBool(node, "SyncOnSeconds", false);
  }
  public XmlElement ToXml(XmlDocument xmlDoc)
  {
    XmlElement res = null;
    res = xmlDoc.CreateElement("DCF77");

    // All five elements are written for both channels, inactive ones included, so an inactive
    // channel saves its Unassigned signal.
    for ( int i = 0; i < Active.Length; i++ )
    {
      XmlHelper.AddElement(res, "Active_" + i, Active[i]);
      XmlHelper.AddElement(res, "Signal_" + i, Id[i].ToString());
      XmlHelper.AddElement(res, "Polarity_" + i, Polarity[i]);
      XmlHelper.AddElement(res, "UtcTime_" + i, UtcTime[i]);
      XmlHelper.AddElement(res, "CompensateDST_" + i, CompensateDST[i]);
    }

    XmlHelper.AddElement(res, "SyncOnSeconds", SyncOnSeconds);

    return res;
  }
}
