/*
 * Lists the four ByteSwapMode values as a property-grid drop-down and turns localized display
 * names back into those values. The types list and the strNames array are parallel, so index i of
 * one matches index i of the other. Parsing accepts only localized names, not enum member names.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Globalization;


public class SwapModeConverter : TypeConverter{
    private ArrayList types;
    private string[] strNames;

    public SwapModeConverter()
	{
        types = new ArrayList();
        types.Add(ByteSwapMode.NoSwap);
        types.Add(ByteSwapMode.SwapOnDatatype);
        types.Add(ByteSwapMode.Swap16Bit);
        types.Add(ByteSwapMode.Swap8Bit);
        // Must keep the same length and order as types, because ConvertFrom returns types[i] for a
        // match at strNames[i].
        strNames = new string[4];
        strNames[0] = Localizer.GetString("NoSwap");
        strNames[1] = Localizer.GetString("SwapOnDatatype");
        strNames[2] = Localizer.GetString("Swap16Bit");
        strNames[3] = Localizer.GetString("Swap8Bit");
    }

    public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
    {
        return true;
    }

    public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
    {
        return new TypeConverter.StandardValuesCollection(types);
    }

    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
    {
        if (sourceType == typeof(string))
            return true;
        return base.CanConvertFrom(context, sourceType);
    }

    public virtual bool SupportsConversionTo(Type t)
    {
        if (t == typeof(string))
            return true;
        return CanConvertTo(t);
    }

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
        if (value.GetType() == typeof(string))
        {
            string enumvalue = (string)value;
            // Matching uses string.CompareTo, which compares under the current culture.
            for (int i = 0; i < strNames.Length; i++)
                if (enumvalue.CompareTo(strNames[i]) == 0)
                    return types[i];
            // Unmatched strings, including plain enum names, fall back to NoSwap.
            return types[0];
        }
        return base.ConvertFrom(context, culture, value);
    }
}
