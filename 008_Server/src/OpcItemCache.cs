/*
 * Caches one analog channel's OPC item: its server handle is -1 until assigned, and lastValue
 * starts as NaN, which compares unequal to every value, deadband starting at zero.
 */
using OPCDA.NET;

internal class OpcItemCache
{
    public AnalogChannel2 owner;
    public OPCItemDef definition;
    public int serverHandle;
    public bool isDirty;
    public float lastValue;
    public float deadband;

    public OpcItemCache(OPCItemDef definition, AnalogChannel2 owner)
    {
        this.definition = definition;
        this.owner = owner;
        this.serverHandle = -1;
        this.lastValue = float.NaN;
        this.deadband = 0f;
    }
}
