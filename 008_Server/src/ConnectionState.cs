/// <summary>
/// Connection lifecycle states; Disconnected is 0, the default for an unset field.
/// </summary>
internal enum ConnectionState
{
	Connecting = 2,
	Disconnecting = 1,
	Disconnected = 0,
	Connected = 3
}
