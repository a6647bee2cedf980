/// <summary>
/// Transport control extended with Open and Close.
/// </summary>
internal interface IDeviceSession : ITransportControl
{
	void Open();

	void Close();
}
