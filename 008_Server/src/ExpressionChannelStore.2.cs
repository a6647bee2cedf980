using qualelia.Expressions.Data;

internal partial class ExpressionChannelStore
{
	/// <summary>
	/// The channel of a technostring section: its value is the section's text of the last
	/// technostring received (see TechnoManager.Bind), read as a number.
	/// </summary>
	public virtual IChannelData SearchTechnostring(string technostring, string section, string functionName)
	{
		PdaServer server = PdaServer.Instance;
		if (server == null || server.TechnoManager == null)
			return null;
		return new ExpressionChannelData(technostring + "." + section, server.TechnoManager.Bind(section));
	}
}
