/// <summary>
/// Frame kinds; Empty is 0, so an unset field reads as Empty.
/// </summary>
internal enum FrameKind
{
	Data = 4,
	Ack = 3,
	Nack = 2,
	Ping = 1,
	Empty = 0
}
