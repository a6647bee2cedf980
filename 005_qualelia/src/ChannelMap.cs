/// <summary>
/// Channel numbers per signal kind
/// </summary>
public class ChannelMap
{
    public int[] Analog;
    public int[] Digital;
    public int[] Complex;

    public ChannelMap()
    {
    }
}
