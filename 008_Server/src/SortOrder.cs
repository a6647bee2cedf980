/// <summary>
/// Sort orders; Unsorted is 0 and Invalid is the only negative value.
/// </summary>
internal enum SortOrder
{
	Descending = 2,
	Ascending = 1,
	Unsorted = 0,
	Invalid = -1
}
