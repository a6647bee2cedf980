/*
 * SettingsSerializer / SignalSerializer: carry the settings of modules and signals from one
 * object to others (multi-selection editing, templates, import/export). Writing (load=false)
 * stores a value under its key; loading (load=true) copies a stored value back, clamped to the
 * given range or length; keys not stored leave the value as it is. The text form is a
 * tab-separated key line (GetTabString) and a tab-separated value line (GetString).
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

[Serializable]
public class SettingsSerializer
{
    private readonly List<object> keys = new List<object>();
    private readonly Dictionary<object, object> values = new Dictionary<object, object>();

    public bool Has(object key)
    {
        return values.ContainsKey(Norm(key));
    }

    public void Init()
    {
        keys.Clear();
        values.Clear();
    }

    public void Clear()
    {
        Init();
    }

    // keys are numbers; enum keys count by their value
    private static object Norm(object key)
    {
        return key is Enum || key is int ? Convert.ToInt32(key, CultureInfo.InvariantCulture) : key;
    }

    private void Put(object key, object value)
    {
        key = Norm(key);
        if (!values.ContainsKey(key))
            keys.Add(key);
        values[key] = value;
    }

    private bool TryGet<T>(object key, out T value)
    {
        object v;
        value = default(T);
        if (!values.TryGetValue(Norm(key), out v))
            return false;
        if (v is T)
            value = (T)v;
        else if (typeof(T).IsEnum)
            value = (T)Enum.Parse(typeof(T), Convert.ToString(v, CultureInfo.InvariantCulture));
        else if (typeof(T) == typeof(bool) && v is string)
            value = (T)(object)(((string)v) == "1" || string.Compare((string)v, "true", true) == 0);
        else
            value = (T)Convert.ChangeType(v, typeof(T), CultureInfo.InvariantCulture);
        return true;
    }

    public void Exchange<T>(bool load, object key, ref T value, T def)
    {
        T v;
        if (!load)
            Put(key, value);
        else if (TryGet(key, out v))
            value = v;
    }

    /// <summary>a string of at most maxLength characters</summary>
    public void Exchange(bool load, object key, ref string value, string def, int maxLength)
    {
        string s;
        if (!load)
            Put(key, value ?? string.Empty);
        else if (TryGet(key, out s))
            value = s.Length > maxLength ? s.Substring(0, maxLength) : s;
    }

    /// <summary>an index into a ';'-separated list of choices</summary>
    public void Exchange(bool load, object key, ref int value, int def, string choices)
    {
        Exchange(load, key, ref value, def, 0, choices.Split(';').Length - 1);
    }

    /// <summary>a value limited to min..max</summary>
    public void Exchange<T>(bool load, object key, ref T value, T def, T min, T max) where T : IComparable
    {
        T v;
        if (!load)
        {
            Put(key, value);
            return;
        }
        if (!TryGet(key, out v))
            return;
        if (v.CompareTo(min) < 0)
            v = min;
        if (v.CompareTo(max) > 0)
            v = max;
        value = v;
    }

    /// <summary>a 16-bit value limited to min..max</summary>
    public void Exchange(bool load, object key, ref ushort value, ushort def, int min, int max)
    {
        int v = value;
        Exchange(load, key, ref v, def, min, Math.Min(max, ushort.MaxValue));
        value = (ushort)v;
    }

    // Text form ----------------------------------------------------------------
    /// <summary>the keys, tab separated</summary>
    public string GetTabString()
    {
        StringBuilder sb = new StringBuilder();
        foreach (object k in keys)
        {
            if (sb.Length > 0)
                sb.Append('\t');
            sb.Append(Convert.ToString(k, CultureInfo.InvariantCulture));
        }
        return sb.ToString();
    }

    /// <summary>the values in key order, tab separated</summary>
    public string GetString()
    {
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < keys.Count; i++)
        {
            if (i > 0)
                sb.Append('\t');
            object v = values[keys[i]];
            if (v is bool)
                v = (bool)v ? 1 : 0;
            else if (v is Enum)
                v = Convert.ToInt32(v, CultureInfo.InvariantCulture);
            sb.Append(Convert.ToString(v, CultureInfo.InvariantCulture).Replace('\t', ' '));
        }
        return sb.ToString();
    }

    /// <summary>sets the key line (values follow with SetString)</summary>
    public void SetTabString(string header)
    {
        Init();
        foreach (string k in header.Split('\t'))
        {
            int n;
            keys.Add(int.TryParse(k, NumberStyles.Integer, CultureInfo.InvariantCulture, out n) ? n : k);
        }
    }

    /// <summary>reads a value line in the order of the key line</summary>
    public void SetString(string line)
    {
        string[] parts = line.Split('\t');
        for (int i = 0; i < keys.Count && i < parts.Length; i++)
            values[keys[i]] = parts[i];
    }

    /// <summary>true when the key line holds more than the given number of leading entries</summary>
    public bool ReadHeader(int leading)
    {
        return keys.Count > leading;
    }
}

[Serializable]
public class SignalSerializer : SettingsSerializer
{
}
