/*
 * Plain data holder tying a signal id to its receiver, configuration section, timestamp and label.
 */
using System;
using qualelia.IoConfiguration;

internal class SignalBinding
{
	public qualelia.SignalId Signal;

	public TechnostringReceiver Data;

	public CTechnostringConfig.CTechnostringSection Section;

	public Int64 Timestamp;

	public string Label;
}
