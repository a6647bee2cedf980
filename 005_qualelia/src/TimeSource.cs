/// <summary>
/// Four time-source codes; None is zero and so is the enum's default.
/// </summary>
public enum TimeSource
{
    Dcf77 = 1,
    DGM = 2,
    None = 0,
    Signal = 3
}
