/*
 * Returns the assembly version as three-part text, or "?" if reading fails.
 */
using System;
using System.Reflection;

public class VersionInfo
{
	public static String GetVersionText()
	{
		try
		{
			return typeof(VersionInfo).Assembly.GetName().Version.ToString(3);
		}
		catch (Exception)
		{
		}
		return "?";
	}
}
