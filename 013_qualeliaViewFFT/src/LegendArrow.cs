namespace qualelia.View.FFT
{
    /// <summary>
    ///   Arrow draw location on legend element.
    /// </summary>
    enum LegendArrow
    {
        None,
        Top,
        Bottom,
    }
}
