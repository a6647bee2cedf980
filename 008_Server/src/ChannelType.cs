/// <summary>
/// Channel kinds; UnknownType is 0, so an unset field reads as unknown.
/// </summary>
internal enum ChannelType
{
	Analog = 2,
	Digital = 1,
	UnknownType = 0,
	Counter = 3
}
