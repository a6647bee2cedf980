/// <summary>
/// Callback that receives a start value and an end value.
/// </summary>
public delegate void RangeChangedHandler(int start, int end);
