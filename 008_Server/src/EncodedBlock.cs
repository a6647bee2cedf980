/// <summary>
/// A plain holder for an encoded byte payload, its count and a scale value.
/// </summary>
internal class EncodedBlock
{
	public EncodedBlock(float scale, int count, byte[] data)
	{
		this.Scale = scale;
		this.Count = count;
		this.Data = data;
	}

	public float Scale;

	public int Count;

	public byte[] Data;
}
