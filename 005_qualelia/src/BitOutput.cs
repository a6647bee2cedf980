/*
 * A serializable digital signal that only passes its constructor arguments to DigitalSignal2.
 */
using System;


[Serializable()]
public class BitOutput : DigitalSignal2
{
    public BitOutput(SignalLink parent, int inNr, int outNr, int ts)
        : base(parent, inNr, outNr, ts)
	{
		
	}
}
