/// <summary>
/// Outcome of a connection attempt; Failed is 0 and TimedOut is the only negative value.
/// </summary>
internal enum ConnectionResult
{
	Succeeded = 2,
	Pending = 1,
	Failed = 0,
	TimedOut = -1
}
