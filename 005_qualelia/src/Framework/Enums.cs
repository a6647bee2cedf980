/*
 * Enumerations of the IO configuration model that no file of the first commit declares,
 * written from their users.
 */
using System;

/// <summary>direction of a link or signal</summary>
public enum LinkDirection
{
    Primary = 0,
    Secondary = 1,
    O = 2
}

/// <summary>kind of PC interface (upper byte of a <see cref="ModuleHost"/> id)</summary>
public enum ConnectionType
{
    UnMapped = 0,
    Pcmcia = 1,
    L2B_PCI = 2,
    FOBF_PCI = 3,
    FOBD_PCI = 4,
    FOBSD_PCI = 5,
    FOBTDC_PCI = 6,
    ReflMem = 7,
    ScramNet = 8,
    Serial = 9,
    OPC = 10,
    TcpIp_Modbus = 11,
    TcpIp_S7 = 12,
    TcpIp_Sisteam = 13,
    TcpIp_TDC = 14,
    TcpIp_Vip = 15,
    TcpIp_qualeliaLogic = 16,
    TcpIp_toPda = 17,
    Virtual = 18,
    DebugItf = 19,
    Playback = 20,
    GenUdp = 21,
    GenTcp = 22,
    HPCi = 23,
    DGM200P = 24,
    Simadyn_Request = 25,
    TDC_Request = 26,
    Mmc = 27,
    OpenPcs = 28,
    PcLink = 29,
    XPact = 30,
    XPactAdv = 31,
    Anx = 32,
    CP1616 = 33,
    EGD = 34,
    EthernetIP = 35,
    Gcom = 36,
    RawEthernet = 37,
    S7Analyzer = 38,
    SimotionUDP = 39,
    ABEth = 40,
    qualeliaCaptureCAM = 41,
    qualeliaCaptureHMI = 42
}

/// <summary>the fields a signal exchanges with the settings serializer</summary>
public enum SignalType
{
    Name,
    Active,
    Unit,
    Comment1,
    Comment2,
    ScaleGain,
    ScaleOffset,
    Min,
    Max,
    X1,
    X2
}

public enum SignalAccess
{
    IO,
    DPR,
    RAM,
    Status,
    Time
}

public enum ChannelFunction
{
    Ueff1, Ueff2, Ueff3, Ieff1, Ieff2, Ieff3, Ieff4,
    SingleP, SingleQ, SingleS, SingleCos,
    StarP, StarQ, StarS, StarCos, StarQs, StarTan, StarTans, StarUEff, StarIEff,
    DeltaP, DeltaQ, DeltaS, DeltaCos, DeltaQs, DeltaTan, DeltaTans, DeltaUEff, DeltaIEff
}

public enum DpDirection
{
    In,
    Out,
    Status
}

public enum FobProcessorMode
{
    FOBF_Mode,
    FOBM_Mode,
    FOBFAST_Mode
}

public enum InterruptModeType
{
    None,
    Interrupt,
    Polling
}

public enum BrowseDisplayType
{
    DEC,
    HEX
}

public enum ModbusRegisterType
{
    HoldingRegister,
    InputRegister
}

public enum ModbusCoilType
{
    Coil,
    DiscreteInput
}

public enum Endianness
{
    LittleEndian,
    BigEndian
}

public enum DebounceFilterKind
{
    Off,
    RisingEdgeStretch,
    FallingEdgeStretch,
    Filter
}

public enum CanBaudrate
{
    BR125000 = 125000,
    BR250000 = 250000,
    BR500000 = 500000,
    BR1000000 = 1000000
}

namespace qualelia.IoConfiguration
{
    public enum FobLinkModeEnum
    {
        Auto,
        Integer,
        Real,
        S5Real
    }

    public enum FobLinkProtocolEnum
    {
        Auto,
        Mb2,
        Mb3,
        Mb5,
        Mb5Lo5,
        Mb32,
        Mb32Ils
    }
}

/// <summary>data type of an S7 operand (index into S7Tables.DataTypes; -1: none)</summary>
public enum ConnectorDataType
{
    None = -1,
    BOOL = 0,
    BYTE = 1,
    WORD = 2,
    DWORD = 3,
    INT = 4,
    DINT = 5,
    REAL = 6,
    CHAR = 7
}

/// <summary>keys of module settings exchanged with the settings serializer by name</summary>
public enum InfoValueId
{
    ScPadu3A1_00_ShowDebugSignals = 200
}
