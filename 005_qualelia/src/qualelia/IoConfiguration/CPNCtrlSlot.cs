/*
 * Describes one PROFINET controller I/O slot: direction, logical address range,
 * station/slot/subslot, timing values, data offset and the current raw value. Direction, Mode and
 * Type turn flags into the text used in the slot table. CompareTo sorts inputs ahead of outputs,
 * then by address.
 */
using System;
using System.Reflection;

namespace qualelia.IoConfiguration
{
	[Serializable]
	[Obfuscation(Exclude=true)]
	public class CPNCtrlSlot : IComparable<CPNCtrlSlot>
	{
   	private uint logicalAddress;
   	/// <summary>
   	/// FindSlot matches on this flag, and Direction shows it as IN or OUT.
   	/// </summary>
   	public bool Input;
   	private uint dataLength;
   	private uint stationNr;
   	private uint slotNr;
   	private uint subslotNr;
   	public bool Irt;
   	public bool Dx;
   	private uint api;
   	private uint reductionFactor;
	   private uint phase;
	   private uint cycleTime;
	   private uint dataOffset;
	   public bool Good;
	   /// <summary>
	   /// Starts as an empty array rather than null.
	   /// </summary>
	   public byte[] Value;
		
		public CPNCtrlSlot()
		{
			Value = new byte[0];
		}

		public string Direction
		{
         get
         {
            if (Input)
               return "IN";

            return "OUT";
         }
      }

		/// <summary>
		/// Together with Length, this defines the half-open address range that FindSlot tests.
		/// </summary>
		public uint LogicalAddress
		{
			set
			{
				logicalAddress = value;
			}
			get
			{
				return logicalAddress;
			}
		}

		public uint Length
		{
			set
			{
				dataLength = value;
			}
			get
			{
				return dataLength;
			}
		}

		public uint Station
		{
			set
			{
				stationNr = value;
			}
			get
			{
				return stationNr;
			}
		}

		public uint Slot
		{
			set
			{
				slotNr = value;
			}
			get
			{
				return slotNr;
			}
		}

		public uint Subslot
		{
			set
			{
				subslotNr = value;
			}
			get
			{
				return subslotNr;
			}
		}

		/// <summary>
		/// Irt set gives "IRT top"; otherwise the text covers both RT and IRT flex.
		/// </summary>
		public string Mode
		{
         get
         {
            if (Irt)
               return "IRT top";

            return "RT / IRT flex";
         }
		}

		public string Type
		{
         get
         {
            if (Dx)
               return "DX";

            return "UNI";
         }
		}

		public uint Api
		{
			set
			{
				api = value;
			}
			get
			{
				return api;
			}
		}

		public uint Reduc
		{
			set
			{
				reductionFactor = value;
			}
			get
			{
				return reductionFactor;
			}
		}

		public uint Phase
		{
			set
			{
				phase = value;
			}
			get
			{
				return phase;
			}
		}

		public uint CycleTime
		{
			set
			{
				cycleTime = value;
			}
			get
			{
				return cycleTime;
			}
		}

		public uint Offset
		{
			set
			{
				dataOffset = value;
			}
			get
			{
				return dataOffset;
			}
		}

		/// <summary>
		/// Inputs sort before outputs, and slots of the same direction sort by logical address.
		/// </summary>
		public virtual int CompareTo(CPNCtrlSlot slot)
		{
         if (Input != slot.Input)
         {
            if (Input)
               return -1;

            return 1;
         }

         // The subtraction is done in uint and then cast to int. For example, 16 minus 8 gives 8,
         // while 8 minus 16 wraps to 4294967288, which becomes -8 as an int.
         return (int) (logicalAddress - slot.logicalAddress);
		}
	}
}
