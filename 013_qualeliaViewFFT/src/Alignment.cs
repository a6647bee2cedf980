namespace qualelia.View.FFT
{
    /// <summary>
    ///   Alignment of a axis.
    /// </summary>
    enum Alignment
    {
        Horizontal,
        Vertical,
    };

    /// <summary>
    ///   Style of curve rendering.
    /// </summary>
    enum CurveStyle
    {
        Bars,
        Dots,
        Lines,
        Curve,
    }
}
