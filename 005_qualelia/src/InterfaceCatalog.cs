/*
 * Static catalog of the interface kinds, each with a localized display name, an image index, a
 * connection type, a visibility flag, an instance limit and a help topic. There are two fixed
 * tables, and Entries picks one on every read from the global logic-mode flag, so the same caller
 * sees a different list once that flag changes. Both tables hold the same connection types in the
 * same order, with the same image indexes, limits and topics. They differ only in which rows are
 * visible.
 */
using System;
using System.Diagnostics;

public class InterfaceCatalog
{
  /// <summary>
  /// One catalog row. Its fields are public and writable, and Entries hands out the table array
  /// itself. A change to a row is therefore seen by every later reader of that table, though not in
  /// the other table's separate row objects.
  /// </summary>
  public class InterfaceEntry
  {
    /// <summary>
    /// Holds already translated text, not the key passed to the constructor.
    /// </summary>
    public string DisplayName;
    public int ImageIndex;
    /// <summary>
    /// Each table lists every connection type at most once, so a type identifies exactly one row
    /// per table.
    /// </summary>
    public ConnectionType Type;
    public bool Visible;
    /// <summary>
    /// Stored limit per row: the tables use 1 for most types, 4 for nine types and 8 only for
    /// FOBD_PCI.
    /// </summary>
    public int MaxInstances;
    /// <summary>
    /// Several rows share one topic, e.g. the Modbus, VIP, Sisteam and qualeliaLogic TCP/IP rows
    /// all point to the same page.
    /// </summary>
    public string HelpTopic;

    /// <summary>
    /// Copies the arguments into the fields unchanged, except displayName, which is passed through
    /// the localizer first.
    /// </summary>
    public InterfaceEntry(string displayName, int imageIndex, ConnectionType type, bool visible, int maxinst, string helptopic)
    {
      // Translation happens once, when the static tables are first initialised. The stored text
      // stays as it was resolved then, even if the localizer's language changes afterwards.
      DisplayName = Localizer.GetString(displayName);
      ImageIndex = imageIndex;
      Type = type;
      Visible = visible;
      MaxInstances = maxinst;
      HelpTopic = helptopic;
    }
  }

  /// <summary>
  /// Returns the table array itself, not a copy: logicEntries when IoConfig.QualeliaLogicMode is
  /// true, defaultEntries otherwise. For example, Entries[9] is the TCP/IP out Pda row in both
  /// modes, but it is visible only in logic mode.
  /// </summary>
  public static InterfaceEntry[] Entries
  {
    get
    {
      return (IoConfig.QualeliaLogicMode == true) ? logicEntries : defaultEntries;
    }
  }

