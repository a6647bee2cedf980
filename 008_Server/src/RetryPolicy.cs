/// <summary>
/// Retry policies ordered from Never (0) up to Always (3).
/// </summary>
internal enum RetryPolicy
{
	Always = 3,
	Often = 2,
	Rarely = 1,
	Never = 0
}
