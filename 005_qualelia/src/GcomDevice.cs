/*
 * Holds the settings of four GCOM network links on one interface module and keeps them in the
 * module configuration's driver key store. The constructor creates the four link objects, then
 * reports which link slots are in use. Each setting is read and written through a key built from
 * the link number, such as "GCOM2_Mode". The XML save and load use the same keys, because ToXml
 * and LoadFromXml pass every value through the getters and setters.
 */
using System;
using System.Collections;
using qualelia.Utility;

[Serializable]
public class GcomDevice : InterfaceNode {
  /// <summary>
  /// Links 0 to 3 are built before ReportStatus runs. The accessors below do no range check of
  /// their own and form a key for whatever link number they are given.
  /// </summary>
  public GcomDevice(ModuleHost hardware, IoConfig modul) : base(hardware, modul) {
    links = new ArrayList(4);
    for (int i=0; i<4; i++) links.Add(new GcomLink(i, this));
    ReportStatus();
  }

  /// <summary>
  /// Returns without doing anything when there is no shared map or no version record. Otherwise it
  /// calls CheckFreeMask for each of the four slots whose Sequence entry is non-zero, so a record
  /// with Sequence {0, 5, 0, 1} touches slots 1 and 3 only. Sequence must hold at least four
  /// entries.
  /// </summary>
  public void ReportStatus() {
    IoMap map = IoConfig.SharedKeyProvider;
    if (map == null) return;
    DeviceRecord record = map.GetVersionInfo();
    if (record == null) return;
      
    for(int i=0; i<4; i++)
      if (record.Sequence[i] != 0)
        map.CheckFreeMask(ConnectionType.Gcom, i);
  }

  /// <summary>
  /// Any non-zero stored value counts as active, while SetActive only ever writes 1 or 0.
  /// </summary>
  public bool GetActive(int link) { 
    int index = link; 
    string key = "GCOM" + index.ToString() + "_Active";
    return config.FindDriverKey(key).value != 0; 
  }

  public void SetActive(int link, bool value) { 
    int index = link; 
    string key = "GCOM" + index.ToString() + "_Active";
    config.FindDriverKey(key).value = value ? 1 : 0; 
  }

  public string GetNdisAdapter(int link) { 
    int index = link; 
    string key = "GCOM" + index.ToString() + "_NdisAdapter";
    return config.FindDriverKey(key).str; 
  }

  public void SetNdisAdapter(int link, string value) { 
    // A null name is stored as an empty string, so this setter never leaves null in the key.
    if (value == null) 
      value = string.Empty;
      
    int index = link; 
    string key = "GCOM" + index.ToString() + "_NdisAdapter";
    config.FindDriverKey(key).str = value; 
  }

  public int GetMode(int link) { 
    int index = link; 
    string key = "GCOM" + index.ToString() + "_Mode";
    return config.FindDriverKey(key).value; 
  }

  public void SetMode(int link, int value) { 
    int index = link; 
    string key = "GCOM" + index.ToString() + "_Mode";
    config.FindDriverKey(key).value = value; 
  }

  public int GetNetID(int link) { 
    int index = link; 
    string key = "GCOM" + index.ToString() + "_NetID";
    return config.FindDriverKey(key).value; 
  }

  public void SetNetID(int link, int value) { 
    int index = link; 
    string key = "GCOM" + index.ToString() + "_NetID";
    config.FindDriverKey(key).value = value; 
  }

  public int GetMasterNodeID(int link) { 
    int index = link; 
    string key = "GCOM" + index.ToString() + "_MasterNodeID";
    return config.FindDriverKey(key).value; 
  }

  public void SetMasterNodeID(int link, int value) { 
    int index = link; 
    string key = "GCOM" + index.ToString() + "_MasterNodeID";
    config.FindDriverKey(key).value = value; 
  }

  public int GetLoggerNodeID(int link) { 
    int index = link; 
    string key = "GCOM" + index.ToString() + "_LoggerNodeID";
    return config.FindDriverKey(key).value; 
  }

  public void SetLoggerNodeID(int link, int value) { 
    int index = link; 
    string key = "GCOM" + index.ToString() + "_LoggerNodeID";
    config.FindDriverKey(key).value = value; 
  }

  /// <summary>
  /// Inserts six elements per link, grouped by link, ahead of the "Links" child of the base
  /// element. If that child is absent, before is null and InsertBefore appends at the end. The
  /// element names put the number last ("GCOM_Mode2"), while the driver keys put it first
  /// ("GCOM2_Mode").
  /// </summary>
  public override System.Xml.XmlElement ToXml (System.Xml.XmlDocument doc, bool silent) {
    System.Xml.XmlElement element = null;
    System.Xml.XmlElement unitNode = null;
    unitNode = base.ToXml(doc, silent);
    System.Xml.XmlNode before = unitNode.SelectSingleNode("child::" + "Links");
      
    for(int i=0; i<4; i++) {
      element = doc.CreateElement("GCOM_Active" + i);
      element.InnerText = GetActive(i) ? "1" : "0";
      unitNode.InsertBefore(element, before);
      element = doc.CreateElement("GCOM_NdisAdapter" + i);
      element.InnerText = GetNdisAdapter(i);
      unitNode.InsertBefore(element, before);
      element = doc.CreateElement("GCOM_Mode" + i);
      element.InnerText = GetMode(i).ToString();
      unitNode.InsertBefore(element, before);
      element = doc.CreateElement("GCOM_NetID" + i);
      element.InnerText = GetNetID(i).ToString();
      unitNode.InsertBefore(element, before);
      element = doc.CreateElement("GCOM_MasterNodeID" + i);
      element.InnerText = GetMasterNodeID(i).ToString();
      unitNode.InsertBefore(element, before);
      element = doc.CreateElement("GCOM_LoggerNodeID" + i);
      element.InnerText = GetLoggerNodeID(i).ToString();
      unitNode.InsertBefore(element, before);
    }
    return unitNode;
  }

  /// <summary>
  /// The base state loads first. Each value then uses its current setting as the default, so an
  /// element missing from the file leaves that setting unchanged.
  /// </summary>
  public override void LoadFromXml(System.Xml.XmlNode node, int version, bool silent) {
    base.LoadFromXml(node, version, silent);
    for(int i=0; i<4; i++){
      SetActive(i, XmlHelper.LoadElementBool(node, "GCOM_Active" + i, GetActive(i)));
      SetNdisAdapter(i, XmlHelper.LoadElementString(node, "GCOM_NdisAdapter" + i, GetNdisAdapter(i)));
      SetMode(i, XmlHelper.LoadElementInt(node, "GCOM_Mode" + i, GetMode(i)));
      SetNetID(i, XmlHelper.LoadElementInt(node, "GCOM_NetID" + i, GetNetID(i)));
      SetMasterNodeID(i, XmlHelper.LoadElementInt(node, "GCOM_MasterNodeID" + i, GetMasterNodeID(i)));
      SetLoggerNodeID(i, XmlHelper.LoadElementInt(node, "GCOM_LoggerNodeID" + i, GetLoggerNodeID(i)));
    }
      
  }
}
