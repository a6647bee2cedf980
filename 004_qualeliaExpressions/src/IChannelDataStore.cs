using Data=qualelia.Expressions;
using qualelia.Utility;

namespace qualelia.Expressions
{
	/// <summary>
	/// The data store interface.
	/// </summary>
	/// <remarks>The server plugin uses the <see cref="ChannelInformation"/>. The client for the Analyzer uses the <see cref="AnalyzerChannelInformation"/>.</remarks>
	public interface IChannelDataStore
	{
		/// <summary>
		/// Searches a channel by <see cref="IChannelData.Id"/>.
		/// </summary>
		/// <param name="id">The <see cref="IChannelData.Id"/>.</param>
		/// <returns>The (<see cref="ChannelInformation"/>) enginering unit of the given channel.</returns>
        qualelia.Expressions.Data.IChannelData SearchChannel(string id);

		/// <summary>
		/// Retrieves the <see cref="DataType.Time"/> channel.
		/// </summary>
		/// <returns>The time channel.</returns>
        qualelia.Expressions.Data.IChannelData GetTimeChannel();

		/// <summary>
		/// Searches a technostring and returns a <see cref="ChannelInformation"/>
		/// </summary>
		/// <param name="technostring">the technostring to search for.</param>
		/// <param name="section">the section the technostring resides in</param>
		/// <param name="functionName">function name, used in diagnostics. May be null.</param>
		/// <returns>The <see cref="Technostring"/> channel data, or <c>null</c> if nothing was found.</returns>
        qualelia.Expressions.Data.IChannelData SearchTechnostring(string technostring, string section, string functionName);
	}
}
