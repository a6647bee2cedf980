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
		return new ExpressionChannelData(technostring + "." + section, server.TechnoManager.Bind(technostring + "." + section));
	}
}

internal partial class ExpressionChannelStore
{
	/// <summary>The channels Reset puts back at the start of the time range.</summary>
	protected IChannelIterator[] iterators = new IChannelIterator[0];
}

internal static class ExpressionChannelLookup
{
	/// <summary>The analog channel of that name in the enabled modules, or null.</summary>
	public static AnalogChannel2 FindByName(this IoConfig config, string name)
	{
		foreach (ModuleBase module in config.Modules)
		{
			AnalogChannel2 signal = module.FindSignalByName(name) as AnalogChannel2;
			if (signal != null && module.IsEnabled())
				return signal;
		}
		return null;
	}

	public static qualelia.SignalId GetId(this AnalogChannel2 signal)
	{
		return signal.DataId;
	}
}
