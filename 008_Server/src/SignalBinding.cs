using System;
using qualelia.IoConfiguration;

internal class SignalBinding
{
	public qualelia.SignalId Signal;

	public ChannelWriter2 Data;

	public CTechnostringConfig.CTechnostringSection Section;

	public Int64 Timestamp;

	public string Label;
}
