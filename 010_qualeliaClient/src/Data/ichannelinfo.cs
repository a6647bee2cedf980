using System;

namespace qualelia.Client.Data
{
    /// <summary>
    /// This interface allows access to
    /// * the static Channel Information defined in <see cref="IChannel"/>
    /// * Dynamic Channel Information like the data of the channel in <see cref="IChannelData"/>
    /// * Availability <see cref="Valid"/>
    /// </summary>
    public interface IChannelInfo
    {
        /// <summary>
        /// The unique id of the channel
        /// </summary>
        /// <value>A123</value>
        string Id { get; }
        /// <summary>
        /// Returns the static channel properties
        /// </summary>
        /// <value>The channel object</value>
        IChannel Channel { get; }
        /// <summary>
        /// True: if it is possible to get channel data
        ///
        /// False: if it is currently not possible to get data for this channel.
        /// In this case the Valid property is automatically set to false. Some other times
        /// the communication module might set the channel invalid so you have to check this property
        /// before each Get* call.
        /// </summary>
        /// <value>true or false</value>
        bool Valid { get; set; }
        /// <summary>
        /// The data which is currently available in the iDaq. This might grow with recording.
        /// </summary>
        /// <value>See <see cref="IChannelData"/> for all functions.</value>
        IChannelData Data { get; }
        /// <summary>
        /// Return all current data in a new ChannelData Object.
        /// </summary>
        IChannelData CloneData();
    }
}
