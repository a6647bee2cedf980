/// <summary>
/// Priorities ordered by value, from Low (0) up to Highest (3).
/// </summary>
internal enum PriorityLevel
{
	Highest = 3,
	High = 2,
	Normal = 1,
	Low = 0
}
