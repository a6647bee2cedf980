/*
 * Supplies the property-grid dropdown for fast modes: a fixed list of ten MessageCycleTime values
 * and a parallel array of their localized names, matched by index. ConvertTo turns a listed mode
 * into its name and ConvertFrom turns a name back into its mode, so both arrays must keep the same
 * order and length. FobFMode is not among the offered values.
 */
using System;
using System.Collections;
using System.ComponentModel;

/// <summary>
/// converter for fob fast mode dropdown
/// </summary>
public class FobFastModeConverter : TypeConverter
{
    #region constructor
    public FobFastModeConverter()
    {
        // Entry i here must correspond to texts[i], because ConvertTo and ConvertFrom both rely on
        // that pairing.
        speedModes = new ArrayList(10);
        speedModes.Add(MessageCycleTime.Msg05_50usec);
        speedModes.Add(MessageCycleTime.Msg06_100usec);
        speedModes.Add(MessageCycleTime.Msg07_200usec);
        speedModes.Add(MessageCycleTime.Msg08_400usec);
        speedModes.Add(MessageCycleTime.Msg09_800usec);
        speedModes.Add(MessageCycleTime.Msg15_100usec);
        speedModes.Add(MessageCycleTime.Msg16_200usec);
        speedModes.Add(MessageCycleTime.Msg17_400usec);
        speedModes.Add(MessageCycleTime.Msg18_800usec);
        speedModes.Add(MessageCycleTime.Msg19_1600usec);

        // Names are fetched once, when the converter is constructed, and cached in this array.
        texts = new string[10];
        texts[0] = FobFastTables.GetFastModeName(MessageCycleTime.Msg05_50usec);
        texts[1] = FobFastTables.GetFastModeName(MessageCycleTime.Msg06_100usec);
        texts[2] = FobFastTables.GetFastModeName(MessageCycleTime.Msg07_200usec);
        texts[3] = FobFastTables.GetFastModeName(MessageCycleTime.Msg08_400usec);
        texts[4] = FobFastTables.GetFastModeName(MessageCycleTime.Msg09_800usec);
        texts[5] = FobFastTables.GetFastModeName(MessageCycleTime.Msg15_100usec);
        texts[6] = FobFastTables.GetFastModeName(MessageCycleTime.Msg16_200usec);
        texts[7] = FobFastTables.GetFastModeName(MessageCycleTime.Msg17_400usec);
        texts[8] = FobFastTables.GetFastModeName(MessageCycleTime.Msg18_800usec);
        texts[9] = FobFastTables.GetFastModeName(MessageCycleTime.Msg19_1600usec);
    }
    #endregion

    /// <summary>
    /// Field initializers run before the constructor body, so these nulls are replaced there.
    /// </summary>
    private ArrayList speedModes = null;
    private string[] texts = null;

    public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
    {
        return true;
    }

    /// <summary>
    /// The standard values are the enum values themselves; their display text comes from ConvertTo.
    /// </summary>
    public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
    {
        return new StandardValuesCollection(speedModes);
    }

    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
    {
        if (sourceType == typeof(string))
            return true;
        else
            return base.CanConvertFrom(context, sourceType);
    }

    /// <summary>
    /// Separate virtual helper, not an override of CanConvertTo. For non-string targets it defers
    /// to the base CanConvertTo(Type).
    /// </summary>
    public virtual bool IsStringOrConvertible(Type destinationType)
    {
        if (destinationType == typeof(string))
            return true;
        else
            return base.CanConvertTo(destinationType);
    }

    public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
    {
        if (destinationType == typeof(string) && value != null)
        {
            // Values missing from speedModes, such as FobFMode, fall through to the base
            // conversion.
            int index = speedModes.IndexOf(value);
            if (index >= 0)
                return texts[index];
        }
        return base.ConvertTo(context, culture, value, destinationType);
    }


    public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
    {
        if (value.GetType() == typeof(string))
        {
            string valueString = (string)value;

            // Text is compared against the cached names with CompareTo equality. Text that matches
            // none yields the first mode, Msg05_50usec, rather than an error.
            for (int i = 0; i < texts.Length; i++)
            {
                if (valueString.CompareTo(texts[i]) == 0)
                    return this.speedModes[i];
            }
            return speedModes[0];
        }
        else
            return base.ConvertFrom(context, culture, value);
    }
}
