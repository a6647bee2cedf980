/// <summary>
/// Horizontal alignment choices; Left is 0, the default value of an unset field.
/// </summary>
internal enum Alignment
{
	Right = 2,
	Center = 1,
	Left = 0
}
