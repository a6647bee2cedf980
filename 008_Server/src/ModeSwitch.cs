/*
 * Sets the archiver filter mode to one of two fixed values, chosen by the Multiple flag.
 */
using qualelia.Server.Archiver;
using System.Runtime.InteropServices;

internal class ModeSwitch
{
	public static void SetMode([MarshalAs(UnmanagedType.U1)] bool Multiple)
	{
		if (!Multiple)
		{
			MPAPIFilterConfig.SetFilterMode(2147483648);
		}
		else
		{
			MPAPIFilterConfig.SetFilterMode(2147483649);
		}
	}
}
