/*
 * SettingsSerializer / SignalSerializer: carry the settings of modules and signals from one
 * object to others (multi-selection editing, import/export of settings). Writing (load=false)
 * stores a value under its key; loading (load=true) copies a stored value back, clamped to the
 * given range or length; keys not stored leave the value as it is.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class SettingsSerializer
{
    private readonly Dictionary<object, object> values = new Dictionary<object, object>();

    public bool Has(object key)
    {
        return values.ContainsKey(key);
    }

    public void Clear()
    {
        values.Clear();
    }

    public void Exchange<T>(bool load, object key, ref T value, T def)
    {
        if (!load)
            values[key] = value;
        else if (values.ContainsKey(key))
            value = (T)values[key];
    }

    /// <summary>a string of at most maxLength characters</summary>
    public void Exchange(bool load, object key, ref string value, string def, int maxLength)
    {
        if (!load)
            values[key] = value;
        else if (values.ContainsKey(key))
        {
            string s = (string)values[key] ?? string.Empty;
            value = s.Length > maxLength ? s.Substring(0, maxLength) : s;
        }
    }

    /// <summary>an index into a ';'-separated list of choices</summary>
    public void Exchange(bool load, object key, ref int value, int def, string choices)
    {
        int max = choices.Split(';').Length - 1;
        Exchange(load, key, ref value, def, 0, max);
    }

    /// <summary>a value limited to min..max</summary>
    public void Exchange<T>(bool load, object key, ref T value, T def, T min, T max) where T : IComparable
    {
        if (!load)
        {
            values[key] = value;
            return;
        }
        if (!values.ContainsKey(key))
            return;
        T v = (T)values[key];
        if (v.CompareTo(min) < 0)
            v = min;
        if (v.CompareTo(max) > 0)
            v = max;
        value = v;
    }

    public void a<T>(bool load, object key, ref T value, T def) { Exchange(load, key, ref value, def); }
    public void a(bool load, object key, ref string value, string def, int maxLength) { Exchange(load, key, ref value, def, maxLength); }
    public void a<T>(bool load, object key, ref T value, T def, T min, T max) where T : IComparable { Exchange(load, key, ref value, def, min, max); }
    public void b<T>(bool load, object key, ref T value, T def, T min, T max) where T : IComparable { Exchange(load, key, ref value, def, min, max); }
}

[Serializable]
public class SignalSerializer : SettingsSerializer
{
}
