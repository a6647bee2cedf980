/*
 * The missing half of Sm128DataRequest (X-Pact request data on an SM128 board): the board
 * offsets of the placed signals and the request's signal list.
 */
using System;
using System.Text;

public partial class Sm128DataRequest
{
	/// <summary>turns the list positions TryAddSignal gave into board offsets: analog n at dword n,
	/// the digitals packed 32 to a dword behind the 64 analog dwords</summary>
	protected void RecalcOffsets()
	{
		for (int i = 0; i < this.analogList.Count; i++)
		{
			AnalogSignal7 s = this.analogList[i];
			s.offset = i * 4;
			s.RequestSignal.offset = s.offset;
		}
		for (int i = 0; i < this.digitalList.Count; i++)
		{
			DigitalSignal s = this.digitalList[i];
			s.offset = 64 * 4 + (i / 32) * 4;
			s.mask = 1 << (i % 32);
			s.RequestSignal.offset = s.offset;
			s.RequestSignal.mask = s.mask;
		}
	}

	public override void WriteSignals(StringBuilder sb)
	{
		DataRequestText.Write(sb, this);
	}
}
