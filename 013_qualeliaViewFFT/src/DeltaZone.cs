/*
 * Implements a zone whose bounds follow a live value. Min and Max are the DynValue's current value
 * minus and plus a fixed Delta, computed on each read. ApplySettings keeps a private clone of the
 * settings and reconfigures the DynValue with the delay provider. Update advances the value to a
 * time reference, and Dispose removes it from the provider.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using qualelia.View.Utility;
using qualelia.Client.Data;

namespace qualelia.View.FFT
{
    class DeltaZone : IZone
    {
        private DynValue dynVal;
        private DeltaZoneSettings settings;

        public DeltaZone(IZoneSettings settings, DelayProvider provider)
        {
            dynVal = new DynValue();
            ApplySettings(settings, provider);
        }

        #region IZone Members

        public void ApplySettings(IZoneSettings newSettings, DelayProvider provider)
        {
            // Any other settings type is rejected. The clone means later edits to the caller's
            // object do not reach this zone.
            DeltaZoneSettings s = newSettings.Clone() as DeltaZoneSettings;  // create a copy
            if (s == null)
                throw new ArgumentException();

            settings = s;
            dynVal.ApplyConfiguration(s.DynSettings, provider, -1);
        }

        public IZoneSettings SettingsClone(int id)
        {
            // The Id is written into the stored settings, so the zone itself takes on the caller's
            // numbering.
            settings.Id = id;       // update id
            return settings.Clone();
        }

        /// <summary>
        /// Orders by Min, then by Max to break ties. Because Min moves with the value, the order
        /// can change after each Update.
        /// </summary>
        public int CompareTo(IZone other)
        {
            if (Min != other.Min)
                return Min.CompareTo(other.Min);
            else
                return Max.CompareTo(other.Max);
        }

        public int Id
        {
            get { return settings.Id; }
        }

        public string ChannelId
        {
            get { return dynVal.ChannelId;  }
        }

        public System.Drawing.Color Color
        {
            get { return settings.Color; }
        }

        public double Min
        {
            // With a current value of 50 and a Delta of 5, the zone spans 45..55.
            get { return dynVal.CurrentValue - settings.Delta; }
        }

        public double Max
        {
            get { return dynVal.CurrentValue + settings.Delta; }
        }

        public void Update(long timeRef)
        {
            dynVal.UpdateValue(timeRef);
        }

        public void Dispose(DelayProvider provider)
        {
            dynVal.Remove(provider);
        }

        #endregion
    }
}
