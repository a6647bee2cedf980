/*
 * Holds the settings of a delta zone, its delta width, color and dynamic value settings, and
 * writes them to or reads them from a DeltaZone XML element. New instances start with id -1, delta
 * 10 and red. Loading keeps the current value of any missing element and resets the id to -1, so
 * ids are given again after each load. Clone copies the dynamic value settings through their own
 * Clone rather than sharing them.
 */
using System.Drawing;
using qualelia.View.Utility;
using System.Xml;

namespace qualelia.View.FFT
{
	/// <summary>
	/// Implements IZoneSettings but does not derive from ZoneSettings, so Zone.ApplySettings
	/// rejects it with an ArgumentException.
	/// </summary>
	class DeltaZoneSettings : IZoneSettings
	{
		private int id;
		private Color color;
		private DynValueSettings dynSettings;
		private double delta;

		#region Properties

		public int Id
		{
			get { return this.id; }
			set { this.id = value; }
		}
		public Color Color
		{
			get { return this.color; }
			set { this.color = value; }
		}
		public DynValueSettings DynSettings
		{
			get { return this.dynSettings; }
			set { this.dynSettings = value; }
		}
		public double Delta
		{
			get { return this.delta; }
			set { this.delta = value; }
		}

		#endregion

		public DeltaZoneSettings()
		{
			this.id = -1;
			this.delta = 10;
			this.color = Color.Red;
			this.dynSettings = new DynValueSettings(0);
		}

		#region XML

		public void SaveToXml(XmlTextWriter xmlOut)
		{
			xmlOut.WriteStartElement("DeltaZone");
			XmlHelper.AddElement(xmlOut, "Delta", this.delta);
			XmlHelper.AddElement(xmlOut, "Color", this.color);
			this.dynSettings.SaveToXml(xmlOut);
			xmlOut.WriteEndElement();
		}

		public void LoadFromXml(XmlNode node)
		{
			if (node != null)
			{
				this.delta = XmlHelper.LoadElementDouble(node, "Delta", this.delta);
				this.color = XmlHelper.LoadElementColor(node, "Color", this.color);
				this.dynSettings.LoadFromXml(node);
				this.id = -1;
			}
		}

		#endregion

		#region IMarkerSettings Member

		public IZoneSettings Clone()
		{
			return new DeltaZoneSettings() { id = this.id, delta = this.delta, color = this.color, dynSettings = this.dynSettings.Clone() };
  		}

		#endregion
	}
}
