/// <summary>
/// Adds no behaviour and passes every constructor argument to CombinedCursor.
/// </summary>
internal class SimpleCombinedCursor : CombinedCursor
{
	public SimpleCombinedCursor(CursorBase first, ILimitRange second, float origin, float interval) : base(first, second, origin, interval)
	{
	}
}
