using System;

namespace qualelia.Client.Data
{
    /// <summary>
    /// This allows to get the <see cref="IChannelInfo"/> with <see cref="IDataProvider.AddReferences(string[])">AddReferences</see>.
    /// </summary>
    public interface IDataProvider
    {
        /// <summary>
        /// AddReferences provides the standard method to get <see cref="IChannelInfo"/>.
        /// </summary>
        /// <param name="ids">Array of unique channel ids</param>
        /// <returns>An array of <see cref="IChannelInfo"/>.</returns>
        /// <remarks>
        /// Use this to retrieve Channel related information. If you also need the <see cref="IChannelData"> actual data of the channel</see>
        /// you will need to use the less efficient <see cref="ICommunicationObjectExtended3.GetData"/> function.
        /// <br/>
        /// Use <see cref="RemoveReferences(string[])"> RemoveReferences</see> to free the resources for the id again, when you no longer need the data
        /// because it is very inefficient to keep Channel Data loaded in the communication module.
        /// </remarks>
        IChannelInfo[] AddReferences(string[] ids);
        /// <summary>
        /// Removes references to the given ids
        /// </summary>
        /// <param name="ids">Array of unique channel ids</param>
        void RemoveReferences(string[] ids);
        /// <param name="id">Unique channel id</param>
        /// <returns>
        /// true: if the given <paramref name="id"/> is could not be found or identifies a analog channel. 
        /// false: if there exists no channel for the given <paramref name="id"/> which identifies a digital channel
        /// </returns>
        /// <remarks>
        /// Use this to check if you need to handle the data as analog or digital
        /// </remarks>
        bool IsDigital(string id);
    }
}