  /// <summary>
  /// Default table: every row is visible except Unmapped, TCP/IP out Pda and Simotion UDP. Row
  /// positions match logicEntries, so an index taken in one mode names the same connection type in
  /// the other.
  /// </summary>
  private static InterfaceEntry[] defaultEntries = {
    new InterfaceEntry("Unmapped",             13, ConnectionType.UnMapped,     false, 1, "680.htm#o681"),
          new InterfaceEntry("qualeliaFOB-4io",     13, ConnectionType.FOBF_PCI,     true,  4, "676.htm"),
          new InterfaceEntry("qualeliaL2B-8-8",     13, ConnectionType.L2B_PCI,      true,  4, "1054.htm"),
    new InterfaceEntry("TCP/IP Modbus",        21, ConnectionType.TcpIp_Modbus, true,  1, "679.htm"),
    new InterfaceEntry("TCP/IP VIP",           15, ConnectionType.TcpIp_Vip,    true,  1, "679.htm"),
    new InterfaceEntry("TCP/IP Sisteam",       19, ConnectionType.TcpIp_Sisteam,true,  1, "679.htm"),
    new InterfaceEntry("TCP/IP qualeliaLogic",      17, ConnectionType.TcpIp_qualeliaLogic, true,1,"679.htm"),
          new InterfaceEntry("qualeliaFOB-SD",      13, ConnectionType.FOBSD_PCI,    true,  4, "1405.htm"),
          new InterfaceEntry("qualeliaFOB-TDC",    13, ConnectionType.FOBTDC_PCI,  true,  4, "1405.htm"),
    new InterfaceEntry("TCP/IP out Pda",       17, ConnectionType.TcpIp_toPda,  false, 1, ""),
          new InterfaceEntry("OPC",            32, ConnectionType.OPC,          true,  1, "678.htm"),
    new InterfaceEntry("Virtual",              33, ConnectionType.Virtual,      true,  1, "680.htm"),
          new InterfaceEntry("PCMCIA",         49, ConnectionType.Pcmcia,       true,  1, "677.htm"),
          new InterfaceEntry("Reflective Memory", 63, ConnectionType.ReflMem,   true,  4, "1078.htm"),
          new InterfaceEntry("DGM200P",        71, ConnectionType.DGM200P,      true,  4, "1278.htm"),
          new InterfaceEntry("HPCi Request",   72, ConnectionType.HPCi,         true,  1, "1279.htm"),
          new InterfaceEntry("ScramNet+",        76, ConnectionType.ScramNet,   true,  4, "1359.htm"),
          new InterfaceEntry("Simadyn request", 82, ConnectionType.Simadyn_Request,true,1, "1440.htm"),
          new InterfaceEntry("TDC request",    82, ConnectionType.TDC_Request,  true,  1, "1440.htm"),
          new InterfaceEntry("Ethernet IP",    83, ConnectionType.EthernetIP,   true,  1, "1667.htm"),
          new InterfaceEntry("PC Link",        85, ConnectionType.PcLink,       true,  4, ""),
          new InterfaceEntry("S7 Analyzer",    86, ConnectionType.S7Analyzer,     true,  1, ""),
          new InterfaceEntry("Debug interface",55, ConnectionType.DebugItf,     true,  1, ""),
          new InterfaceEntry("Raw ethernet",    90, ConnectionType.RawEthernet,    true,  1, ""),
          new InterfaceEntry("Simotion UDP",    92, ConnectionType.SimotionUDP,    false, 1, ""),
          new InterfaceEntry("CP1616",        13, ConnectionType.CP1616,     true,  4, ""),
          new InterfaceEntry("X-Pact", 96, ConnectionType.XPact,  true, 1, ""),
          new InterfaceEntry("qualeliaCapture-HMI",     114, ConnectionType.qualeliaCaptureHMI,     true, 1, ""),
    new InterfaceEntry("Serial",         44, ConnectionType.Serial,     true,  1, ""),
          new InterfaceEntry("X-Pact request",    96, ConnectionType.XPactAdv,   true, 1, ""),
          new InterfaceEntry("EGD",    111, ConnectionType.EGD,   true, 1, ""),
          new InterfaceEntry("qualeliaCapture-CAM",     115, ConnectionType.qualeliaCaptureCAM,     true, 1, ""),
          new InterfaceEntry("Generic UDP",    117, ConnectionType.GenUdp,    true,  1, ""),
          new InterfaceEntry("TCP/IP S7",        120, ConnectionType.TcpIp_S7,    true,  1, ""),
          new InterfaceEntry("MMC request",          121, ConnectionType.Mmc,       true,  1, ""),
          new InterfaceEntry("Playback",    122, ConnectionType.Playback,  true,  1, ""),
          new InterfaceEntry("GCOM",    123, ConnectionType.Gcom,   true,  1, ""),
          new InterfaceEntry("OpenPCS Analyzer",    125, ConnectionType.OpenPcs,   true,  1, ""),
          new InterfaceEntry("AN-X-DCSNet",    126, ConnectionType.Anx,     true,  1, ""),
          new InterfaceEntry("AB ethernet",    127, ConnectionType.ABEth,   true,  1, ""),
          new InterfaceEntry("TCP/IP Generic", 129, ConnectionType.GenTcp,  true,  1, ""),
          new InterfaceEntry("qualeliaFOB-D",       13, ConnectionType.FOBD_PCI, true,  8, ""),
    new InterfaceEntry("TCP/IP TDC",      140, ConnectionType.TcpIp_TDC,   true,  1, "")
  };
  /// <summary>
  /// Logic-mode table: unlike the default table, TCP/IP out Pda is visible here. Virtual, HPCi
  /// Request and every row from Simadyn request to the end are hidden. Unmapped and Simotion UDP
  /// are hidden in both tables.
  /// </summary>
  private static InterfaceEntry[] logicEntries = {
    new InterfaceEntry("Unmapped",             13, ConnectionType.UnMapped,   false, 1, "680.htm#o681"),
          new InterfaceEntry("qualeliaFOB-4io",    13, ConnectionType.FOBF_PCI,   true,  4, "676.htm"),
          new InterfaceEntry("qualeliaL2B-8-8",    13, ConnectionType.L2B_PCI,    true,  4, "1054.htm"),
    new InterfaceEntry("TCP/IP Modbus",        21, ConnectionType.TcpIp_Modbus, true,  1, "679.htm"),
    new InterfaceEntry("TCP/IP VIP",           15, ConnectionType.TcpIp_Vip,    true,  1, "679.htm"),
    new InterfaceEntry("TCP/IP Sisteam",       19, ConnectionType.TcpIp_Sisteam,true,  1, "679.htm"),
    new InterfaceEntry("TCP/IP qualeliaLogic",      17, ConnectionType.TcpIp_qualeliaLogic, true,1,"679.htm"),
          new InterfaceEntry("qualeliaFOB-SD",    13, ConnectionType.FOBSD_PCI,  true,  4, "1405.htm"),
          new InterfaceEntry("qualeliaFOB-TDC",    13, ConnectionType.FOBTDC_PCI, true,  4, "1405.htm"),
    new InterfaceEntry("TCP/IP out Pda",       17, ConnectionType.TcpIp_toPda,  true, 1, ""),
    new InterfaceEntry("OPC",            32, ConnectionType.OPC,          true,  1, "678.htm"),
    new InterfaceEntry("Virtual",              33, ConnectionType.Virtual,      false, 1, "680.htm"),
          new InterfaceEntry("PCMCIA",        49, ConnectionType.Pcmcia,     true,  1, "677.htm"),
          new InterfaceEntry("Reflective Memory", 63, ConnectionType.ReflMem, true,  4, "1078.htm"),
          new InterfaceEntry("DGM200P",        71, ConnectionType.DGM200P,  true,  4, "1278.htm"),
          new InterfaceEntry("HPCi Request",   72, ConnectionType.HPCi,     false, 1, "1279.htm"),
          new InterfaceEntry("ScramNet+",     76, ConnectionType.ScramNet,   true,  4, "1359.htm"),
          new InterfaceEntry("Simadyn request",82, ConnectionType.Simadyn_Request, false, 1, "1440.htm"),
          new InterfaceEntry("TDC request",    82, ConnectionType.TDC_Request,false, 1, "1440.htm"),
          new InterfaceEntry("Ethernet IP",    83, ConnectionType.EthernetIP, false, 1, "1667.htm"),
          new InterfaceEntry("PC Link",        85, ConnectionType.PcLink,     false, 4, ""),
          new InterfaceEntry("S7 Analyzer",    86, ConnectionType.S7Analyzer,     false, 1, ""),
          new InterfaceEntry("Debug interface",55, ConnectionType.DebugItf,     false, 1, ""),
          new InterfaceEntry("Raw ethernet",    90, ConnectionType.RawEthernet,    false, 1, ""),
          new InterfaceEntry("Simotion UDP",    92, ConnectionType.SimotionUDP,    false, 1, ""),
          new InterfaceEntry("CP1616",       13, ConnectionType.CP1616,     false, 4, ""),
          new InterfaceEntry("X-Pact", 96, ConnectionType.XPact,  false, 1, ""),
          new InterfaceEntry("qualeliaCapture-HMI",     114, ConnectionType.qualeliaCaptureHMI,     false, 1, ""),
    new InterfaceEntry("Serial",         44, ConnectionType.Serial,     false, 1, ""),
          new InterfaceEntry("X-Pact request",    96, ConnectionType.XPactAdv,   false, 1, ""),
          new InterfaceEntry("EGD",             111, ConnectionType.EGD,    false, 1, ""),
          new InterfaceEntry("qualeliaCapture-CAM",     115, ConnectionType.qualeliaCaptureCAM,     false, 1, ""),
          new InterfaceEntry("Generic UDP",    117, ConnectionType.GenUdp,    false, 1, ""),
    new InterfaceEntry("TCP/IP S7",        120, ConnectionType.TcpIp_S7,    false, 1, ""),
          new InterfaceEntry("MMC request",          121, ConnectionType.Mmc,       false, 1, ""),
          new InterfaceEntry("Playback",    122, ConnectionType.Playback,  false, 1, ""),
          new InterfaceEntry("GCOM",    123, ConnectionType.Gcom,   false, 1, ""),
          new InterfaceEntry("OpenPCS Analyzer",    125, ConnectionType.OpenPcs,    false, 1, ""),
          new InterfaceEntry("AN-X-DCSNet",    126, ConnectionType.Anx,     false, 1, ""),
          new InterfaceEntry("AB ethernet",    127, ConnectionType.ABEth,   false, 1, ""),
          new InterfaceEntry("TCP/IP Generic", 129, ConnectionType.GenTcp,  false, 1, ""),
          new InterfaceEntry("qualeliaFOB-D",       13, ConnectionType.FOBD_PCI, false, 8, ""),
    new InterfaceEntry("TCP/IP TDC",     140, ConnectionType.TcpIp_TDC,   false, 1, "")
  };
}
