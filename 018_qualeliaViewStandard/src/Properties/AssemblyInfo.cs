// The shell and the panel find the plug-in class of View.Standard.dll through this attribute.
[assembly: qualelia.Client.View.ViewPluginClass(typeof(qualelia.View.Standard.StandardViewsPlugin))]
