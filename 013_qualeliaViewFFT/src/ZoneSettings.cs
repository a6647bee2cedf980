/*
 * Holds the color and dynamic value settings of a zone and writes them to or reads them from a
 * Zone XML element. The id is not saved: new and loaded instances have id -1 until one is given,
 * for example by Zone.SettingsClone. Loading keeps the current color when the element is missing.
 * Clone copies the dynamic value settings through their own Clone rather than sharing them.
 */
using System.Xml;
using System.Drawing;
using qualelia.View.Utility;

namespace qualelia.View.FFT
{
	/// <summary>
	/// Contains all the settings of a zone.
	/// </summary>
	class ZoneSettings : IZoneSettings
	{
		private int id;
		private Color color;
		private DynValueSettings dynSettings;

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

		#endregion

		public ZoneSettings()
		{
			id = -1;
			color = Color.Red;
			dynSettings = new DynValueSettings(0);
		}

		#region XML

		public void SaveToXml(XmlTextWriter xmlOut)
		{
			xmlOut.WriteStartElement("Zone");
			XmlHelper.AddElement(xmlOut, "Color", this.color);
			this.dynSettings.SaveToXml(xmlOut);
			xmlOut.WriteEndElement();
		}

		public void LoadFromXml(XmlNode node)
		{
			if (node != null)
			{
				this.color = XmlHelper.LoadElementColor(node, "Color", this.color);
				this.dynSettings.LoadFromXml(node);
				this.id = -1;
			}
		}

		#endregion

		#region IMarkerSettings Member

		public IZoneSettings Clone()
		{
			return new ZoneSettings() { id = this.id, color = this.color, dynSettings = this.dynSettings.Clone() };
		}

		#endregion
	}
}
