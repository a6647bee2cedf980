// The rest of ModbusMaster: the poll requests its owner (ChannelSequence.Bind) registers before Start.

internal partial class ModbusMaster
{
    /// <summary>Adds a poll of registers (or coils) of a slave every cycleTime ms; memType 0 holding/coil, 1 input.</summary>
    public void AddRequest(bool isDigital, int slaveAddress, int memType, int address, int length, int cycleTime)
    {
        _requests.Add(new PollRequest(isDigital, slaveAddress, memType, address, length, cycleTime));
    }
}
