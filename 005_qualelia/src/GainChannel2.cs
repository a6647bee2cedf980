/*
 * A gain channel that stores its gain in dB and refreshes the scaling each time the gain is set.
 * ActGain mirrors the stored gain, and both filter values are fixed at 20, with writes ignored.
 */
using System;


[Serializable()]
public class GainChannel2 : GainChannel
{
    protected Single gainDb;

    public GainChannel2(SignalLink link, int signalNr)
        : base(link, signalNr)
    {
        // Starts at 0 dB.
        gainDb = 0f;
    }

    /// <summary>
    /// Gain (dB)
    /// </summary>
    public override Single Gain
    {
        get
        {
            return gainDb;
        }
        set
        {
            gainDb = value;
            // Called after storing, so the scale is recomputed from the new gain.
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
            // Reads the stored gain. Writes through ActGain are dropped.
            return Gain;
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
            return 20f;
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
            return 20f;
        }
        set
        {
        }
    }
}
