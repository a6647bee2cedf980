/*
 * A zone whose lower bound follows a dynamic value and whose upper bound is set directly, starting
 * at double.MaxValue. Settings are cloned on apply, and only ZoneSettings are accepted. The
 * dynamic value is configured through the given DelayProvider, updated with a time reference and
 * removed from that provider on Dispose. Zones sort by Min, then by Max.
 */
using System;
using System.Collections.Generic;
using qualelia.View.Utility;
using qualelia.Client.Data;
using System.Drawing;

namespace qualelia.View.FFT
{
	class Zone : IZone, IComparable<IZone>
	{
		private double max;
		// dynamic value for min
		private DynValue dynVal;
		private ZoneSettings settings;

		public Zone(IZoneSettings settings, DelayProvider provider)
		{
			this.max = double.MaxValue;
			this.dynVal = new DynValue();
			this.ApplySettings(settings, provider);
		}

		public void ApplySettings(IZoneSettings newSettings, DelayProvider provider)
		{
			// A clone is kept, so later changes to the caller's settings object do not reach this
			// zone.
			ZoneSettings settings = newSettings.Clone() as ZoneSettings;
			if (settings == null)
			{
				throw new ArgumentException();
			}
			this.settings = settings;
			this.dynVal.ApplyConfiguration(settings.DynSettings, provider, -1);
		}
		public IZoneSettings SettingsClone(int id)
		{
			// The id is also stored in the zone's own settings, so Id returns it afterwards.
			this.settings.Id = id;
			return this.settings.Clone();
		}

		#region IMarker Members

		public int CompareTo(IZone other)
		{
			// Equal lower bounds fall back to Max, so a zone ending at 20 sorts before one ending
			// at 50.
			if (this.Min != other.Min)
			{
				return this.Min.CompareTo(other.Min);
			}
			else
			{
				return this.Max.CompareTo(other.Max);
			}
		}

		#endregion

		#region IZone Members

		public int Id
		{
			get { return this.settings.Id; }
		}
		public string ChannelId
		{
			get { return this.dynVal.ChannelId; }
		}
		public Color Color
		{
			get { return this.settings.Color; }
		}
		public double Min
		{
			get { return this.dynVal.CurrentValue; }
		}
		public double Max
		{
			get { return this.max; }
			set { this.max = value; }
		}
		public void Update(long timeRef)
		{
			this.dynVal.UpdateValue(timeRef);
		}
		public void Dispose(DelayProvider provider)
		{
			// remove the dynval from the provider's list
			this.dynVal.Remove(provider);
		}
		
		#endregion
	}
}
