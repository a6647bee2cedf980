// The shell and the panel find the plug-in class of View.qualeliaFFT.dll through this attribute.
[assembly: qualelia.Client.View.ViewPluginClass(typeof(qualelia.View.FFT.ViewPlugin))]
