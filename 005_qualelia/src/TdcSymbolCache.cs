/// <summary>
/// Lazily created process-wide cache of TDC symbols that takes its symbol path from configuration;
/// its Load override loads the CPUs and always reports no change.
/// </summary>
[System.Reflection.Obfuscation(Exclude=true)]
public class TdcSymbolCache : ConfigBase
{
	protected static TdcSymbolCache current;

	public static TdcSymbolCache Instance
	{
		get
		{
			if(current == null)
				current = new TdcSymbolCache();
			return current;
		}
	}

	protected TdcSymbolCache()
	{
		localSymbolPath = ConfigLoader.GetSymbolPath("TDC");
	}

	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	protected override bool Load()
	{
        LoadCpus();
		return false;
	}
}
