/*
 * Holds the gain and filter state of an eight-channel device link: configured values in Gains and
 * Filters, and the values in effect in ActGains and ActFilters. UpdateActualValues copies one of
 * these sources into the actual arrays and then rescales the gain channels.
 */
using System;
using qualelia;
using qualelia.Utility;
using qualelia.IoConfiguration;

[Serializable]
public class FobDevice : FobLinkModule, IFobDevice
{
    public float[] Gains;
    public float[] Filters;
    public float[] ActGains;
    public float[] ActFilters;
    protected int deviceAddress;

    /// <summary>
    /// Constructor
    /// </summary>
    public FobDevice(ModuleBase module, string name, LinkDirection direction)
        : base(module, name, direction)
    {
        // Defaults to integer link mode, Mb5 protocol, 32 module signals and address 1. The four
        // arrays hold eight entries each, matching ChannelCount.
        linkMode = FobLinkModeEnum.Integer;
        linkProtocol = FobLinkProtocolEnum.Mb5;
        modSignals = 32;
        deviceAddress = 1;

        Gains = new float[8];
        Filters = new float[8];
        ActGains = new float[8];
        ActFilters = new float[8];

    }

	/// <summary>
	/// To be called when gains and filters are set
	/// </summary>
	public void UpdateActualValues(float[][] gainfilter)
    {
        // With null, the configured values become the actual ones. Otherwise gainfilter[0]
        // supplies gains and gainfilter[1] filters, and each needs at least eight entries.
        if (gainfilter == null)
        {
            Array.Copy(this.Gains, this.ActGains, this.ActGains.Length);
            Array.Copy(this.Filters, this.ActFilters, this.ActFilters.Length);
        }
        else
        {
            Array.Copy(gainfilter[0], this.ActGains, this.ActGains.Length);
            Array.Copy(gainfilter[1], this.ActFilters, this.ActFilters.Length);
        }

        for (int i = 0; i < this.Analog.Length; i++)
        {
            // Analog entries that are not GainChannel are skipped.
            GainChannel fob = this.Analog[i] as GainChannel;
            if (fob != null) fob.UpdateScale();
        }
    }

    public override int ChannelCount
    {
        get { return 8; }
    }

    /// <summary>
    /// Gets or sets the device address
    /// </summary>
    public int DeviceAddress
    {
        get
        {
            return this.deviceAddress;
        }
        set
        {
            // Clamps to 0..95.
            this.deviceAddress = Math.Max(0, Math.Min(95, value));
        }
    }

    public override void ResetSignals()
    {
        // Resetting falls back to the configured gains and filters.
        this.UpdateActualValues(null);
    }
}
