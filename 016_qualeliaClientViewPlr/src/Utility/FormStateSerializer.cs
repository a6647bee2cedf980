/*
 * Keeps the position, size and window state of a tool window in one string, so the designer can
 * store the toolbox window in the layout, and tells whether a top-level window is minimized.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace qualelia.Client.View.Plr.Utility
{
    internal static class FormStateSerializer
    {
        [DllImport("user32", EntryPoint = "IsIconic")]
        private static extern bool IsIconic(IntPtr hwnd);

        public static bool IsWindowMinimized(IntPtr hwnd)
        {
            return IsIconic(hwnd);
        }

        /// <summary>
        /// "x;y;width;height;state" with the normal bounds of the form.
        /// </summary>
        public static string SaveSettingsToString(Form form)
        {
            Rectangle r = form.WindowState == FormWindowState.Normal ? form.Bounds : form.RestoreBounds;
            return string.Format(CultureInfo.InvariantCulture, "{0};{1};{2};{3};{4}",
                r.X, r.Y, r.Width, r.Height, (int)form.WindowState);
        }

        public static void LoadSettingsFromString(Form form, string settings)
        {
            string[] parts = settings.Split(';');
            if (parts.Length < 5)
                return;
            int[] v = new int[5];
            for (int i = 0; i < 5; i++)
            {
                if (!int.TryParse(parts[i], NumberStyles.Integer, CultureInfo.InvariantCulture, out v[i]))
                    return;
            }
            form.Bounds = new Rectangle(v[0], v[1], v[2], v[3]);
            form.WindowState = (FormWindowState)v[4];
        }
    }
}
