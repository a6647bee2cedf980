// The shell and the panel find the plug-in class of QPanel.Gauges.dll through this attribute.
[assembly: qualelia.Client.View.ViewPluginClass(typeof(qualelia.Views.Gauges.GaugesPlugin))]
