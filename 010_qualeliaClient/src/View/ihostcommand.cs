namespace qualelia.Client.View
{
    /// <summary>
    /// The argument and return type of DoCommand depend on which command is sent.
    /// </summary>
    public enum HostCommand
    {
        Close = 1, // no param
        GetLayouts = 2,// no param --> string[]
        SwitchLayout = 3,// string
    }
    /// <summary>
    /// Sends a command to the host shell and returns its result.
    /// </summary>
    public interface IHostCommand
    {
        object DoCommand(HostCommand command, object argument);
    }
}
