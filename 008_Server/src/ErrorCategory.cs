/// <summary>
/// Error severities ordered by value, from NoError (0) up to Fatal (5).
/// </summary>
internal enum ErrorCategory
{
	Fatal = 5,
	Error = 4,
	Warning = 3,
	Notice = 2,
	Information = 1,
	NoError = 0
}
