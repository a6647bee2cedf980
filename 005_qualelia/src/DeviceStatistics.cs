/*
 * Serializable record of one device's counters and cycle times; the constructor sets only Name,
 * other fields start at zero.
 */
using System;

[Serializable]
public class DeviceStatistics
{
    public DeviceStatistics(string name)
    {
        this.Name = name;
    }

    public int DeviceNr;

    public string Name;

    public uint ReadErrors;

    public int ActCycle;

    public int AvgCycle;

    public int MinCycle;

    public int MaxCycle;
}
