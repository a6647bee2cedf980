namespace qualelia.Client.Data
{
    /// <summary>
    /// This allows to get the Channel* information about channels. It can only
    /// get information if the Channels are reachable. That means they came from SP before and are not a XL file or only defined in the ViewData.
    /// </summary>
    public interface IChannelPropertiesProvider
    {
        /// <returns>All static Channel information for the given <paramref name="id"/>.</returns>
        IChannel GetChannel(string id);
    }
}
