/*
 * Carries the board, file name and the two offsets that LoadFromJob applies after a successful
 * firmware load.
 */
using System;

[Serializable]
public class FirmwareJob
{
   public int BoardIndex;
   public string FileName;
   public int StatusOffset;
   public int ControlOffset;

	public FirmwareJob(int boardIndex, string fileName, int statusOffset, int controlOffset)
	{
		BoardIndex = boardIndex;
		FileName = fileName;
		StatusOffset = statusOffset;
		ControlOffset = controlOffset;
	}
}
