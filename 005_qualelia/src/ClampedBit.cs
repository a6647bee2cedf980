/*
 * A digital signal whose bit number setter keeps the bit within one byte.
 */
using System;


[Serializable()]
public class ClampedBit : DigitalSignal2
{
    public ClampedBit(SignalLink parent, int inNr, int outNr, int ts)
        : base(parent, inNr, outNr, ts)
	{
		
	}

    public override int BitNr
    {
        set
        {
            // Out-of-range values are clamped to 0..7, so 9 becomes bit 7 with mask 0x80 and -3
            // becomes bit 0 with mask 1.
            value = Math.Max(0, Math.Min(7, value));
            bitNr = value;
            mask = 1 << value;
        }
    }       
}
