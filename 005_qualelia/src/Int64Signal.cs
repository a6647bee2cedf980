/*
 * A scaled signal of Int64 type that keeps its raw 64-bit value outside serialization and reads it
 * from byte buffers.
 */
using System;
using System.Security.Permissions;
using System.Drawing.Design;
using qualelia.Utility;

[Serializable()]
public class Int64Signal : ScaledSignal
{
    /// <summary>
    /// Excluded from serialization, so a deserialized signal starts at 0.
    /// </summary>
    [NonSerializedAttribute()]
    protected long int64Value;

    public Int64Signal(SignalLink parent, int inNr)
		: base(parent, inNr)
	{
		type = IoDataType.Int64;
	}

    public long CurrentInt64
    {
        get { return int64Value; }
        set { int64Value = value; }
    }      

	public override void SetValueFromBytes( Byte[] data, int inpos)
	{
        // Reads only when eight bytes fit at inpos; otherwise the old value stays. The base always
        // runs afterwards.
        if (data.Length >= inpos + 8)
            int64Value = BitConverter.ToInt64(data, inpos);

        base.SetValueFromBytes(data, inpos);
	}
}
