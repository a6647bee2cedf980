/*
 * Analog and bit signals of the raw Ethernet link whose addresses are clamped into a fixed byte
 * range. On load they read their address, scaling, data type and bit number from the signal
 * serializer, but only when tag 106 is present.
 */
using System;

[Serializable()]
public class AnalogSignal : AnalogChannel2
{
	public AnalogSignal(SignalLink link, int nr, int offset, IoDataType type) : base (link, nr, offset, type)
	{
	}

	public override int Address
	{
		get { return this.offset; }
		set 
		{ 
			// For example, if the type's increment is 4, the highest address is 1510, so 2000
			// becomes 1510 and -3 becomes 0.
			value = Math.Max(0, Math.Min(value, 1514 - SignalBase.Incr[(int)type]));
			this.offset = value;
		}
	}

	internal override void SerializeSettings(bool bLoad, SignalSerializer docSL)
	{
		string val;
		base.SerializeSettings(bLoad, docSL);

		if (!bLoad)
			return;
		// Without tag 106, the values from the base load are kept.
		if (!docSL.Has(106))
			return;

		docSL.Exchange(bLoad, 104, ref this.scaleGain, this.scaleGain, -1e+35f, 1e+35f);
		docSL.Exchange(bLoad, 105, ref this.scaleOffset, this.scaleOffset, -1e+35f, 1e+35f);
		docSL.Exchange(bLoad, 106, ref this.offset, this.offset, 0, 1514);
		val = this.RawDataTypeString;
		docSL.Exchange(bLoad, 107, ref val, val, 100);
		// Assigned back through the string property so the type is set from the loaded text.
		this.RawDataTypeString = val;
	}

}

[Serializable()]
public class DigitalSignal4 : NamedBitSignal
{
	public DigitalSignal4(SignalLink link, int nr, int offset, int bitnr) : base (link, nr, offset, bitnr)
	{
	}

	public override int Address
	{
		get { return this.offset; }
		set 
		{
			// Bit signal addresses are clamped to 0..1510.
			value = Math.Max(0, Math.Min(value, 1510));
			this.offset = value;
		}
	}

	internal override void SerializeSettings(bool bLoad, SignalSerializer docSL)
	{
		base.SerializeSettings(bLoad, docSL);

		if (!bLoad)
			return;
		if (!docSL.Has(106))
			return;

		docSL.Exchange(bLoad, 106, ref this.offset, this.offset, 0, 1514);
		docSL.Exchange(bLoad, 108, ref this.bitNr, this.bitNr, 0, 31);
		// The mask is rebuilt from the loaded bit number, so bit 3 gives mask 8.
		this.mask = 1<<this.bitNr;
	}

}
