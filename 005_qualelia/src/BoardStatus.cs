/*
 * Holds a serializable snapshot of board counters and register values; only the two array fields
 * are allocated when an instance is built.
 */
using System;

[global::System.Serializable]
public class BoardStatus
{
	public uint blocksInDMABuffer;

	public uint[] blocksProcessedFromLink;

	public uint counterCopy;

	public uint counterZeroNoDataInDMABuffer;

	public uint[] messageTime;

	public int boardClk;

	public uint linkRateRegister;

	public uint msgCountRegister;

	public uint imageGenRegister;

	public uint rxQueueRegister;

	public uint imageSize;

	public uint imageSampleRate;

	public BoardStatus()
	{
		// Both arrays get three entries, so valid indexes are 0 to 2.
		blocksProcessedFromLink = new uint[3];
		messageTime = new uint[3];
	}
}
