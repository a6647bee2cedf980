/// <summary>
/// Filter settings from NoneMode (0) through Minor and Major up to All (3).
/// </summary>
internal enum FilterMode
{
	All = 3,
	Major = 2,
	Minor = 1,
	NoneMode = 0
}
