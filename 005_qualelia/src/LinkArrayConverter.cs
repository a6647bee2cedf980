/*
 * Shows a SignalLink array as an expandable property-grid entry. The collapsed entry shows no
 * text, and each element appears as a child property wrapped in ModuleLinkProperty. Any other
 * value uses the standard expandable behaviour.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using qualelia.Utility;

public class LinkArrayConverter : ExpandableObjectConverter
{
    public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destType)
    {
        // Only the string form is emptied, so the collapsed row shows no summary text.
        if (destType == typeof(string))
            return string.Empty;
        else
            return base.ConvertTo(context, culture, value, destType);
    }

    public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
    {
        SignalLink[] vals = value as SignalLink[];      

        if (vals != null)
        {
            PropertyDescriptorCollection myPropertyCollection = new PropertyDescriptorCollection(null);
            for (int i = 0; i < vals.Length; i++)
            {
                // Child labels use the array index, so element 2 is listed as "#2" in array order.
                string s = "#" + i;
                myPropertyCollection.Add(new ModuleLinkProperty(vals[i], s));
            }
            return myPropertyCollection;
        }
        else
        {
            return base.GetProperties(context, value, attributes);
        }
    }
}
