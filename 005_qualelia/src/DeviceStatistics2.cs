/*
 * Serializable record of one device's number, name, read-error count and cycle and update times;
 * the constructor sets only the name.
 */
using System;
using qualelia.Utility;

[Serializable]
public class DeviceStatistics2
{
    public int DeviceNr;
    public string Name;
    public UInt32 ReadErrors;
    public int ActCycle;
    public int AvgCycle;
    public int MinCycle;
    public int MaxCycle;
    public int UpdateTime;

    public DeviceStatistics2(string name)
    {
        Name = name;
    }
}
