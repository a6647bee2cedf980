using System.Reflection;

[assembly: AssemblyTitle("View.qualeliaGraphManager")]
[assembly: qualelia.Client.View.ViewPluginClass(typeof(qualelia.View.GraphManViewPlugin))]
