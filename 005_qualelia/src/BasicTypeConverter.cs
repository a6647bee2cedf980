/*
 * A type converter that adds nothing to the base TypeConverter behaviour.
 */
using System.ComponentModel;

public class BasicTypeConverter : TypeConverter
{
	public BasicTypeConverter()
	{

	}
}
