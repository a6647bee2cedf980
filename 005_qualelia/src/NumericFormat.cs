/*
 * Three numeric format codes, converted for display by DataFormatConverter; Integer is zero and so
 * is the enum's default.
 */
using System.ComponentModel;

[TypeConverter(typeof(DataFormatConverter))]
public enum NumericFormat
{
    Float = 1,
    Integer = 0,
    S7Float = 3
}
