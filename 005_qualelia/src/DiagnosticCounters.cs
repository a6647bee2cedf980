/*
 * Decodes diagnostic counters from a raw unmanaged buffer at fixed byte offsets. A null pointer
 * yields all-zero values.
 */
using System;

[Serializable]
public class DiagnosticCounters
{
	public uint CounterRTInterrupt;
	public uint CounterIRTInterrupt;
	public uint CounterOPFault;
	public uint CounterStartOP;
	public uint CounterNewCycle;
	public double[] IRTCopyTime;
	public bool DmaUsed;
		
	public unsafe DiagnosticCounters(void* buffer)
	{
		IRTCopyTime = new double[3];
		if (buffer == null)
			return;

		byte* data = (byte*) buffer;
		CounterRTInterrupt = *(uint*) data;
		CounterIRTInterrupt = *(uint*) (data + 4);
		CounterStartOP = *(uint*) (data + 12);
		CounterOPFault = *(uint*) (data + 8);
		CounterNewCycle = *(uint*) (data + 16);

      // The 64-bit count at offset 60 is the divisor for the three 32-bit values at offsets 20, 24
      // and 28. For example, a raw 500 with a divisor of 1000000 gives 0.0005. A divisor of zero
      // or less leaves all three at 0.
      double frequency = *(long*) (data + 60);
		if (frequency > 0.0)
		{
			for (int i = 0; i < IRTCopyTime.Length; ++i)
				IRTCopyTime[i] = *(uint*) (data + 20 + i * 4) / frequency;
		}

      DmaUsed = data[68] == 1;
	}
}
