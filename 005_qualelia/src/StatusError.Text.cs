/*
 * The missing half of StatusError: the text of a driver status code.
 */
public partial class StatusError
{
	public static string GetErrorText(uint code)
	{
		return Localizer.GetString("DriverStatus", code.ToString("X8"));
	}
}
