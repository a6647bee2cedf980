/// <summary>
/// Three signal kinds with explicit codes, from Digital at 1 to Complex at 3.
/// </summary>
public enum SignalKind
{
    Analog = 2,
    Complex = 3,
    Digital = 1
}
