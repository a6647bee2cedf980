/*
 * The rest of LinkContainer (the fast link of a Fox32 module holding sub modules at addresses
 * 0x40 | group << 3 | nr): placing a sub module at an address and the link record of the FOB
 * board (a device: the FOBF-PCI block of the IO-map stand-in).
 */
using System;
using System.Runtime.InteropServices;

public partial class LinkContainer
{
    /// <summary>number of addresses a sub module of the type takes (as GetCompatibleModules offers them)</summary>
    private static int GetWidth(DeviceType type)
    {
        switch (type)
        {
            case DeviceType.Padu16: return 2;
            case DeviceType.Padu32: return 4;
            case DeviceType.Sm64:
            case DeviceType.Sm64_SD16:
            case DeviceType.DDCSM:
            case DeviceType.DPM64:
            case DeviceType.SM128:
            case DeviceType.Simolink: return 8;
            default: return 1;
        }
    }

    /// <summary>can the sub module's link take the address</summary>
    protected bool CanPlaceAt(SignalLink link, int address)
    {
        DeviceType[] types = GetCompatibleModules(address);
        return types != null && link.module != null && Array.IndexOf(types, link.module.Type) >= 0;
    }

    /// <summary>places the sub module's link at the address; error text in error when it does not fit</summary>
    protected bool TryPlaceAt(SignalLink link, int address, ref string error)
    {
        if (!CanPlaceAt(link, address))
        {
            error = Localizer.GetString("ErrTooManyModules");
            return false;
        }
        int first = GetMaskedIndex(address);
        for (int i = 0; i < GetWidth(link.module.Type); i++)
            bitmask[first + i] = true;
        link.Attach(this.link, address);
        subModules.Add(link);
        return true;
    }

    /// <summary>the link byte of a board: bit 7 set: protocol fixed, bits 0-1: 0 = MB2, else MB3</summary>
    private static unsafe void* GetLinkByte(ModuleHost board)
    {
        if (board == null)
            return null;
        return (byte*)Module1.OntGetFobfPciManual() + 0x400 + (board.Instance & 0xFF);
    }
}

/// <summary>the link byte of a FOB board (see LinkContainer.GetLinkByte)</summary>
[StructLayout(LayoutKind.Sequential, Size = 1)]
public struct FobLinkByte
{
}
