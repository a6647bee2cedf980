/// <summary>
/// Seek origins; FromStart is 0, the default for an unset field.
/// </summary>
internal enum SeekMode
{
	FromEnd = 2,
	FromCurrent = 1,
	FromStart = 0
}
