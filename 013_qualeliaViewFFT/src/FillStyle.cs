namespace qualelia.View.FFT
{
    /// <summary>
    ///   Style of fill areas.
    /// </summary>
    enum FillStyle
    {
        None,
        Opaque,
        Trans,
    }
}
