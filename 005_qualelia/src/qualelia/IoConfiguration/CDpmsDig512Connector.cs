/*
 * A connector over a group of digital signals that acts as one unit. Reads take bus, slave,
 * direction and address from the first signal, and writes copy them to every signal. It also keeps
 * a byte-order flag, shown as a WORD or WORD_B type name. ImportExport sends the flag, then the
 * shared fields, then the base connector's data.
 */
using System;
using System.Reflection;

namespace qualelia.IoConfiguration
{
	[Serializable]
	[Obfuscation]
	public class CDpmsDig512Connector : CDig512Connector
	{
		protected bool bBigEndian;

		public CDpmsDig512Connector(int index, SignalBase[] digitals)
			: base(index, digitals)
		{
			// New connectors start as big-endian.
			bBigEndian = true;
		}

		public int BusNr
		{
			// The first signal stands for the whole group, so the array must not be empty.
			get { return ((DigitalSignal7)signals[0]).BusNr; }
			set 
			{
				// Each signal's own setter clamps the value, so all signals end up with the same
				// clamped value.
				foreach (DigitalSignal7 signal in signals)
					signal.BusNr = value;
			}
		}

		public int SlaveNr
		{
			get { return ((DigitalSignal7)signals[0]).SlaveNr; }
			set
			{
				foreach (DigitalSignal7 signal in signals)
					signal.SlaveNr = value;
			}
		}

		public DpDirection DPDirection
		{
			get { return ((DigitalSignal7)signals[0]).DPDirection; }
			set
			{
				foreach (DigitalSignal7 signal in signals)
					signal.DPDirection = value;
			}
		}

		public int Address
		{
			get { return ((DigitalSignal7)signals[0]).Address; }
			set
			{
				foreach (DigitalSignal7 signal in signals)
					signal.Address = value;
			}
		}

		public string RawDataTypeString
		{
			get { return bBigEndian ? "WORD_B" : "WORD"; }
			// The match is exact and case-sensitive. Any other string, including "WORD", clears
			// the flag.
			set { bBigEndian = value == "WORD_B"; }
		}

		public bool BigEndian
		{
			get { return bBigEndian; }
			set { bBigEndian = value; }
		}

		public override void ImportExport(bool bImport, SignalSerializer header)
		{
			// The byte-order flag is the first node. The order of nodes is the same for import and
			// export, so it must stay the same in both.
			header.Exchange(bImport, 131, ref bBigEndian, bBigEndian);

			int busNr = BusNr;
			int slaveNr = SlaveNr;
			int address = Address;
			int dpDir = (int)DPDirection;
			header.Exchange(bImport, 112, ref busNr, busNr, 0, 1);
			header.Exchange(bImport, 113, ref slaveNr, slaveNr, 0, 126);
			header.Exchange(bImport, 114, ref address, address, 0, 243);
			header.Exchange(bImport, 115, ref dpDir, dpDir, 0, 10);
			if (bImport)
			{
				// The imported values go back through the setters, which clamp them and spread
				// them to every signal.
				BusNr = busNr;
				SlaveNr = slaveNr;
				Address = address;
				DPDirection = (DpDirection)dpDir;
			}
			// The base connector's nodes follow this connector's own nodes.
			base.ImportExport(bImport, header);
		}
	}
}
