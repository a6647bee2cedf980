/*
 * Profile holds the storage settings of one archiver level for a signal and moves them to and from
 * XML. SaveToXml writes a "Profile" element with the name as an attribute and the other six
 * settings as child elements, and LoadFromXml reads that form back. IsSame compares all seven
 * fields and is independent of object identity. ArchiverMLStatus adds nothing to
 * ArchiverLevelStatus.
 */
using System;
using System.Globalization;
using System.Xml;
using qualelia.Utility;

namespace qualelia.Server.Archiver
{
	/// <summary>
	/// How an archiver level stores a signal: time based with its own or an absolute time base
	/// (filtered by FilterMode), optionally compressed within Precision.
	/// </summary>
	[Serializable]
	public class Profile
	{
		public string Name;
		public bool TimeBased;
		public bool AbsoluteTimebase;
		public int Timebase;
		public FilteringMode FilterMode;
		public bool Compression;
		public double Precision;

		public Profile(string name, bool timeBased)
		{
			Name = name;
			TimeBased = timeBased;
			// The two-argument constructor leaves AbsoluteTimebase, Timebase, Compression and
			// Precision at false or zero.
			FilterMode = FilteringMode.None;
		}

		public bool IsSame(Profile other)
		{
			// Precision is compared with exact double equality, so 0.1 and 0.1000001 count as
			// different profiles.
			return other != null && Name == other.Name && TimeBased == other.TimeBased
				&& AbsoluteTimebase == other.AbsoluteTimebase && Timebase == other.Timebase
				&& FilterMode == other.FilterMode && Compression == other.Compression && Precision == other.Precision;
		}

		public void SaveToXml(XmlWriter xmlOut)
		{
			xmlOut.WriteStartElement("Profile");
			xmlOut.WriteAttributeString("Name", Name);
			XmlHelper.AddElement(xmlOut, "TimeBased", TimeBased);
			XmlHelper.AddElement(xmlOut, "AbsoluteTimebase", AbsoluteTimebase);
			XmlHelper.AddElement(xmlOut, "Timebase", Timebase);
			// The filter mode is stored as its integer value, and LoadFromXml casts it back.
			XmlHelper.AddElement(xmlOut, "FilterMode", (int)FilterMode);
			XmlHelper.AddElement(xmlOut, "Compression", Compression);
			XmlHelper.AddElement(xmlOut, "Precision", Precision);
			xmlOut.WriteEndElement();
		}

		public static Profile LoadFromXml(XmlNode node)
		{
			XmlAttribute name = node.Attributes == null ? null : node.Attributes["Name"];
			// The name comes from the Name attribute when it is present and otherwise from a Name
			// child element. TimeBased is the only setting loaded with true as its fallback
			// argument.
			Profile profile = new Profile(name != null ? name.Value : XmlHelper.LoadElementString(node, "Name"), XmlHelper.LoadElementBool(node, "TimeBased", true));
			profile.AbsoluteTimebase = XmlHelper.LoadElementBool(node, "AbsoluteTimebase", false);
			profile.Timebase = XmlHelper.LoadElementInt(node, "Timebase", 0);
			// The cast does no range check, so any integer from the file becomes a FilteringMode
			// value, even one the enum does not define.
			profile.FilterMode = (FilteringMode)XmlHelper.LoadElementInt(node, "FilterMode", 0);
			profile.Compression = XmlHelper.LoadElementBool(node, "Compression", false);
			profile.Precision = XmlHelper.LoadElementDouble(node, "Precision", 0.0);
			return profile;
		}

		public override string ToString()
		{
			return Name;
		}
	}

	/// <summary>Status of one measurement line of the QDR level (it records as an archive level does).</summary>
	[Serializable]
	public class ArchiverMLStatus : ArchiverLevelStatus
	{
	}
}
