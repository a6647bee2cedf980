/*
 * Reads and writes typed settings under the current user's registry, with one subkey per section
 * below the base key. Integers, booleans and colours are stored as DWORD values. Doubles, fonts,
 * sizes and strings are stored as strings, with numbers written in the invariant culture. Each
 * reader returns the caller's default when the value is missing or the key cannot be read, and the
 * numeric, colour, font and size readers also do so when the stored value does not fit.
 */
using System;
using System.Drawing;
using System.Globalization;
using Microsoft.Win32;

namespace qualelia.View.Utility
{
    /// <summary>
    /// Keeps a view's preferences in the current user's registry below the key given to the
    /// constructor; each section is a subkey (an empty section is the key itself).
    /// </summary>
    public class Profiler
    {
        private readonly string registryKey;

        public Profiler(string registryKey)
        {
            this.registryKey = registryKey;
        }

        private string KeyName(string section)
        {
            // With base key "A\B", section "Colors" maps to "A\B\Colors"; a null or empty section
            // uses the base key itself.
            return string.IsNullOrEmpty(section) ? registryKey : registryKey + "\\" + section;
        }

        private object ReadValue(string section, string key)
        {
            try
            {
                using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(KeyName(section)))
                {
                    // A missing key gives null, as does a missing value, and every reader turns
                    // null into its default.
                    return rk == null ? null : rk.GetValue(key);
                }
            }
            catch (System.Security.SecurityException)
            {
                return null;
            }
        }

        private void WriteValue(string section, string key, object value, RegistryValueKind kind)
        {
            // CreateSubKey opens the key if it exists and creates any missing levels; write
            // failures are not caught here.
            using (RegistryKey rk = Registry.CurrentUser.CreateSubKey(KeyName(section)))
            {
                rk.SetValue(key, value, kind);
            }
        }

        public int ReadProfileInt(string section, string key, int defaultValue)
        {
            object value = ReadValue(section, key);
            // A DWORD comes back as an int. Any other stored type gets a second chance by parsing
            // its text, so a string "42" reads as 42.
            if (value is int)
                return (int)value;
            int result;
            if (value != null && int.TryParse(value.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
                return result;
            return defaultValue;
        }

        public void WriteProfileInt(string section, string key, int value)
        {
            WriteValue(section, key, value, RegistryValueKind.DWord);
        }

        public bool ReadProfileBool(string section, string key, bool defaultValue)
        {
            return ReadProfileInt(section, key, defaultValue ? 1 : 0) != 0;
        }

        public void WriteProfileBool(string section, string key, bool value)
        {
            WriteProfileInt(section, key, value ? 1 : 0);
        }

        public double ReadProfileDouble(string section, string key, double defaultValue)
        {
            object value = ReadValue(section, key);
            double result;
            if (value != null && double.TryParse(value.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out result))
                return result;
            return defaultValue;
        }

        public void WriteProfileDouble(string section, string key, double value)
        {
            // The round-trip "R" format with the invariant culture lets the text parse back to the
            // same double whatever the user's decimal separator.
            WriteValue(section, key, value.ToString("R", CultureInfo.InvariantCulture), RegistryValueKind.String);
        }

        public string ReadProfileString(string section, string key, string defaultValue)
        {
            object value = ReadValue(section, key);
            return value == null ? defaultValue : value.ToString();
        }

        public void WriteProfileString(string section, string key, string value)
        {
            WriteValue(section, key, value ?? "", RegistryValueKind.String);
        }

        public Color ReadProfileColor(string section, string key, Color defaultValue)
        {
            object value = ReadValue(section, key);
            // Only a DWORD holds a colour. The stored ARGB int includes alpha, so transparency
            // survives the round trip.
            if (value is int)
                return Color.FromArgb((int)value);
            return defaultValue;
        }

        public void WriteProfileColor(string section, string key, Color value)
        {
            WriteValue(section, key, value.ToArgb(), RegistryValueKind.DWord);
        }

        public Font ReadProfileFont(string section, string key, Font defaultValue)
        {
            string text = ReadProfileString(section, key, null);
            if (string.IsNullOrEmpty(text))
                return defaultValue;
            // The value is stored as "family;size;style", for example "Arial;9.75;1" for bold
            // 9.75-point Arial. The Font constructor used below takes the size in points.
            string[] parts = text.Split(';');
            float size;
            int style;
            if (parts.Length < 3
                || !float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out size)
                || !int.TryParse(parts[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out style))
                return defaultValue;
            // The Font constructor throws ArgumentException for values such as a size of zero,
            // which also falls back to the default.
            try
            {
                return new Font(parts[0], size, (FontStyle)style);
            }
            catch (ArgumentException)
            {
                return defaultValue;
            }
        }

        public void WriteProfileFont(string section, string key, Font value)
        {
            if (value == null)
                return;
            WriteProfileString(section, key, value.FontFamily.Name + ";" + value.SizeInPoints.ToString("R", CultureInfo.InvariantCulture) + ";" + (int)value.Style);
        }

        public Size ReadProfileSize(string section, string key, Size defaultValue)
        {
            string text = ReadProfileString(section, key, null);
            if (string.IsNullOrEmpty(text))
                return defaultValue;
            string[] parts = text.Split(';');
            int w, h;
            // Exactly two parts are required, so "640;480" gives 640 by 480, while "640" or
            // "640;480;1" gives the default.
            if (parts.Length == 2
                && int.TryParse(parts[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out w)
                && int.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out h))
                return new Size(w, h);
            return defaultValue;
        }

        public void WriteProfileSize(string section, string key, Size value)
        {
            WriteProfileString(section, key, value.Width.ToString(CultureInfo.InvariantCulture) + ";" + value.Height.ToString(CultureInfo.InvariantCulture));
        }
    }
}
