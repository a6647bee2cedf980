/*
 * Missing members of the serial (Modbus) classes in BottomUp.cs: renumbering a serial link after
 * a link before it was removed, and reporting a slave module's changed settings.
 */
public partial class SerialLink
{
    /// <summary>the link moved to position nr of its serial port host</summary>
    public void ShiftPortNumber(int nr)
    {
        this.nr = nr;
    }
}

public partial class ModbusSlaveModule
{
    /// <summary>a setting changed: tells the configuration, once the module belongs to it</summary>
    protected void LiveChange()
    {
        if (config != null && config.Modules.Contains(this))
            NotifySubscribers();
    }
}
