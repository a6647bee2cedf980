/// <summary>
/// Log levels ordered by value, from Debug (0) up to Critical (3).
/// </summary>
internal enum LogSeverity
{
	Critical = 3,
	Warning = 2,
	Info = 1,
	Debug = 0
}
