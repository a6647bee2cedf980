namespace qualelia.View.FFT
{
    /// <summary>
    ///   Rendering type of legend element.
    /// </summary>
    enum LegendNode
    {
        Single,
        First,
        Center,
        Last,
    }
}
