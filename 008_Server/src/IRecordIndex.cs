/*
 * Contract for storing start and end times, counts and axis ranges per scope name, and for
 * removing an entry.
 */
using System;

internal interface IRecordIndex
{
	void SetStartTime(string scopename, long nrChannels, DateTime dt);

	void SetEndTime(string scopename, long nrChannels, DateTime dt);

	void RemoveEntry(string scopename, long nrChannels);

	void SetCount(string scopename, int channelNr);

	void SetRange(string scopename, int channelNr, int xAxisdim, int xMeasScaling);
}
