/// <summary>
/// Valve states; Closed is 0 and Faulted is the only negative value.
/// </summary>
internal enum ValveState
{
	Open = 2,
	Opening = 1,
	Closed = 0,
	Faulted = -1
}
