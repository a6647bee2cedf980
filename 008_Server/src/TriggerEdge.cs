/// <summary>
/// Trigger edges; None is 0, Falling is negative and Both is 2.
/// </summary>
internal enum TriggerEdge
{
	Both = 2,
	Rising = 1,
	None = 0,
	Falling = -1
}
