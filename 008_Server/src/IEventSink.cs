/// <summary>
/// Receiver notified with a time value and a sample buffer.
/// </summary>
internal interface IEventSink
{
	void Notify(long temp_global_time, SampleBuffer g_bits);
}
