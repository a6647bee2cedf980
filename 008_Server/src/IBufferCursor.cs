/// <summary>
/// Contract for moving a position, marking begin and end, rewinding and committing.
/// </summary>
internal interface IBufferCursor
{
	void MoveTo(long d);

	void Rewind();

	void SetBegin(long d);

	void SetEnd(long d);

	void Commit();
}
