using qualelia.Client.Data;

namespace qualelia.View.Utility
{
    /// <summary>
    /// The current value of a <see cref="DynValueSettings"/>: the channel's latest value (or the
    /// value at a given time) when a channel is set, else the static default.
    /// </summary>
    public class DynValue
    {
        private double currentValue;
        private IChannelInfo channel;
        private double defaultValue;

        public DynValue()
        {
            currentValue = double.NaN;
            defaultValue = double.NaN;
        }

        public bool ApplyConfiguration(DynValueSettings newConfig, DelayProvider dataProvider)
        {
            return ApplyConfiguration(newConfig, dataProvider, -1);
        }

        /// <summary>
        /// Applies the configuration and updates the current value.
        /// </summary>
        /// <returns>True if the current value changed because of this operation</returns>
        public bool ApplyConfiguration(DynValueSettings newConfig, DelayProvider dataProvider, long timeRef)
        {
            defaultValue = newConfig.DefaultValue;
            if (newConfig.IsStatic())
                ClearChannel(dataProvider);
            else if (channel == null || channel.Id != newConfig.ChannelId)
            {
                ClearChannel(dataProvider);
                IChannelInfo[] infos = dataProvider.AddReferences(new string[] { newConfig.ChannelId });
                if (infos != null && infos.Length > 0)
                    channel = infos[0];
            }
            return UpdateValue(timeRef);
        }

        /// <summary>
        /// Updates the value at timeRef (or at the end of the available data when timeRef is not
        /// positive) and returns true if the value changed.
        /// </summary>
        public bool UpdateValue(long timeRef)
        {
            double oldVal = currentValue;
            currentValue = defaultValue;
            if (channel != null && channel.Valid)
            {
                IChannelData data = channel.Data;
                if (data != null)
                {
                    currentValue = data.GetValue(timeRef > 0 ? timeRef - data.Timebase : data.AvailableTimeRange.End - data.Timebase);
                    if (double.IsNaN(currentValue))
                        currentValue = defaultValue;
                }
            }
            return !currentValue.Equals(oldVal);
        }

        public double CurrentValue
        {
            get { return currentValue; }
        }

        public string ChannelId
        {
            get { return channel == null ? null : channel.Id; }
        }

        private void ClearChannel(DelayProvider dataProvider)
        {
            if (channel != null)
            {
                dataProvider.RemoveReferences(new string[] { channel.Id });
                channel = null;
            }
        }

        public void Remove(DelayProvider dataProvider)
        {
            ClearChannel(dataProvider);
        }
    }
}
