using System;
using System.Configuration;
using System.IO;
using System.Windows.Forms;

namespace qualelia.Client
{
    /// <summary>
    /// Starts the client: connects to the server named by the setting ServerUrl (or the first argument),
    /// loads the view plug-ins beside the program and shows the main window.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            string url = args.Length > 0 ? args[0] : ConfigurationManager.AppSettings["ServerUrl"];
            string user = args.Length > 1 ? args[1] : ConfigurationManager.AppSettings["User"] ?? "";
            string password = args.Length > 2 ? args[2] : ConfigurationManager.AppSettings["Password"] ?? "";
            Application.EnableVisualStyles();
            using (ServerConnection connection = new ServerConnection())
            {
                try
                {
                    connection.Connect(url, user, password);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("Cannot connect to {0}: {1}", url, e.Message);
                    return 1;
                }
                ViewHost host = new ViewHost(connection);
                PluginManager plugins = new PluginManager(Path.GetDirectoryName(typeof(Program).Assembly.Location), host);
                Application.Run(new MainForm(host, plugins));
            }
            return 0;
        }
    }
}
