using System;


[Serializable()]
public class GainChannel2 : GainChannel
{
    protected Single gainDb;

    public GainChannel2(SignalLink link, int signalNr)
        : base(link, signalNr)
    {
        gainDb = 0f;
    }

    /// <summary>
    /// Gain (dB)
    /// </summary>
    public override Single Gain
    {
        get
        {
            Single result = gainDb;
            return result;
        }
        set
        {
            gainDb = value;
            UpdateScale();
        }
    }

    /// <summary>
    /// actual gain
    /// </summary>
    public override Single ActGain
    {
        get
        {
            Single result = Gain;
            return result;
        }
        set
        {
        }
    }

    /// <summary>
    /// Filter
    /// </summary>
    public override Single Filter
    {
        get
        {
            Single result = 20f;
            return result;
        }
        set
        {
        }
    }

    /// <summary>
    /// actual Filter
    /// </summary>
    public override Single ActFilter
    {
        get
        {
            Single result = 20f;
            return result;
        }
        set
        {
        }
    }
}
