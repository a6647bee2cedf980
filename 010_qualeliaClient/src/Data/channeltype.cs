namespace qualelia.Client.Data
{
    public enum ChannelType
    {
        /// <summary>
        /// Zero is reserved for ids that do not resolve to a channel type.
        /// </summary>
        InvalidId = 0,
        Analog = 1,
        Digital = 2,
        Text = 3,
        Vector = 4,
        Camera = 5,
    }
}
