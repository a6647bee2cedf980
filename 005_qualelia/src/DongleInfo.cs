/*
 * Holds the licence data tied to a dongle: two option words, identity strings, an expiry date, a
 * time limit, a 128-byte table of per-slot licence values and an 8-byte hardware id. A new
 * instance starts zeroed through Reset. An instance can be cloned with the copy constructor,
 * written out as an XML element by ToXml and refilled from a parent node by LoadFromXml.
 * IsDeviceLicensed and IsConnectionLicensed map device and connection types onto one slot of the
 * licence table, or onto a rule of their own, and report whether that slot is enabled.
 * IsSlotEnabled tests a slot by number. The static constructor fills named slot constants and a
 * parallel table of option display names that uses the same slot numbers.
 */
using System;
using System.Linq;

[Serializable]
public class DongleInfo
{
	/// <summary>
	/// Builds an independent copy. Scalars and strings are assigned directly, while the licence
	/// table and hardware id get fresh 128- and 8-byte arrays filled by Array.Copy, so changing the
	/// copy's bytes leaves other untouched. Array.Copy copies exactly 128 and 8 bytes, so other's
	/// arrays must be at least that long or it throws.
	/// </summary>
	public DongleInfo(DongleInfo other) {
		PdaOption = other.PdaOption;
		NonPdaOption = other.NonPdaOption;
		Password = other.Password;
		SerialNumber = other.SerialNumber;
		Customer = other.Customer;
		ExpiryMonth = other.ExpiryMonth;
		ExpiryDay = other.ExpiryDay;
		ExpiryYear = other.ExpiryYear;
		TimeLimit = other.TimeLimit;
		DongleId = other.DongleId;
		Licenses = new byte[128];
		Array.Copy(other.Licenses,  Licenses, Licenses.Length);
		HardwareId = new byte[8];
		Array.Copy(other.HardwareId,  HardwareId, HardwareId.Length);
		DongleFound = other.DongleFound;
	}
	/// <summary>
	/// The arrays are allocated before Reset is called because Reset clears them in place with
	/// Array.Clear and needs them to exist.
	/// </summary>
	public DongleInfo()
	{
		Licenses = new byte[128];
		HardwareId = new byte[8];
		Reset();
	}
	/// <summary>
	/// Display names indexed by licence slot, 128 entries to match the licence table. The static
	/// constructor fills them; slots without a name hold the empty string, and slots 24 and 40
	/// contain a {0} placeholder that needs string.Format before display.
	/// </summary>
	public static string[] OptionNames;
  /// <summary>
  /// Named slot numbers for the licence table. The static constructor sets each LicenseSlotN to N,
  /// so these can index Licenses and OptionNames or be passed to IsSlotEnabled.
  /// </summary>
  public static int LicenseSlot0;
  public static int LicenseSlot1;
  public static int LicenseSlot2;
  public static int LicenseSlot3;
  public static int LicenseSlot4;
  public static int LicenseSlot5;
  public static int LicenseSlot6;
  public static int LicenseSlot7;
  public static int LicenseSlot8;
  public static int LicenseSlot9;
  public static int LicenseSlot10;
  public static int LicenseSlot11;
  public static int LicenseSlot12;
  public static int LicenseSlot13;
  /// <summary>
  /// Set to 14, the same value as LicenseSlot14, so both names address one slot.
  /// </summary>
  public static int LicenseSlot14Alias;
  public static int LicenseSlot14;
  public static int LicenseSlot15;
  public static int LicenseSlot16;
  public static int LicenseSlot17;
  public static int LicenseSlot18;
  public static int LicenseSlot19;
  public static int LicenseSlot20;
  public static int LicenseSlot21;
  public static int LicenseSlot22;
  public static int LicenseSlot23;
  public static int LicenseSlot24;
  public static int LicenseSlot25;
  public static int LicenseSlot26;
  public static int LicenseSlot27;
  public static int LicenseSlot28;
  public static int LicenseSlot29;
  public static int LicenseSlot30;
  public static int LicenseSlot31;
  public static int LicenseSlot32;
  public static int LicenseSlot33;
  public static int LicenseSlot34;
  public static int LicenseSlot35;
  public static int LicenseSlot36;
  public static int LicenseSlot37;
  public static int LicenseSlot38;
  public static int LicenseSlot39;
  public static int LicenseSlot40;
  public static int LicenseSlot41;
  public static int LicenseSlot42;
  public static int LicenseSlot43;
  public static int LicenseSlot44;
  public static int LicenseSlot45;
  public static int LicenseSlot46;
  public static int LicenseSlot47;
  public static int LicenseSlot48;
  public static int LicenseSlot49;
  public static int LicenseSlot50;
  public static int LicenseSlot51;
  public static int LicenseSlot52;
  public static int LicenseSlot53;
  public static int LicenseSlot54;
  public static int LicenseSlot55;
  public static int LicenseSlot56;
  public static int LicenseSlot57;
  public static int LicenseSlot58;
  public static int LicenseSlot59;
  public static int LicenseSlot60;
  public static int LicenseSlot61;
  public static int LicenseSlot62;
  public static int LicenseSlot63;
  public static int LicenseSlot64;
  public static int LicenseSlot65;
  public static int LicenseSlot66;
  public static int LicenseSlot67;
  public static int LicenseSlot68;
  public static int LicenseSlot69;
  public static int LicenseSlot70;
  public static int LicenseSlot71;
  public static int LicenseSlot72;
  public static int LicenseSlot73;
  public static int LicenseSlot74;
  public static int LicenseSlot75;
  public static int LicenseSlot76;
  public static int LicenseSlot77;
  public static int LicenseSlot78;
  public static int LicenseSlot79;
  public static int LicenseSlot80;
  public static int LicenseSlot81;
  public static int LicenseSlot82;
  public static int LicenseSlot83;
  public static int LicenseSlot84;
  public static int LicenseSlot85;
  public static int LicenseSlot86;
  public static int LicenseSlot87;
  public static int LicenseSlot88;
  public static int LicenseSlot89;
  public static int LicenseSlot90;
  public static int LicenseSlot91;
  public static int LicenseSlot92;
  public static int LicenseSlot93;
  public static int LicenseSlot94;
  public static int LicenseSlot95;
  public static int LicenseSlot96;
  public static int LicenseSlot97;
  public static int LicenseSlot98;
  public static int LicenseSlot99;
  public static int LicenseSlot100;
  public static int LicenseSlot101;
  public static int LicenseSlot102;
  public static int LicenseSlot103;
  public static int LicenseSlot104;
  public static int LicenseSlot105;
  public static int LicenseSlot106;
  public static int LicenseSlot107;
  public static int LicenseSlot108;
  public static int LicenseSlot109;
  public static int LicenseSlot110;
  public static int LicenseSlot111;
  public static int LicenseSlot112;
  public static int LicenseSlot113;
  public static int LicenseSlot114;
  public static int LicenseSlot115;
  public static int LicenseSlot116;
  public static int LicenseSlot117;
  public static int LicenseSlot118;
  public static int LicenseSlot119;
  public static int LicenseSlot120;
  public static int LicenseSlot121;
  public static int LicenseSlot122;
  public static int LicenseSlot123;
  public static int LicenseSlot124;
  public static int LicenseSlot125;
  public static int LicenseSlot126;
  public static int LicenseSlot127;
  /// <summary>
  /// Raw licence state. These fields are protected internal, so code in this assembly or in
  /// subclasses can fill them directly; other callers use the read-only properties below.
  /// </summary>
  protected internal uint PdaOption;
  protected internal uint NonPdaOption;
  protected internal string Password;
  protected internal string SerialNumber;
  protected internal string Customer;
  protected internal ushort ExpiryMonth;
  protected internal ushort ExpiryDay;
  protected internal ushort ExpiryYear;
  /// <summary>
  /// Signed, unlike the unsigned expiry fields, so it can hold negative values.
  /// </summary>
  protected internal short TimeLimit;
  protected internal string DongleId;
  /// <summary>
  /// One byte per licence slot, 128 after construction. The checks below treat a byte above zero as
  /// enabled; slot 55 is compared against specific values and slot 8 is read as a number.
  /// </summary>
  protected internal byte[] Licenses;
  /// <summary>
  /// Eight bytes, zeroed by Reset and copied byte for byte by the copy constructor.
  /// </summary>
  protected internal byte[] HardwareId;
  /// <summary>
  /// Some checks, such as the OPC device types and a few connection types, depend only on this flag
  /// and not on any licence slot.
  /// </summary>
  protected internal bool DongleFound;
  /// <summary>
  /// Read-only views of the fields above; each returns the stored value unchanged.
  /// </summary>
  public uint PdaOptionValue
  {
    get
	{
    uint result = PdaOption;
    return result;
    }
	}
  public uint NonPdaOptionValue
  {
    get
	{
    uint result = NonPdaOption;
    return result;
	}
  }
  public string PasswordValue
  {
    get
	{
    string result = Password;
    return result;
	}
  }
  public string SerialNumberValue
  {
    get
	{
      string result = SerialNumber;
      return result;
    }
  }
  public string CustomerValue
  {
    get
	{
      string result = Customer;
      return result;
	}
  }
  public ushort ExpiryMonthValue
  {
    get
    {
      ushort result = ExpiryMonth;
      return result;
    }
  }
  public ushort ExpiryDayValue
  {
    get
    {
      ushort result = ExpiryDay;
      return result;
    }
  }
  public ushort ExpiryYearValue
  {
    get
    {
      ushort result = ExpiryYear;
      return result;
    }
  }
  public short TimeLimitValue
  {
    get
    {
      short result = TimeLimit;
      return result;
    }
  }
  public string DongleIdValue
  {
    get
    {
      string result = DongleId;
      return result;
    }
  }
  /// <summary>
  /// Returns the stored array itself, not a copy, so a caller that writes into it changes this
  /// instance's licence table.
  /// </summary>
  public byte[] LicensesValue
  {
    get
    {
      byte[] result = Licenses;
      return result;
    }
  }
  /// <summary>
  /// Also returns the live array, with the same effect as LicensesValue.
  /// </summary>
  public byte[] HardwareIdValue
  {
    get
    {
      byte[] result = HardwareId;
      return result;
    }
  }
  public bool IsDongleFound
  {
    get
    {
      bool result = DongleFound;
      return result;
    }
  }
  /// <summary>
  /// Reads slot 8 as a number, doubles it and applies a floor of 2. A byte of 0 or 1 gives 2, a
  /// byte of 5 gives 10, and the byte range 0..255 caps the result at 510.
  /// </summary>
  public int LicenseSlot8Count
  {
    get
    {
      int result = Math.Max(2, Licenses[8] * 2);
      return result;
    }
  }
  /// <summary>
  /// Returns every field to its empty state. Strings become empty rather than null. Both arrays are
  /// zeroed in place, keeping their length and reference, so an array handed out earlier by
  /// LicensesValue also shows the cleared bytes.
  /// </summary>
  public void Reset()
  {
     PdaOption = 0u;
     NonPdaOption = 0u;
     Password = string.Empty;
     SerialNumber = string.Empty;
     Customer = string.Empty;
     ExpiryMonth = 0;
     ExpiryDay = 0;
     ExpiryYear = 0;
     TimeLimit = 0;
     DongleId = string.Empty;
     Array.Clear(Licenses, 0, Licenses.Length);
     Array.Clear(HardwareId, 0, HardwareId.Length);
     DongleFound = false;
  }
  /// <summary>
  /// Decides in one switch. Some device types return a fixed answer or a rule of their own; the
  /// rest choose a slot index and fall through to a single test of that slot below. For example,
  /// Modbus_Real chooses slot 26: it is licensed when Licenses[26] is 1 or more and not when it is
  /// 0. Types not listed return false.
  /// </summary>
  public bool IsDeviceLicensed(DeviceType deviceType)
  {
    // -1 means no slot has been chosen; the bounds check at the end turns it into false.
    int index = -1;
		switch (deviceType) {
		// These device types are licensed unconditionally; they need neither a found dongle nor
		// any slot.
		case DeviceType.Dummy:
		case DeviceType.Virtual:
		case DeviceType.toPda:
		case DeviceType.BitDecoder16:
		case DeviceType.Playback:
		case DeviceType.BitDecoder32:
		case DeviceType.QPanelInput:
		case DeviceType.TriggerMod:
		case DeviceType.ElectricDelta:
		case DeviceType.ElectricStar:
		case DeviceType.ElectricSingle:
			return true;
		// Slot 0 is shared. This group, the Fob/Dpms/Can group and the Padu/MS module group
		// further down all depend on that same byte.
		case DeviceType.Padu8:
		case DeviceType.Padu16:
		case DeviceType.Padu32:
		case DeviceType.Padu8O:
		case DeviceType.Wago:
		case DeviceType.OldPadu32:
		case DeviceType.Dig40:
		case DeviceType.Padu8I:
		case DeviceType.Paco4:
		case DeviceType.Padu8M:
		case DeviceType.Padu8ICP:
		case DeviceType.Padu16M:
		case DeviceType.Fox32:
		case DeviceType.Lo5:
		case DeviceType.GenIlsMod:
			index = 0;
			break;
		case DeviceType.Sm64:
		case DeviceType.Sm64_SD16:
		case DeviceType.SM128:
		case DeviceType.DPM64:
		case DeviceType.FobAlarm:
		case DeviceType.HPCiDataSM128:
			index = 4;
			break;
		case DeviceType.Modbus_Int:
		case DeviceType.Modbus_Real:
		case DeviceType.Modbus_Dig512:
		case DeviceType.Modbus_Gen:
			index = 26;
			break;
		case DeviceType.Vip_Int:
		case DeviceType.Vip_Real:
		case DeviceType.Vip_Gen:
			index = 27;
			break;
		case DeviceType.Sisteam_Int:
		case DeviceType.Sisteam_Real:
		case DeviceType.Sisteam_Gen:
			index = 12;
			break;
		case DeviceType.qualeliaLogic:
			index = 15;
			break;
		// OPC device types need only a found dongle, whatever the licence table holds.
		case DeviceType.OPC:
		case DeviceType.OPCServer:
		case DeviceType.OPCOut:
			return DongleFound;
		case DeviceType.Simolink:
			index = 5;
			break;
		case DeviceType.DDCSM:
			index = 10;
			break;
		case DeviceType.RM:
		case DeviceType.RM_Dig512:
		case DeviceType.HPCiDataOnRM:
		case DeviceType.RMOutput:
			index = 28;
			break;
		case DeviceType.L2BInt:
		case DeviceType.L2BDig512:
		case DeviceType.L2BReal:
		case DeviceType.L2BS7Real:
		case DeviceType.L2BIntIO:
		case DeviceType.L2BRealIO:
		case DeviceType.L2BS7RealIO:
			index = 6;
			break;
		case DeviceType.L2BS7Req:
		case DeviceType.DpmsS7Req:
		case DeviceType.L2BS7ReqDig512:
		case DeviceType.DpmsS7ReqDig512:
			index = 11;
			break;
		case DeviceType.FobFast:
		case DeviceType.OldDPMS:
		case DeviceType.DpmsDevice:
		case DeviceType.DpmsGen:
		case DeviceType.DpmsDig512:
		case DeviceType.CanDevice:
		case DeviceType.CanGen:
			index = 0;
			break;
		case DeviceType.DGM200P:
		case DeviceType.DGM200P_Dig512:
		case DeviceType.HPCiLiteDGM:
		case DeviceType.HPCiDataOnDGM:
			index = 22;
			break;
		case DeviceType.HPCiRequest:
			index = 41;
			break;
		case DeviceType.ScramNet:
		case DeviceType.ScramNet_Dig512:
			index = 42;
			break;
		case DeviceType.SD_Lite:
		case DeviceType.TDC_Lite:
			index = 14;
			break;
		case DeviceType.SD_Request:
		case DeviceType.SD_Data:
			// Either of two slots is enough: slot 7 or slot 13. A table with only slot 13 set
			// therefore licenses these as well as the TDC_Request and TDC_Data types.
			return ((Licenses[7] > 0 || Licenses[13] > 0) ? true : false);
		case DeviceType.TDC_Request:
		case DeviceType.TDC_Data:
			index = 13;
			break;
		case DeviceType.Eip:
			index = 43;
			break;
		case DeviceType.PcLinkInt:
		case DeviceType.PcLinkDig512:
		case DeviceType.PcLinkSymbol:
			index = 29;
			break;
		case DeviceType.S7AnaTcp:
		case DeviceType.S7AnaPCCP:
			index = 45;
			break;
		case DeviceType.DebugMod:
			return true;
		case DeviceType.RawEth:
			index = 19;
			break;
		case DeviceType.SimotionUDP:
			// Always false, whatever the table holds.
			return false;
		case DeviceType.XPact:
		case DeviceType.XPactData:
		case DeviceType.XPactRfm:
		case DeviceType.XPactRfmData:
			// Slot 55 is compared against specific values rather than tested above zero. A value
			// of 1 or 2 enables these XPact types; 3 enables only the XPAdv types below; 1 enables
			// both groups.
			return ((Licenses[55] == 1 || Licenses[55] == 2) ? true : false);
		case DeviceType.PNIrtCtrl:
		case DeviceType.PNSimotion:
		case DeviceType.PNRtCtrl:
			index = 47;
			break;
		case DeviceType.qualeliaCaptureHMI:
			index = 54;
			break;
		case DeviceType.ModbusSlave:
			index = 53;
			break;
		case DeviceType.XPAdv:
		case DeviceType.XPAdvSM128Data:
		case DeviceType.XPAdvLite:
		case DeviceType.XPAdvRfmData:
			return ((Licenses[55] == 1 || Licenses[55] == 3) ? true : false);
		// Slot 52 also covers TDCOnL2B and TDCOnDPMS further down.
		case DeviceType.FM458OnL2B:
		case DeviceType.FM458OnDPMS:
			index = 52;
			break;
		case DeviceType.EGD:
			index = 51;
			break;
		case DeviceType.qualeliaCaptureCAM:
			index = 37;
			break;
		case DeviceType.GenUdp:
		case DeviceType.GenUdpMulti:
			index = 36;
			break;
		case DeviceType.S7TcpInt:
		case DeviceType.S7TcpReal:
		case DeviceType.S7TcpGen:
			index = 35;
			break;
		case DeviceType.MmcRequest:
		case DeviceType.MmcSm64Data:
			index = 2;
			break;
		case DeviceType.GcomStart:
		case DeviceType.GcomFlatness:
		case DeviceType.GcomStop:
		case DeviceType.GcomDiagnose:
		case DeviceType.GcomGeneric:
			index = 34;
			break;
		case DeviceType.OpenPcs:
			index = 60;
			break;
		case DeviceType.AnxDevice:
		case DeviceType.AnxGen:
		case DeviceType.AnxSymbol:
			index = 65;
			break;
		case DeviceType.Plc5:
			index = 66;
			break;
		case DeviceType.GenTcp:
			index = 67;
			break;
		case DeviceType.FobDig512:
			index = 1;
			break;
		case DeviceType.TDCOnL2B:
		case DeviceType.TDCOnDPMS:
			index = 52;
			break;
		case DeviceType.TDCTcpInt:
		case DeviceType.TDCTcpReal:
		case DeviceType.TDCTcpGen:
			index = 68;
			break;
		case DeviceType.PaduSit:
		case DeviceType.ProSit:
		case DeviceType.PaduSitCpu:
		case DeviceType.qualeliaMS_16_AI_10V:
		case DeviceType.qualeliaMS_8_AI_110V:
		case DeviceType.qualeliaMS_3_AI_100A:
		case DeviceType.qualeliaMS_8_ICP:
		case DeviceType.qualeliaMS_16_DI_24V:
		case DeviceType.qualeliaMS_16_DI_220V:
		case DeviceType.qualeliaMS_32_DI_24V:
		case DeviceType.qualeliaMS_16_AI_20mA:
			index = 0;
			break;
		// Any device type not named above is reported as unlicensed.
		default:
			return false;
		}
		// Shared final test for every case that set an index. An index inside the table is
		// licensed when its byte is above zero; any index outside 0..Length-1, including the
		// initial -1, yields false instead of throwing.
		bool result = ((index >= 0 && index < Licenses.Length) ? (Licenses[index] > 0) : false);
    return result;
  }
  /// <summary>
  /// Follows the same scheme as IsDeviceLicensed for connection types, and mostly uses the same
  /// slots as the devices reached over that connection; for example, TcpIp_Modbus and the Modbus
  /// devices both use slot 26. Unlisted types do not return directly: they set index -1, which the
  /// final bounds test turns into false.
  /// </summary>
  public bool IsConnectionLicensed(ConnectionType connectionType)
  {
    int index = -1;
    
		switch (connectionType) {
		// Licensed unconditionally.
		case ConnectionType.UnMapped:
		case ConnectionType.TcpIp_toPda:
		case ConnectionType.Virtual:
		case ConnectionType.Playback:
			return true;
		case ConnectionType.FOBF_PCI:
		// These need only a found dongle.
		case ConnectionType.OPC:
		case ConnectionType.FOBD_PCI:
			return DongleFound;
		case ConnectionType.L2B_PCI:
			index = 6;
			break;
		case ConnectionType.TcpIp_Modbus:
			index = 26;
			break;
		case ConnectionType.TcpIp_Vip:
			index = 27;
			break;
		case ConnectionType.TcpIp_Sisteam:
			index = 12;
			break;
		case ConnectionType.TcpIp_qualeliaLogic:
			index = 15;
			break;
		case ConnectionType.FOBSD_PCI:
			// Accepts any of slots 14, 7 or 13. FOBTDC_PCI below accepts only 14 or 13, and
			// Simadyn_Request accepts only 7 or 13.
			return ((Licenses[14] > 0 || Licenses[7] > 0 || Licenses[13] > 0) ? true : false);
		case ConnectionType.FOBTDC_PCI:
			return ((Licenses[14] > 0 || Licenses[13] > 0) ? true : false);
		case ConnectionType.Pcmcia:
			index = 25;
			break;
		case ConnectionType.ReflMem:
			index = 28;
			break;
		case ConnectionType.DGM200P:
			index = 22;
			break;
		case ConnectionType.HPCi:
			index = 41;
			break;
		case ConnectionType.ScramNet:
			index = 42;
			break;
		case ConnectionType.Simadyn_Request:
			return ((Licenses[7] > 0 || Licenses[13] > 0) ? true : false);
		case ConnectionType.TDC_Request:
			index = 13;
			break;
		case ConnectionType.EthernetIP:
			index = 43;
			break;
		case ConnectionType.PcLink:
			index = 29;
			break;
		case ConnectionType.S7Analyzer:
			index = 45;
			break;
		case ConnectionType.DebugItf:
			return true;
		case ConnectionType.RawEthernet:
			index = 19;
			break;
		case ConnectionType.SimotionUDP:
			// Always false, whatever the table holds.
			return false;
		case ConnectionType.CP1616:
			index = 47;
			break;
		case ConnectionType.XPact:
			// Same slot 55 rule as the XPact device types: the value must be 1 or 2.
			return ((Licenses[55] == 1 || Licenses[55] == 2) ? true : false);
		case ConnectionType.qualeliaCaptureHMI:
			index = 54;
			break;
		case ConnectionType.Serial:
			index = 53;
			break;
		case ConnectionType.XPactAdv:
			// Same rule as the XPAdv device types: the value must be 1 or 3.
			return ((Licenses[55] == 1 || Licenses[55] == 3) ? true : false);
		case ConnectionType.EGD:
			index = 51;
			break;
		case ConnectionType.qualeliaCaptureCAM:
			index = 37;
			break;
		case ConnectionType.GenUdp:
			index = 36;
			break;
		case ConnectionType.TcpIp_S7:
			index = 35;
			break;
		case ConnectionType.Mmc:
			index = 2;
			break;
		case ConnectionType.Gcom:
			index = 34;
			break;
		case ConnectionType.OpenPcs:
			index = 60;
			break;
		case ConnectionType.Anx:
			index = 65;
			break;
		case ConnectionType.ABEth:
			index = 66;
			break;
		case ConnectionType.GenTcp:
			index = 67;
			break;
		case ConnectionType.TcpIp_TDC:
			index = 68;
			break;
		default:
			// An index of -1 fails the bounds test below, so the result is false.
			index = -1;
			break;
		}
		bool result = ((index >= 0 && index < Licenses.Length) ? (Licenses[index] > 0) : false);
    return result;
  }
  /// <summary>
  /// Tests one slot by number with the same bounds rule as the type checks. IsSlotEnabled(26) is
  /// true when Licenses[26] is above zero, while -1 or 128 return false on the default 128-byte
  /// table.
  /// </summary>
  public bool IsSlotEnabled(int slot)
  {
    bool result = ((slot >= 0 && slot < Licenses.Length) ? (Licenses[slot] > 0) : false);
    return result;
  }
  /// <summary>
  /// Builds an element named DongleInfo with one child per field through XmlHelper.AddElement,
  /// using the same child names that LoadFromXml reads. The document creates the element but does
  /// not attach it, so the caller must append it. LoadFromXml finds it only when it sits directly
  /// under the node passed there.
  /// </summary>
  protected internal System.Xml.XmlElement ToXml(System.Xml.XmlDocument document)
  {
    System.Xml.XmlElement result = null;
    result = document.CreateElement("DongleInfo");
    qualelia.Utility.XmlHelper.AddElement(result, "pdaOption", PdaOption);
    qualelia.Utility.XmlHelper.AddElement(result, "nonPdaOption", NonPdaOption);
    qualelia.Utility.XmlHelper.AddElement(result, "password", Password);
    qualelia.Utility.XmlHelper.AddElement(result, "serialNr", SerialNumber);
    qualelia.Utility.XmlHelper.AddElement(result, "customer", Customer);
    qualelia.Utility.XmlHelper.AddElement(result, "day", ExpiryDay);
    qualelia.Utility.XmlHelper.AddElement(result, "month", ExpiryMonth);
    qualelia.Utility.XmlHelper.AddElement(result, "year", ExpiryYear);
    qualelia.Utility.XmlHelper.AddElement(result, "timeLimit", TimeLimit);
    qualelia.Utility.XmlHelper.AddElement(result, "id", DongleId);
    qualelia.Utility.XmlHelper.AddElement(result, "dongleFound", DongleFound);
    qualelia.Utility.XmlHelper.AddElement(result, "licenses", Licenses);
    qualelia.Utility.XmlHelper.AddElement(result, "hwID", HardwareId);
    return result;
  }
  /// <summary>
  /// Looks for a child element named DongleInfo under parent. When there is none, nothing changes
  /// and the instance keeps its current or Reset values. Otherwise each field is read by the name
  /// ToXml wrote, and each loader receives the field's current value along with that name.
  /// </summary>
  protected internal void LoadFromXml(System.Xml.XmlNode parent, int version)
  {
    System.Xml.XmlNode node = null;
		node = parent["DongleInfo"];
		if (node != null) {
		PdaOption = qualelia.Utility.XmlHelper.LoadElementUInt32(node, "pdaOption", PdaOption);
		NonPdaOption = qualelia.Utility.XmlHelper.LoadElementUInt32(node, "nonPdaOption", NonPdaOption);
		Password = qualelia.Utility.XmlHelper.LoadElementString(node, "password", Password);
		SerialNumber = qualelia.Utility.XmlHelper.LoadElementString(node, "serialNr", SerialNumber);
		Customer = qualelia.Utility.XmlHelper.LoadElementString(node, "customer", Customer);
		ExpiryDay = qualelia.Utility.XmlHelper.LoadElementUInt16(node, "day", ExpiryDay);
		ExpiryMonth = qualelia.Utility.XmlHelper.LoadElementUInt16(node, "month", ExpiryMonth);
		ExpiryYear = qualelia.Utility.XmlHelper.LoadElementUInt16(node, "year", ExpiryYear);
		TimeLimit = qualelia.Utility.XmlHelper.LoadElementInt16(node, "timeLimit", TimeLimit);
		DongleId = qualelia.Utility.XmlHelper.LoadElementString(node, "id", DongleId);
		DongleFound = qualelia.Utility.XmlHelper.LoadElementBool(node, "dongleFound", DongleFound);
		// Licenses and HardwareId are assigned whatever array the loader returns, rather than
		// being filled in place like Reset does.
		Licenses = qualelia.Utility.XmlHelper.LoadElementByteArray(node, "licenses", Licenses);
		HardwareId = qualelia.Utility.XmlHelper.LoadElementByteArray(node, "hwID", HardwareId);
		}
  }
  /// <summary>
  /// Runs once, before the type is first used. It sets each slot constant to its own number and
  /// builds OptionNames so that OptionNames[LicenseSlotN] holds the display name for slot N.
  /// </summary>
  static DongleInfo()
  {
    LicenseSlot127 = 127;
		LicenseSlot126 = 126;
		LicenseSlot125 = 125;
		LicenseSlot124 = 124;
		LicenseSlot123 = 123;
		LicenseSlot122 = 122;
		LicenseSlot121 = 121;
		LicenseSlot120 = 120;
		LicenseSlot119 = 119;
		LicenseSlot118 = 118;
		LicenseSlot117 = 117;
		LicenseSlot116 = 116;
		LicenseSlot115 = 115;
		LicenseSlot114 = 114;
		LicenseSlot113 = 113;
		LicenseSlot112 = 112;
		LicenseSlot111 = 111;
		LicenseSlot110 = 110;
		LicenseSlot109 = 109;
		LicenseSlot108 = 108;
		LicenseSlot107 = 107;
		LicenseSlot106 = 106;
		LicenseSlot105 = 105;
		LicenseSlot104 = 104;
		LicenseSlot103 = 103;
		LicenseSlot102 = 102;
		LicenseSlot101 = 101;
		LicenseSlot100 = 100;
		LicenseSlot99 = 99;
		LicenseSlot98 = 98;
		LicenseSlot97 = 97;
		LicenseSlot96 = 96;
		LicenseSlot95 = 95;
		LicenseSlot94 = 94;
		LicenseSlot93 = 93;
		LicenseSlot92 = 92;
		LicenseSlot91 = 91;
		LicenseSlot90 = 90;
		LicenseSlot89 = 89;
		LicenseSlot88 = 88;
		LicenseSlot87 = 87;
		LicenseSlot86 = 86;
		LicenseSlot85 = 85;
		LicenseSlot84 = 84;
		LicenseSlot83 = 83;
		LicenseSlot82 = 82;
		LicenseSlot81 = 81;
		LicenseSlot80 = 80;
		LicenseSlot79 = 79;
		LicenseSlot78 = 78;
		LicenseSlot77 = 77;
		LicenseSlot76 = 76;
		LicenseSlot75 = 75;
		LicenseSlot74 = 74;
		LicenseSlot73 = 73;
		LicenseSlot72 = 72;
		LicenseSlot71 = 71;
		LicenseSlot70 = 70;
		LicenseSlot69 = 69;
		LicenseSlot68 = 68;
		LicenseSlot67 = 67;
		LicenseSlot66 = 66;
		LicenseSlot65 = 65;
		LicenseSlot64 = 64;
		LicenseSlot63 = 63;
		LicenseSlot62 = 62;
		LicenseSlot61 = 61;
		LicenseSlot60 = 60;
		LicenseSlot59 = 59;
		LicenseSlot58 = 58;
		LicenseSlot57 = 57;
		LicenseSlot56 = 56;
		LicenseSlot55 = 55;
		LicenseSlot54 = 54;
		LicenseSlot53 = 53;
		LicenseSlot52 = 52;
		LicenseSlot51 = 51;
		LicenseSlot50 = 50;
		LicenseSlot49 = 49;
		LicenseSlot48 = 48;
		LicenseSlot47 = 47;
		LicenseSlot46 = 46;
		LicenseSlot45 = 45;
		LicenseSlot44 = 44;
		LicenseSlot43 = 43;
		LicenseSlot42 = 42;
		LicenseSlot41 = 41;
		LicenseSlot40 = 40;
		LicenseSlot39 = 39;
		LicenseSlot38 = 38;
		LicenseSlot37 = 37;
		LicenseSlot36 = 36;
		LicenseSlot35 = 35;
		LicenseSlot34 = 34;
		LicenseSlot33 = 33;
		LicenseSlot32 = 32;
		LicenseSlot31 = 31;
		LicenseSlot30 = 30;
		LicenseSlot29 = 29;
		LicenseSlot28 = 28;
		LicenseSlot27 = 27;
		LicenseSlot26 = 26;
		LicenseSlot25 = 25;
		LicenseSlot24 = 24;
		LicenseSlot23 = 23;
		LicenseSlot22 = 22;
		LicenseSlot21 = 21;
		LicenseSlot20 = 20;
		LicenseSlot19 = 19;
		LicenseSlot18 = 18;
		LicenseSlot17 = 17;
		LicenseSlot16 = 16;
		LicenseSlot15 = 15;
		LicenseSlot14 = 14;
		LicenseSlot14Alias = 14;
		LicenseSlot13 = 13;
		LicenseSlot12 = 12;
		LicenseSlot11 = 11;
		LicenseSlot10 = 10;
		LicenseSlot9 = 9;
		LicenseSlot8 = 8;
		LicenseSlot7 = 7;
		LicenseSlot6 = 6;
		LicenseSlot5 = 5;
		LicenseSlot4 = 4;
		LicenseSlot3 = 3;
		LicenseSlot2 = 2;
		LicenseSlot1 = 1;
		LicenseSlot0 = 0;
		// 128 names, one per licence slot, in slot order.
		DongleInfo.OptionNames = new string[128];
		DongleInfo.OptionNames[0] = "Padu";
		DongleInfo.OptionNames[1] = "Dig512";
		DongleInfo.OptionNames[2] = "MMC";
		DongleInfo.OptionNames[3] = "PCMCIA";
		DongleInfo.OptionNames[4] = "SM64";
		DongleInfo.OptionNames[5] = "Simolink";
		DongleInfo.OptionNames[6] = "L2B profibus";
		DongleInfo.OptionNames[7] = "Simadyn-D";
		// Slots with an empty entry have no display name in this table.
		DongleInfo.OptionNames[8] = string.Empty;
		DongleInfo.OptionNames[9] = "2048 channels";
		DongleInfo.OptionNames[10] = "DDCSM";
		DongleInfo.OptionNames[11] = "S7 Request";
		DongleInfo.OptionNames[12] = "TCP/IP Sisteam Bus";
		DongleInfo.OptionNames[13] = "Simatic-TDC";
		DongleInfo.OptionNames[14] = "Simatic-TDC Lite";
		DongleInfo.OptionNames[15] = "TCP/IP QualeliaLogic";
		DongleInfo.OptionNames[16] = "PDA V6";
		DongleInfo.OptionNames[17] = "PDA unlimited";
		DongleInfo.OptionNames[18] = string.Empty;
		DongleInfo.OptionNames[19] = "Raw Ethernet";
		DongleInfo.OptionNames[20] = "S21 Request";
		DongleInfo.OptionNames[21] = "WindowsXP";
		DongleInfo.OptionNames[22] = "DGM200P";
		DongleInfo.OptionNames[23] = string.Empty;
		// Holds a {0} composite-format placeholder, so the text must go through string.Format with
		// an argument before it is shown.
		DongleInfo.OptionNames[24] = "QDR ({0})";
		DongleInfo.OptionNames[25] = "PCMCIA-F";
		DongleInfo.OptionNames[26] = "TCP/IP Modbus";
		DongleInfo.OptionNames[27] = "TCP/IP VIP";
		DongleInfo.OptionNames[28] = "Reflective memory";
		DongleInfo.OptionNames[29] = "PcLink";
		DongleInfo.OptionNames[30] = "OEM Pda version";
		DongleInfo.OptionNames[31] = "256 channels";
		DongleInfo.OptionNames[32] = string.Empty;
		DongleInfo.OptionNames[33] = string.Empty;
		DongleInfo.OptionNames[34] = "GCOM";
		DongleInfo.OptionNames[35] = "TCP/IP S7";
		DongleInfo.OptionNames[36] = "Generic UDP";
		DongleInfo.OptionNames[37] = "qualeliaCapture-CAM";
		DongleInfo.OptionNames[38] = string.Empty;
		DongleInfo.OptionNames[39] = string.Empty;
		// Also holds a {0} placeholder, as for slot 24.
		DongleInfo.OptionNames[40] = "qualeliaQPanel ({0})";
		DongleInfo.OptionNames[41] = "HPCi request";
		DongleInfo.OptionNames[42] = "Scramnet+";
		DongleInfo.OptionNames[43] = "Ethernet IP";
		DongleInfo.OptionNames[44] = "Expression plugins";
		DongleInfo.OptionNames[45] = "S7 Analyzer";
		DongleInfo.OptionNames[46] = "64 channels";
		DongleInfo.OptionNames[47] = "Profinet (CP1616)";
		DongleInfo.OptionNames[48] = string.Empty;
		DongleInfo.OptionNames[49] = string.Empty;
		DongleInfo.OptionNames[50] = string.Empty;
		DongleInfo.OptionNames[51] = "EGD";
		DongleInfo.OptionNames[52] = "FM458 request";
		DongleInfo.OptionNames[53] = "Modbus serial";
		DongleInfo.OptionNames[54] = "qualeliaCapture-HMI";
		DongleInfo.OptionNames[55] = "X-Pact";
		DongleInfo.OptionNames[56] = string.Empty;
		DongleInfo.OptionNames[57] = string.Empty;
		DongleInfo.OptionNames[58] = string.Empty;
		DongleInfo.OptionNames[59] = string.Empty;
		DongleInfo.OptionNames[60] = "OpenPCS Analyzer";
		DongleInfo.OptionNames[61] = string.Empty;
		DongleInfo.OptionNames[62] = string.Empty;
		DongleInfo.OptionNames[63] = string.Empty;
		DongleInfo.OptionNames[64] = string.Empty;
		DongleInfo.OptionNames[65] = "AN-X-DCSNet";
		DongleInfo.OptionNames[66] = "AB ethernet";
		DongleInfo.OptionNames[67] = "TCP/IP Generic";
		DongleInfo.OptionNames[68] = "TCP/IP TDC";
		DongleInfo.OptionNames[69] = string.Empty;
		DongleInfo.OptionNames[70] = string.Empty;
		DongleInfo.OptionNames[71] = string.Empty;
		DongleInfo.OptionNames[72] = string.Empty;
		DongleInfo.OptionNames[73] = "Windows 7";
		DongleInfo.OptionNames[74] = string.Empty;
		DongleInfo.OptionNames[75] = string.Empty;
		DongleInfo.OptionNames[76] = string.Empty;
		DongleInfo.OptionNames[77] = string.Empty;
		DongleInfo.OptionNames[78] = string.Empty;
		DongleInfo.OptionNames[79] = string.Empty;
		DongleInfo.OptionNames[80] = string.Empty;
		DongleInfo.OptionNames[81] = string.Empty;
		DongleInfo.OptionNames[82] = string.Empty;
		DongleInfo.OptionNames[83] = string.Empty;
		DongleInfo.OptionNames[84] = string.Empty;
		DongleInfo.OptionNames[85] = string.Empty;
		DongleInfo.OptionNames[86] = string.Empty;
		DongleInfo.OptionNames[87] = string.Empty;
		DongleInfo.OptionNames[88] = string.Empty;
		DongleInfo.OptionNames[89] = string.Empty;
		DongleInfo.OptionNames[90] = string.Empty;
		DongleInfo.OptionNames[91] = string.Empty;
		DongleInfo.OptionNames[92] = string.Empty;
		DongleInfo.OptionNames[93] = string.Empty;
		DongleInfo.OptionNames[94] = string.Empty;
		DongleInfo.OptionNames[95] = string.Empty;
		DongleInfo.OptionNames[96] = string.Empty;
		DongleInfo.OptionNames[97] = string.Empty;
		DongleInfo.OptionNames[98] = string.Empty;
		DongleInfo.OptionNames[99] = string.Empty;
		DongleInfo.OptionNames[100] = string.Empty;
		DongleInfo.OptionNames[101] = string.Empty;
		DongleInfo.OptionNames[102] = string.Empty;
		DongleInfo.OptionNames[103] = string.Empty;
		DongleInfo.OptionNames[104] = string.Empty;
		DongleInfo.OptionNames[105] = string.Empty;
		DongleInfo.OptionNames[106] = string.Empty;
		DongleInfo.OptionNames[107] = string.Empty;
		DongleInfo.OptionNames[108] = string.Empty;
		DongleInfo.OptionNames[109] = string.Empty;
		DongleInfo.OptionNames[110] = string.Empty;
		DongleInfo.OptionNames[111] = string.Empty;
		DongleInfo.OptionNames[112] = string.Empty;
		DongleInfo.OptionNames[113] = string.Empty;
		DongleInfo.OptionNames[114] = string.Empty;
		DongleInfo.OptionNames[115] = string.Empty;
		DongleInfo.OptionNames[116] = string.Empty;
		DongleInfo.OptionNames[117] = string.Empty;
		DongleInfo.OptionNames[118] = string.Empty;
		DongleInfo.OptionNames[119] = string.Empty;
		DongleInfo.OptionNames[120] = string.Empty;
		DongleInfo.OptionNames[121] = string.Empty;
		DongleInfo.OptionNames[122] = string.Empty;
		DongleInfo.OptionNames[123] = string.Empty;
		DongleInfo.OptionNames[124] = string.Empty;
		DongleInfo.OptionNames[125] = string.Empty;
		DongleInfo.OptionNames[126] = string.Empty;
		DongleInfo.OptionNames[127] = string.Empty;
  }
}
