/// <summary>
/// Four value-format codes; INTLOW is zero and so is the enum's default.
/// </summary>
public enum ValueFormat
{
    DINT = 2,
    FLOAT = 3,
    INTHIGH = 1,
    INTLOW = 0
}
