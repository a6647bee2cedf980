/*
 * Holds the marker options: harmonic counts below and above, sideband count and offset, and
 * whether base labels show. It stores them in two places, under the "Markers" profile section and
 * in a "Markers" XML element. The constructor always reads the profile, so LoadFromXml starts from
 * profile values, or from the field defaults, and overrides only what its helpers find. SaveToXml
 * writes the same element names LoadFromXml reads.
 */
using System.Xml;
using qualelia.View.Utility;

namespace qualelia.View.FFT
{
	internal class MarkerSettings
	{
		const string section = "Markers";
		public bool showBaseLabels = false;
		public double sidebandOffset = 0;
		public int harmonicBelow = 0, harmonicAbove = 0, sidebandCount = 0;

		public MarkerSettings()
		{
			LoadFromRegistry();
		}

		private void LoadFromRegistry()
		{
			Profiler prof = ViewPlugin.Profiler;
			showBaseLabels = prof.ReadProfileBool(section, "showBaseLabels", showBaseLabels);
			harmonicBelow = prof.ReadProfileInt(section, "harmonicBelow", harmonicBelow);
			harmonicAbove = prof.ReadProfileInt(section, "harmonicAbove", harmonicAbove);
			sidebandCount = prof.ReadProfileInt(section, "sidebandCount", sidebandCount);
			sidebandOffset = prof.ReadProfileDouble(section, "sidebandOffset", sidebandOffset);
		}

		public void SaveToRegistry()
		{
			Profiler prof = ViewPlugin.Profiler;
			prof.WriteProfileBool(section, "showBaseLabels", showBaseLabels);
			prof.WriteProfileInt(section, "harmonicBelow", harmonicBelow);
			prof.WriteProfileInt(section, "harmonicAbove", harmonicAbove);
			prof.WriteProfileInt(section, "sidebandCount", sidebandCount);
			prof.WriteProfileDouble(section, "sidebandOffset", sidebandOffset);
		}

		public static MarkerSettings LoadFromXml(XmlNode node)
		{
			MarkerSettings ms = new MarkerSettings();

			// Takes the first child element named "Markers"; when none exists, the result keeps
			// the values read from the profile.
			node = node[section];
			if (node != null)
			{
				ms.showBaseLabels = XmlHelper.LoadElementBool(node, "showBaseLabels", ms.showBaseLabels);
				ms.harmonicBelow = XmlHelper.LoadElementInt(node, "harmonicBelow", ms.harmonicBelow);
				ms.harmonicAbove = XmlHelper.LoadElementInt(node, "harmonicAbove", ms.harmonicAbove);
				ms.sidebandCount = XmlHelper.LoadElementInt(node, "sidebandCount", ms.sidebandCount);
				ms.sidebandOffset = XmlHelper.LoadElementDouble(node, "sidebandOffset", ms.sidebandOffset);
			}

			return ms;
		}

		public void SaveToXml(XmlTextWriter xmlOut)
		{
			// Writes one "Markers" element with one child per field, so the output can be read
			// back by LoadFromXml.
			xmlOut.WriteStartElement(section);
			XmlHelper.AddElement(xmlOut, "showBaseLabels", showBaseLabels);
			XmlHelper.AddElement(xmlOut, "harmonicBelow", harmonicBelow);
			XmlHelper.AddElement(xmlOut, "harmonicAbove", harmonicAbove);
			XmlHelper.AddElement(xmlOut, "sidebandCount", sidebandCount);
			XmlHelper.AddElement(xmlOut, "sidebandOffset", sidebandOffset);
			xmlOut.WriteEndElement();
		}

		public MarkerSettings Clone()
		{
			// The object initializer runs after the constructor. The profile is still read, and
			// then every field is overwritten with this instance's values, so the copy matches the
			// source regardless of the stored profile.
			return new MarkerSettings
						{
							showBaseLabels = this.showBaseLabels,
							harmonicBelow = this.harmonicBelow,
							harmonicAbove = this.harmonicAbove,
							sidebandCount = this.sidebandCount,
							sidebandOffset = this.sidebandOffset
						};
		}
	}
}
