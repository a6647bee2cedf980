/*
 * Holds a snapshot of one controller: status text, name, firmware version, diagnostic counters and
 * its I/O slots. FindSlot looks up which slot covers a logical address for one direction.
 * FormatSlotTable renders all slots as a fixed-width text table. Clone goes through the private
 * copy constructor.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;

using qualelia.IoConfiguration;


[Serializable]
public class ControllerInfo
{
	public string Status;
	public string ControllerName;
	public List<CPNCtrlSlot> Slots;
	public DiagnosticCounters Diag;
	public int FwVersion;

   /// <summary>
   /// The copy gets its own list, but it holds the same CPNCtrlSlot objects and the same
   /// DiagnosticCounters instance. A change made to a slot through the clone is therefore also seen
   /// by the original.
   /// </summary>
   private ControllerInfo(ControllerInfo other)
   {
      Status = other.Status;
      ControllerName = other.ControllerName;
      Slots = new List<CPNCtrlSlot>(other.Slots.Count);
      Slots.AddRange(other.Slots);
      Diag = other.Diag;
      FwVersion = other.FwVersion;
   }

   public unsafe ControllerInfo()
   {
      Status = "";
      ControllerName = "";
      // A null buffer leaves every counter at zero and only allocates the three-element
      // IRTCopyTime array.
      Diag = new DiagnosticCounters(null);
      Slots = new List<CPNCtrlSlot>();
   }
		
	/// <summary>
	/// Scans the slots in list order and returns the first one of the requested direction whose
	/// half-open range [LogicalAddress, LogicalAddress + Length) holds the address. For example, a
	/// slot at 100 with length 8 matches 100 to 107 but not 108. A slot of length 0 never matches,
	/// and null comes back when nothing fits.
	/// </summary>
	public CPNCtrlSlot FindSlot(uint address, [MarshalAs(UnmanagedType.U1)] bool input)
	{
      foreach (CPNCtrlSlot slot in Slots)
      {
         if (slot.Input != input) continue;
         if (address >= slot.LogicalAddress && address < slot.LogicalAddress + slot.Length)
            return slot;
      }

      return null;
   }

	public string FormatSlotTable()
	{
		StringBuilder table = new StringBuilder();
		// The column titles line up with the alignment widths used in the row format below.
		table.Append("I/O  Address  DataLength  DataOffset  RT/IRT  ComType  Api  ReductionFactor  Phase  CycleTime  StatNo  Slot  Subslot\r\n");
      foreach (CPNCtrlSlot slot in Slots)
      {
         object[] values = new object[13];
         values[0] = slot.Direction;
         values[1] = slot.LogicalAddress;
         values[2] = slot.Length;
         // Offset is pre-rendered as eight hex digits, and the row format adds the "0x" prefix in
         // front of it.
         values[3] = slot.Offset.ToString("X8");
         values[4] = slot.Mode;
         values[5] = slot.Type;
         values[6] = slot.Api;
         values[7] = slot.Reduc;
         values[8] = slot.Phase;
         values[9] = slot.CycleTime;
         values[10] = slot.Station;
         values[11] = slot.Slot;
         values[12] = slot.Subslot;
         // Negative widths left-align each value. A value wider than its field pushes the rest of
         // the row to the right rather than being cut.
         table.AppendFormat("{0,-3}  {1,-7}  {2,-10}  0x{3,-8}  {4,-6}  {5,-7}  {6,-3}  {7,-15}  {8,-5}  {9,-9}  {10,-6}  {11,-4}  {12,-7}\r\n", values);
      }
		
		return table.ToString();
	}


   public ControllerInfo Clone()
   {
      return new ControllerInfo(this);
   }
}
