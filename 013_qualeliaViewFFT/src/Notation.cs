namespace qualelia.View.FFT
{
    /// <summary>
    ///   Notation style for scale values.
    /// </summary>
    enum Notation
    {
        Auto,
        Standard,
        Scientific,
    }
}
