/*
 * Enumerations for I/O configuration settings. All except SignalNameMode and SignalTreeImages are
 * marked serializable, so those values can travel inside serialized configuration objects.
 */
using System;

namespace qualelia.IoConfiguration
{
  [Serializable]
  public enum CustomTechnoPlusSign
  {
    ShowSpace,
    ShowPlus,
    DoNotShow
  }

  [Serializable]
  public enum CustomTechnoType
  {
    Text,
    Signal,
    Techno
  }

  public enum SignalNameMode
  {
    Default = 0,
    Comment1 = 1,
    Comment2 = 2
  }

  /// <summary>
  /// Image indices used in signal trees
  /// </summary>
  public enum SignalTreeImages
  {
    Analog = 0,
    Digital = 1,
    Group = 2,
    Unused = 3,
    SymVar = 4,
    /// <summary>
    /// These numbers are fixed image positions and are not consecutive, so each member must keep
    /// its explicit value. A new member needs the index of its image, not the next free number.
    /// </summary>
    Error = 23,
    TechnoString = 46,
    TechnoSection = 48,
    Connector = 50,
    ErrorMsg = 52,
    WarningMsg = 53,
    InfoMsg = 54,
    DebugMsg = 55,
    Running = 59,
    Stopped = 60,
    Module = 62,
    Vector = 112,
    Camera = 118
  }

  [Serializable]
  public enum TechnostringInterfaceType
  {
    COM,
    TCPIP,
    Text,
    RM,
    Simadyn_D,
    TDC,
    OPC,
    ScramNet,
    Eip,
    Custom,
    QPanel
  }
}
