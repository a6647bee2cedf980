/// <summary>
/// Display detail levels ordered by value, from Hidden (0) up to Detailed (2).
/// </summary>
internal enum DisplayMode
{
	Detailed = 2,
	Compact = 1,
	Hidden = 0
}
