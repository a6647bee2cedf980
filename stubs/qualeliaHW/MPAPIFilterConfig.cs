// Stand-in for the configuration API of the network filter driver (MPAPI), which is not here:
// it keeps the filter mode the caller sets (no driver is switched).
public static class MPAPIFilterConfig
{
	private static uint filterMode;

	/// <summary>The filter mode last set.</summary>
	public static uint FilterMode
	{
		get { return filterMode; }
	}

	public static void SetFilterMode(uint mode)
	{
		filterMode = mode;
	}
}
