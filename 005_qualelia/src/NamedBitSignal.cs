/*
 * A bit signal that can carry a name given at construction.
 */
using System;
using System.Security.Permissions;

[Serializable()]
public class NamedBitSignal : BitSignal
{
	public NamedBitSignal(SignalLink parent, int inNr, int outNr, int ts, string name)
		: base(parent, inNr, outNr, ts)
	{
		this.name = name;
	}

    public NamedBitSignal(SignalLink parent, int inNr, int outNr, int ts)
        : base(parent, inNr, outNr, ts)
    {

    }

    /// <summary>
    /// Only the getter is overridden, and it returns the stored bit number unchanged. The setter
    /// stays inherited from the base property.
    /// </summary>
    public override int BitNr
    {
        get
        {
            return bitNr;
        }
    }
}
