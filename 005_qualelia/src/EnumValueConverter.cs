/*
 * Offers the values of an enum as a property-grid drop-down and turns display strings back into
 * enum values. Display names come from Localizer as one semicolon-separated string and are matched
 * by index to the values array. If the name count differs from the value count, the enum's own
 * names are used instead.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Globalization;


public class EnumValueConverter<T>:TypeConverter where T:Enum
{
	private T[] values;
	private string[] Name;
	public EnumValueConverter()
	{
		values = (T[])Enum.GetValues(typeof(T));
		string names = Localizer.GetString(typeof(T).Name);
		Name=names.Split(new char[]{';'});
		// For example, "Red;Green" for a three-member enum gives two names, so all three plain
		// enum names replace them.
		if(values.Length!=Name.Length)
		{
			Name=Enum.GetNames(typeof(T));
		}
	}
	/// <summary>
	/// Lets callers list a subset or custom order of values, with a Localizer key for their names.
	/// </summary>
	public EnumValueConverter(T[]  values, string names)
	{
		this.values=values;
		names = Localizer.GetString(names);
		Name = names.Split(new char[]{';'});
		if(values.Length!=Name.Length)
		{
			Name=Array.ConvertAll(values, v => v.ToString());
		}
	}
	public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
	{
		return true;
	}

	public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
	{
		TypeConverter.StandardValuesCollection svc= new TypeConverter.StandardValuesCollection(values);
		return svc;
	}

	public override bool CanConvertFrom(ITypeDescriptorContext context, Type t)
	{
		if(t == typeof (string))
			return true;
		return base.CanConvertFrom (context, t);	
	}

	public virtual bool SupportsConversionTo(Type t)
	{
		if(t == typeof (string))
			return true;
		return CanConvertTo (t);	
	}

	public override object ConvertFrom(ITypeDescriptorContext context,
		CultureInfo culture, object value)
	{
		if (value.GetType() == typeof(string)) 
		{
			string enumvalue=(string)value;
			// Localized display names are tried first and plain enum names second. The comparison
			// uses string.CompareTo, which follows the current culture.
			for(int i=0;i<Name.Length;i++)
				if(enumvalue.CompareTo(Name[i])==0)
					return values[i];			
			for(int i=0;i<values.Length;i++)
				if(enumvalue.CompareTo(values[i].ToString())==0)
					return values[i];
			// A string that matches neither list falls back to the first listed value.
			return values[0];
		}
		return base.ConvertFrom(context, culture, value);	
	}
}
