using System;
using System.Drawing;
using qualelia.View.Utility;
using qualelia.Client.Data;

namespace qualelia.View.FFT
{
    /// <summary>
    /// Interface representing a single Zone. Zones can be of various forms (linear zone, nonlinear zone, delta zone)
    /// </summary>
    interface IZone : IComparable<IZone>
    {
        /// <summary>
        /// Makes it possible to update a zone based on its stored settings.
        /// </summary>
        /// <param name="newSettings">The new settings to apply.</param>
        void ApplySettings(IZoneSettings newSettings, DelayProvider provider);

        /// <summary>
        /// Returns a clone of the last applied settings, containing the most recent values.
        /// </summary>
        /// <returns>IZoneSettings of the proper typed.</returns>
        IZoneSettings SettingsClone(int id);

        int Id { get; }
        string ChannelId { get; }
        Color Color { get; }
        double Min { get; }
        double Max { get; }
        void Update(long timeRef);
        void Dispose(DelayProvider provider);
    }
}
