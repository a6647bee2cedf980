// The shell and the panel find the plug-in class of View.Plr.dll through this attribute.
[assembly: qualelia.Client.View.ViewPluginClass(typeof(qualelia.Client.View.Plr.PlrViewPlugin))]
