/// <summary>
/// Reports whether a float differs from the previous one, treating float.MaxValue as "no value
/// yet", so the first call only sets the baseline.
/// </summary>
internal class FloatChangeTracker
{
    protected float LastValue;

    public FloatChangeTracker()
    {
        LastValue = float.MaxValue;
    }

    public bool UpdateIfChanged(float value)
    {
        // the first value only initializes the tracker
        if (LastValue == float.MaxValue)
            LastValue = value;

        if (value != LastValue)
        {
            LastValue = value;
            return true;
        }
        return false;
    }
}
