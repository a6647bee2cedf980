/*
 * Holds a pair of strings, First and Second, set together by the constructor.
 */
#region types

internal class ConfigTemplateAccess
{
	public string First;
	public string Second;

	public ConfigTemplateAccess(string first, string second)
	{
		First = first;
		Second = second;
	}
}

#endregion
