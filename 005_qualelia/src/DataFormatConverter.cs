using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;

#region Data format
public class DataFormatConverter : TypeConverter
{
	NumericFormat[] choices_;
	string[] labels_;
	public DataFormatConverter()
	{
		choices_ = new NumericFormat[3];
		choices_[0] = NumericFormat.Integer;
		choices_[1] = NumericFormat.Float;
		choices_[2] = NumericFormat.S7Float;
		labels_ = new string[3];
		labels_[0] = "0 : 2x32 integers";
		labels_[1] = "1 : 2x32 floats";
		labels_[2] = "3 : 2x28 floats";
	}

	/// <summary>
	/// Returns whether this object supports a standard set of values
	/// that can be picked from a list.
	/// </summary>
	/// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides
	/// a format context.</param>
	/// <returns>true if <see cref="GetStandardValues"/> should be called to find a
	/// common set of values the object supports; otherwise, false.</returns>
	public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
	{
		return true;
	}

	/// <summary>
	/// Returns a collection of standard values for the data type this converter is designed for.
	/// </summary>
	/// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides
	/// a format context.</param>
	/// <returns>An <see cref="StandardValuesCollection"/> that holds a standard set of valid values,
	/// or <see langword="null" /> if the data type does not support a standard set of values.</returns>
	public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
	{
		return new StandardValuesCollection(this.choices_);
	}

	/// <summary>
	/// Returns whether this converter can convert an object of the given type to the type of this converter, using the specified context.
	/// </summary>
	/// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides
	/// a format context.</param>
	/// <param name="sourceType">A <see cref="Type"/> that represents the type you want to convert from.</param>
	/// <returns>true if this converter can perform the conversion; otherwise, false.</returns>
	public override bool CanConvertFrom(ITypeDescriptorContext context,
	   Type sourceType)
	{
		if (sourceType == typeof(string))
			return true;

		return base.CanConvertFrom(context, sourceType);
	}

	/// <summary>
	/// Returns whether this converter can convert the object to the specified type.
	/// </summary>
	/// <param name="destinationType">A <see cref="Type"/> that represents the type you want to convert to.</param>
	/// <returns>true if this converter can perform the conversion; otherwise, false.</returns>
	public virtual bool CanConvertToText(Type destinationType)
	{
		if (destinationType == typeof(string))
			return true;

		return CanConvertTo(destinationType);
	}

	/// <summary>
	/// Converts the given object to the type of this converter, using the specified context and culture information.
	/// </summary>
	/// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides
	/// a format context.</param>
	/// <param name="culture">The <see cref="CultureInfo"/> to use as the current culture.</param>
	/// <param name="value">The <see cref="Object"/> to convert.</param>
	/// <returns></returns>
	public override object ConvertFrom(ITypeDescriptorContext context,
	   System.Globalization.CultureInfo culture,  object value)
	{
		if (value.GetType() == typeof(string))
		{
			string sValue = (string)value;

			if (sValue.CompareTo(labels_[0]) == 0 || sValue.CompareTo(choices_[0].ToString()) == 0)
				return NumericFormat.Integer;
			if (sValue.CompareTo(labels_[1]) == 0 || sValue.CompareTo(choices_[1].ToString()) == 0)
				return NumericFormat.Float;
			if (sValue.CompareTo(labels_[2]) == 0 || sValue.CompareTo(choices_[2].ToString()) == 0)
				return NumericFormat.S7Float;

			return NumericFormat.Integer;
		}
		return base.ConvertFrom(context, culture, value);
	}
}
#endregion
