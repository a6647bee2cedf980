/*
 * Pairs a driver entry with its PCI details so that boards sort by interrupt level, highest first.
 */
using System;
using PciInfo = qualelia.Driver.PciInfo;
using InterfaceEntry = InterfaceNode;

internal class BoardInterrupt : IComparable<BoardInterrupt>
{
    public InterfaceEntry Driver;
    public PciInfo PciDetails;

    public BoardInterrupt(InterfaceEntry driver, PciInfo pciDetails)
    {
        Driver = driver;
        PciDetails = pciDetails;
    }

    public virtual int CompareTo(BoardInterrupt info)
    {
        // Example: for levels 5 and 9, the level-5 board gets 9 - 5 = 4 and sorts after the
        // level-9 board.
        return info.PciDetails.IrqLevel - PciDetails.IrqLevel;
    }
}
