/*
 * Holds Modbus serial port settings with XML save and load and a field-by-field equality check,
 * plus a diagnostics record of port state, per-slave status and message counters. SaveToXml and
 * LoadFromXml use the same element names. Loading falls back to each field's current value, so
 * elements missing from the XML keep the constructor defaults or earlier values.
 */
using System;
using System.Xml;
using qualelia.Utility;
using static qualelia.Utility.CommBase;


#region Settings Class
[Serializable]
public class ModbusSettings
{
    public bool IsMaster;
    public bool Active;
    // Comm settings
    public CommBaseSettings ComSettings;

    public bool IsAscii;
    public int RTUFraming;
    #region Constructor
    public ModbusSettings()
    {
        IsMaster = false;
        Active = true;
        // The XML methods and IsSameSettings use ComSettings directly, so it has to stay non-null.
        ComSettings = new CommBaseSettings();
        IsAscii = false;
        RTUFraming = 0;
    }
    #endregion Constructor

    public void SaveToXml(XmlElement settingsElement)
    {
        XmlHelper.AddElement(settingsElement, "ComPort", ComSettings.port);
        XmlHelper.AddElement(settingsElement, "Baudrate", ComSettings.baudRate);
        // The Parity and StopBits enums are stored as their integer values and cast back on load.
        XmlHelper.AddElement(settingsElement, "Parity", (int) ComSettings.parity);
        XmlHelper.AddElement(settingsElement, "DataBits", ComSettings.dataBits);
        XmlHelper.AddElement(settingsElement, "StopBits", (int) ComSettings.stopBits);

        XmlHelper.AddElement(settingsElement, "IsAscii", IsAscii);
        XmlHelper.AddElement(settingsElement, "Active", Active);
        XmlHelper.AddElement(settingsElement, "IsMaster", IsMaster);
        XmlHelper.AddElement(settingsElement, "RTUFraming", RTUFraming);

    }

    public void LoadFromXml(XmlNode node)
    {
        ComSettings.port = XmlHelper.LoadElementString(node, "ComPort", ComSettings.port);
        ComSettings.baudRate = XmlHelper.LoadElementInt(node, "Baudrate", ComSettings.baudRate);
        // An integer with no matching enum member is cast without a check and kept as it is.
        ComSettings.parity = (Parity)XmlHelper.LoadElementInt(node, "Parity", (int)ComSettings.parity);
        ComSettings.dataBits = XmlHelper.LoadElementInt(node, "DataBits", ComSettings.dataBits);
        ComSettings.stopBits = (StopBits)XmlHelper.LoadElementInt(node, "StopBits", (int)ComSettings.stopBits);

        IsAscii = XmlHelper.LoadElementBool(node, "IsAscii", IsAscii);
        Active = XmlHelper.LoadElementBool(node, "Active", Active);
        IsMaster = XmlHelper.LoadElementBool(node, "IsMaster", IsMaster);
        RTUFraming = XmlHelper.LoadElementInt(node, "RTUFraming", RTUFraming);
    }

    /// <summary>
    /// Returns false at the first differing field among the four Modbus flags and the five port
    /// fields. It returns true only when all nine match.
    /// </summary>
    public bool IsSameSettings(ModbusSettings OtherSettings)
    {
        if (this.IsMaster != OtherSettings.IsMaster)
            return false;
        if (this.Active != OtherSettings.Active)
            return false;
        if (this.IsAscii != OtherSettings.IsAscii)
            return false;
        if (this.RTUFraming != OtherSettings.RTUFraming)
            return false;

        if (this.ComSettings.port != OtherSettings.ComSettings.port)
            return false;
        if (this.ComSettings.baudRate != OtherSettings.ComSettings.baudRate)
            return false;
        if (this.ComSettings.parity != OtherSettings.ComSettings.parity)
            return false;
        if (this.ComSettings.dataBits != OtherSettings.ComSettings.dataBits)
            return false;
        if (this.ComSettings.stopBits != OtherSettings.ComSettings.stopBits)
            return false;

        return true;
    }

}
#endregion Settings Class

#region Writeback Class
[Serializable]
public class ModbusPortDiagnostics
{
    public bool PortOk;
    public string PortStatus;
    public SymbolStatus[] SlavesStatus;
    public uint MessagesReceived;
    public uint IncompleteMessages;
    public uint IncorrectMessages;
    public uint MessagesSent;
    #region Constructor
    public ModbusPortDiagnostics()
    {
        PortOk = false ;
        PortStatus = "";
        // The array is created with a fixed length of 247, but its elements are left at their
        // default values and are not constructed.
        SlavesStatus = new SymbolStatus[247];
        MessagesReceived = 0;
        MessagesSent = 0;
        IncompleteMessages = 0;
        IncorrectMessages = 0;
    }

    #endregion Constructor
}

#endregion Writeback Class
