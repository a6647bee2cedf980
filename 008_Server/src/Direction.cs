/// <summary>
/// Four direction values; Decreasing is 0, so it is the default of an unset field.
/// </summary>
internal enum Direction
{
	Forward = 2,
	Backward = 3,
	Increasing = 1,
	Decreasing = 0
}
