// The client and the panel view's ViewObjectManager find the plug-in class through this attribute.
[assembly: qualelia.Client.View.ViewPluginClass(typeof(qualelia.View.selleTro.ScopeViewPlugin))]
