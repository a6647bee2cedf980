namespace qualelia.View.FFT
{
    /// <summary>
    /// Sprint position enumeration.
    /// </summary>
    enum Position
    {
        TopLeft,
        BottomRight,
    };
}
