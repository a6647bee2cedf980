/// <summary>
/// Contract for processing a block of float samples and for setting the block size.
/// </summary>
internal interface IBlockProcessor
{
	int ProcessBlock(float[] buffer, long sibo, long nr, long enr, long timeout, double step, double start_time, double offset);

	void SetBlockSize(long continue_time);
}
