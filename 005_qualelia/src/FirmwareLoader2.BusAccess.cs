/*
 * The missing half of FirmwareLoader2 (FOB-D/PLX boards on the PADU/PCI bus): the bus accesses
 * through the board's driver handle. The boards and the driver are a device not present here:
 * the handle stand-in `BoardHandle` is the board's mapped memory window, and the accesses read and write it.
 */
using System;
using System.Text;

/// <summary>stand-in of the driver handle of a board: its mapped memory window</summary>
public unsafe struct BoardHandle
{
    public byte* Memory;
    public int Length;
}

public partial class FirmwareLoader2
{
    /// <summary>the firmware record (zero-terminated text of up to 128 bytes) at the address</summary>
    protected unsafe string ReadFirmwareString(BoardHandle* pHandle, int address)
    {
        StringBuilder sb = new StringBuilder();
        for (int i = address; i >= 0 && i < pHandle->Length && i < address + 128 && pHandle->Memory[i] != 0; i++)
            sb.Append((char)pHandle->Memory[i]);
        return sb.ToString();
    }

    /// <summary>the flag byte at the address (alternate bus)</summary>
    protected unsafe bool ReadBoolOnAlternateBus(void* pADmxHandle, int address)
    {
        return ReadBoolOnMainBus(pADmxHandle, address);
    }

    /// <summary>the flag byte at the address</summary>
    protected unsafe bool ReadBoolOnMainBus(void* pADmxHandle, int address)
    {
        BoardHandle* pHandle = (BoardHandle*)pADmxHandle;
        return address >= 0 && address < pHandle->Length && pHandle->Memory[address] != 0;
    }

    /// <summary>writes count bytes of values from offset to the address (alternate bus)</summary>
    protected unsafe int TransferBytesOnAlternateBus(void* pADmxHandle, int address, byte[] values, int offset, int count)
    {
        return TransferBytesOnMainBus(pADmxHandle, address, values, offset, count);
    }

    /// <summary>writes count bytes of values from offset to the address; the number written</summary>
    protected unsafe int TransferBytesOnMainBus(void* pADmxHandle, int address, byte[] values, int offset, int count)
    {
        BoardHandle* pHandle = (BoardHandle*)pADmxHandle;
        int n = 0;
        for (; n < count && address + n >= 0 && address + n < pHandle->Length; n++)
            pHandle->Memory[address + n] = values[offset + n];
        return n;
    }

    /// <summary>reads the chunk's data from its offset (alternate bus)</summary>
    protected unsafe bool ReadBlockOnAlternateBus(void* pADmxHandle, FirmwareChunk pdPart)
    {
        return ReadBlockOnMainBus(pADmxHandle, pdPart);
    }

    /// <summary>reads the chunk's data from its offset; false when it lies outside the window</summary>
    protected unsafe bool ReadBlockOnMainBus(void* pADmxHandle, FirmwareChunk pdPart)
    {
        BoardHandle* pHandle = (BoardHandle*)pADmxHandle;
        if (pdPart.Offset < 0 || pdPart.Offset + pdPart.Length > pHandle->Length)
            return false;
        for (int i = 0; i < pdPart.Length; i++)
            pdPart.Data[i] = pHandle->Memory[pdPart.Offset + i];
        return true;
    }
}
