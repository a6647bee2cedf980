/*
 * Derives from TypeConverter without overriding anything, so it behaves as the base converter.
 */
using System.ComponentModel;

public class PactTypeConverter : System.ComponentModel.TypeConverter
{
	public PactTypeConverter()
	{
	}
}
