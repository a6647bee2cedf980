/// <summary>
/// Contract for reset, start and stop, plus getting or setting a position, seek mode and offset.
/// </summary>
internal interface ITransportControl
{
	void Reset();

	long GetPosition();

	void Start();

	void Stop();

	void SetPosition(long continue_time);

	void SetMode(SeekMode mode);

	void SetOffset(long current_file_read_pos);
}
