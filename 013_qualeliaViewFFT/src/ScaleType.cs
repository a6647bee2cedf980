namespace qualelia.View.FFT
{
    /// <summary>
    ///   Type of axis scale.
    /// </summary>
    enum ScaleType
    {
        Linear,
        Logarithmic,
    }
}
