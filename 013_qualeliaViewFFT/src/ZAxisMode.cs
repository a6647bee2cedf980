namespace qualelia.View.FFT
{
    /// <summary>
    /// How the planes of the waterfall advance (GeneralSettings.modeZ): every new spectrum
    /// scrolls the planes, or all spectra advance together (synchronised planes).
    /// </summary>
    enum ZAxisMode
    {
        Scrolling,
        Advance,
    }
}
