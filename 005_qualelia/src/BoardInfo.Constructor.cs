/*
 * The missing half of BoardInfo: the information of one board read from the IO map. The IO map
 * is a stand-in without boards (no version record), so only the clock given by the board
 * settings is known.
 */
using System;

public partial class BoardInfo
{
    public BoardInfo(IoMap map, ModuleHost board, int boardClk)
    {
        BoardVersion = string.Empty;
        FPGAVersion = string.Empty;
        BridgeInfo = string.Empty;
        BoardClk = boardClk;
    }
}
