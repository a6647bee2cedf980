/*
 * Digital signal whose address lives in its own relOffset field instead of the inherited offset;
 * because Address is virtual, the base constructor's assignment also lands there. Its binary
 * record adds, after the base data, the offset under 101, the bit under 103 and an empty string
 * under 102.
 */
using System;
using qualelia;

[Serializable]
public class DigitalSignal2 : BitSignal
{
	//Address of the signal, usually something like DB5.DBW4 (hard configuration) reprsented as offset 4
	protected int relOffset;

	//constructor
	public DigitalSignal2(SignalLink parent, int index, int address_, int bit)
		: base(parent, index, address_, bit)

	{
	}

    public DigitalSignal2(SignalLink parent, int index)
        : base(parent, index)
    {
    }

     #region access properties

    public override int Address
    {
        get { return relOffset; }
        set
        {
            //do not check more
            if (value < 0) value = 0;
            this.relOffset = value;
        }
    }

    public override int BitNr
    {
        get { return this.bitNr; }
    }

    #endregion

     //serialization
    internal override void SerializeSettings(bool read, SignalSerializer bs)
    {
        //by default serialize base first, then our own
        base.SerializeSettings(read, bs);

        //address as offset
        bs.Exchange(read, 101, ref this.relOffset, this.relOffset, 0, Int32.MaxValue);

        //bit as int
        bs.Exchange(read, 103, ref this.bitNr, this.bitNr, 0, 31);
        // Passes the bit through the inherited BitNr setter, since this override only supplies the
        // getter.
        this.BitNr = this.bitNr;

        //empty string
        string empty = string.Empty;
        bs.Exchange(read, 102, ref empty, empty, 100);
    }
}
