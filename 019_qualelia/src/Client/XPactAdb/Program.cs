/*
 * Starts the tool on an STA thread, enables visual styles and runs the main form until it closes.
 */
using System;
using System.Windows.Forms;
using qualelia.Client.XPactAdb;
using qualelia.IoConfiguration;

namespace qualelia.Client.XPactAdb
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new XPactAdbForm(true, null));
        }
    }
}
