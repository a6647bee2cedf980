namespace qualelia.Client.Data
{
    /// <summary>
    /// Read only channel properties of a channel.
    /// </summary>
    public interface IChannel
    {
        /// <summary>
        /// The unique id of the channel.
        /// <value>"A123"</value>
        /// </summary>
        string IdString { get; }
        /// <summary>
        /// The name of the channel.
        /// <value>"Current"</value>
        /// </summary>
        string Name { get; }
        /// <summary>
        /// The unit of the channel.
        /// <value>"mA"</value>
        /// </summary>
        string Unit { get; }
        /// <summary>
        /// Is the channel a digital one.
        /// <value>
        /// true: only 2 values possible, the data is discrete
        /// false: there can be infinitely many values and the data is continuous
        /// </value>
        /// </summary>
        bool Digital { get; }
        /// <summary>
        /// Is used in the <seealso cref="IGenericChannelStorage"/> for the <seealso cref="ImageList"/>
        /// providing the icons for the channels.
        /// </summary>
        int ImageIndex { get; }
        /// <summary>
        /// The distance between the datapoints.
        /// <value>
        /// 1000000: Means the distance is 1 Second. Datapoints are: 0s, 1s, 2s, 3s, etc.
        /// </value>
        /// </summary>
        int Timebase { get; }
        /// <summary>
        /// User defined string. Usage is up to the user.
        /// </summary>
        string Comment1 { get; }
        /// <summary>
        /// User defined string. Usage is up to the user.
        /// </summary>
        string Comment2 { get; }
        /// <summary>
        /// The type of the data stored in this channel.
        /// </summary>
        int DataType { get;  }
    }
}
