namespace qualelia.View.FFT
{
    /// <summary>
    ///   Scaling for a scale.
    /// </summary>
    enum ScalingMode
    {
        Manual,
        DynAuto,
        DynAutoInc,
    }
}
