/*
 * Holds a number that is either a fixed default or a data channel's value at a given time, falling
 * back to the default when no channel data is available or a NaN is read. ApplyConfiguration
 * registers the channel and must run before reads can use it; UpdateValue then refreshes the
 * number, and Remove releases the registration.
 */
using qualelia.Client.Data;

namespace qualelia.View.GraphMan
{
    public class DynamicValue
    {
        double currentValue;
        IChannelInfo channel;
        double defaultValue;

        /// <summary>
        /// Applies the configuration and updates the current value.
        /// </summary>
        /// <param name="newConfig"></param>
        /// <param name="x"></param>
        /// <param name="dataProvider"></param>
        /// <returns>True if the current value changed because of this operation</returns>
        public bool ApplyConfiguration(PrefDynamicValue newConfig, long x, IDataProvider dataProvider)
        {
            // The default is refreshed even when the channel is kept, so the next read uses the
            // new fallback.
            defaultValue = newConfig.DefaultValue;
            if (newConfig.IsStatic)
                ClearChannel(dataProvider);
            else if (channel == null || channel.Id != newConfig.ChannelId)
            {
                ClearChannel(dataProvider);
                // Each RegisterData is balanced by the UnregisterData in ClearChannel, which also
                // nulls the field so the same registration is not released twice.
                channel = ChannelRef.RegisterData(newConfig.ChannelId, dataProvider);
            }
            return UpdateValue(x);
        }
        /// <summary>
        /// Updates the value and returns true if the value changed
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public bool UpdateValue(long x)
        {
            double oldVal = currentValue;
            currentValue = defaultValue;
            if (channel != null)
            {
                IChannelData data = channel.Data;
                if (data != null)
                {
                    // A positive x reads at x shifted back by the channel's timebase; zero or
                    // negative x reads at the end of the available range, shifted the same way.
                    currentValue = data.GetValue(x > 0 ? x - data.Timebase : data.AvailableTimeRange.End - data.Timebase);
                    if (double.IsNaN(currentValue))
                        currentValue = defaultValue;
                }
            }

            // Exact comparison, so any difference, including a return to the default, counts as a
            // change.
            return currentValue != oldVal;
        }

        public double CurrentValue
        {
            get
            {
                return currentValue;
            }
        }

        private void ClearChannel(IDataProvider dataProvider)
        {
            if (channel != null)
            {
                ChannelRef.UnregisterData(channel.Id, dataProvider);
                channel = null;
            }
        }

        public void Remove(IDataProvider dataProvider)
        {
            ClearChannel(dataProvider);
        }

        public string GetChannelId()
        {
            if (channel == null)
                return null;
            else
                return channel.Id;
        }

    }
}
