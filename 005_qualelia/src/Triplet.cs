/// <summary>
/// Copies three consecutive 32-bit values, 12 bytes in native byte order, from a raw pointer into
/// First, Second and Third.
/// </summary>
public class Triplet
{
    public uint First;
    public uint Second;
    public uint Third;

    public unsafe Triplet(void* data)
    {
        uint* values = (uint*)data;
        this.First = values[0];
        this.Second = values[1];
        this.Third = values[2];
    }
}
