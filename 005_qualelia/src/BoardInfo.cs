/*
 * Serializable data record of board properties held in public fields: version strings, FPGA type
 * and flags, bridge text and clock settings.
 */
using System;
using System.Runtime;
using System.Runtime.CompilerServices;

[Serializable]
public partial class BoardInfo
{
    public string BoardVersion;
    public string FPGAVersion;
    public int FPGAType;
    public bool IsGold;
    public bool HwKeyError;
    public bool IsPciExpress;
    public string BridgeInfo;
    public int BoardClk;
    public int BoardClkSource;
}
