/*
 * Holds the display settings of one digital meter: font, refresh time, indicator style, title,
 * colours, LED format and the displayed and reset channel ids. The constructor loads defaults from
 * a profile section chosen by plrHost, so a player and a viewer keep separate defaults.
 * LoadFromXml then overrides those with the values stored in a layout's DigiMeter element, and
 * SaveToXml writes them back. SaveToRegistry stores the current values as the section defaults
 * that later instances read. Clone produces an independent copy, for example to edit without
 * touching the original.
 */
using System.Drawing;
using System.Xml;

using qualelia.View.Utility;

namespace qualelia.View.Standard
{
	internal class DigiSettings
	{
		#region Constructor
		/// <summary>
		/// Only Clone uses this constructor, and Clone sets every field itself, so no profile read
		/// happens.
		/// </summary>
		private DigiSettings()
		{ }

		public DigiSettings(bool plrHost)
		{
			this.plrHost = plrHost;
			// section must be set before LoadFromRegistry runs, because every read uses it.
			section = plrHost ? "DigiMeterPlr" : "DigiMeter";
			LoadFromRegistry();
			// The channel ids are not part of the profile. They start empty and are filled only by
			// LoadFromXml.
			channelId = "";
			resetId = "";
		}

		public DigiSettings Clone()
		{
			DigiSettings ds = new DigiSettings();
			ds.plrHost = plrHost;
			ds.section = section;
			// The font gets its own Font instance. The other fields are value types or strings, so
			// sharing them is harmless.
			ds.font = new Font(font, font.Style);
			ds.updateTime = updateTime;
			ds.channelId = channelId;
			ds.resetId = resetId;
			ds.style = style;
			ds.customTitle = customTitle;
			ds.useCustomTitle = useCustomTitle;
			ds.back = back;
			ds.fore = fore;
			ds.progStart = progStart;
			ds.progStop = progStop;
			ds.ledBack = ledBack;
			ds.ledDigit = ledDigit;
			ds.ledDecimal = ledDecimal;
			ds.sign = sign;
			ds.leadingZeros = leadingZeros;
			ds.showProgress = showProgress;
			ds.showMinMax = showMinMax;
			ds.ledDigitCount = ledDigitCount;
			ds.ledDecimalCount = ledDecimalCount;
			return ds;
		}
		#endregion Constructor

		#region Registry
		private void LoadFromRegistry()
		{
			Profiler profiler = StandardViewsPlugin.Profiler;

			updateTime = profiler.ReadProfileInt(section, "updateTime", 250);
			// Enum settings are stored as integers and cast back to the enum type.
			style = (Dundas.Gauges.WinControl.NumericIndicatorStyle)profiler.ReadProfileInt(section, "style", (int)Dundas.Gauges.WinControl.NumericIndicatorStyle.Mechanical);
			font = profiler.ReadProfileFont(section, "font", new Font("Arial", 9.0f));
			customTitle = profiler.ReadProfileString(section, "customTitle", "");
			useCustomTitle = profiler.ReadProfileBool(section, "useCustomTitle", false);
			back = profiler.ReadProfileColor(section, "back", Color.LightGray);
			fore = profiler.ReadProfileColor(section, "fore", Color.Black);
			progStart = profiler.ReadProfileColor(section, "progStart", Color.DodgerBlue);
			progStop = profiler.ReadProfileColor(section, "progStop", Color.DeepSkyBlue);
			ledBack = profiler.ReadProfileColor(section, "ledBack", Color.Black);
			ledDigit = profiler.ReadProfileColor(section, "ledDigit", Color.Yellow);
			ledDecimal = profiler.ReadProfileColor(section, "ledDecimal", Color.Orange);
			sign = (Dundas.Gauges.WinControl.ShowSign)profiler.ReadProfileInt(section, "sign", (int)Dundas.Gauges.WinControl.ShowSign.NegativeOnly);
			leadingZeros = profiler.ReadProfileBool(section, "leadingZeros", false);
			// showProgress and showMinMax use plrHost as their default, so they are on for a
			// player section and off for a viewer section unless stored.
			showProgress = profiler.ReadProfileBool(section, "showProgress", plrHost);
			showMinMax = profiler.ReadProfileBool(section, "showMinMax", plrHost);
			ledDigitCount = profiler.ReadProfileInt(section, "ledDigitCount", 5);
			ledDecimalCount = profiler.ReadProfileInt(section, "ledDecimalCount", 2);
		}

		public void SaveToRegistry()
		{
			Profiler profiler = StandardViewsPlugin.Profiler;

			// Neither channelId nor resetId is written here; they live only in the XML layout.
			profiler.WriteProfileInt(section, "updateTime", updateTime);
			profiler.WriteProfileInt(section, "style", (int)style);
			profiler.WriteProfileFont(section, "font", font);
			profiler.WriteProfileString(section, "customTitle", customTitle);
			profiler.WriteProfileBool(section, "useCustomTitle", useCustomTitle);
			profiler.WriteProfileColor(section, "back", back);
			profiler.WriteProfileColor(section, "fore", fore);
			profiler.WriteProfileColor(section, "progStart", progStart);
			profiler.WriteProfileColor(section, "progStop", progStop);
			profiler.WriteProfileColor(section, "ledBack", ledBack);
			profiler.WriteProfileColor(section, "ledDigit", ledDigit);
			profiler.WriteProfileColor(section, "ledDecimal", ledDecimal);
			profiler.WriteProfileInt(section, "sign", (int)sign);
			profiler.WriteProfileBool(section, "leadingZeros", leadingZeros);
			profiler.WriteProfileBool(section, "showProgress", showProgress);
			profiler.WriteProfileBool(section, "showMinMax", showMinMax);
			profiler.WriteProfileInt(section, "ledDigitCount", ledDigitCount);
			profiler.WriteProfileInt(section, "ledDecimalCount", ledDecimalCount);
		}
		#endregion Registry

		#region Xml
		public Size LoadFromXml(XmlNode xmlIn)
		{
			// The caller passes the parent node, and the settings sit in its DigiMeter child. If
			// that child is missing, no field changes and Size.Empty is returned.
			xmlIn = xmlIn["DigiMeter"];

			if (xmlIn != null)
			{
				// Most reads default to the current field value, so an element missing from the
				// XML keeps the value taken from the profile.
				font = XmlHelper.LoadElementFont(xmlIn, "font", font);
				updateTime = XmlHelper.LoadElementInt(xmlIn, "updateTime", updateTime);
				// channelId defaults to empty instead, so a layout without it clears any earlier
				// id.
				channelId = XmlHelper.LoadElementString(xmlIn, "channelId", "");
				style = (Dundas.Gauges.WinControl.NumericIndicatorStyle)XmlHelper.LoadElementInt(xmlIn, "style", (int)style);
				// resetId is left unchanged when there is no reset element. It is cleared when a
				// reset element exists but holds no channelId.
				XmlNode xmlReset = xmlIn["reset"];
				if (xmlReset != null)
				{
					resetId = XmlHelper.LoadElementString(xmlReset, "channelId", "");
				}
				customTitle = XmlHelper.LoadElementString(xmlIn, "customTitle", customTitle);
				useCustomTitle = XmlHelper.LoadElementBool(xmlIn, "useCustomTitle", useCustomTitle);
				back = XmlHelper.LoadElementColor(xmlIn, "back", back);
				fore = XmlHelper.LoadElementColor(xmlIn, "fore", fore);
				progStart = XmlHelper.LoadElementColor(xmlIn, "progStart", progStart);
				progStop = XmlHelper.LoadElementColor(xmlIn, "progStop", progStop);
				ledBack = XmlHelper.LoadElementColor(xmlIn, "ledBack", ledBack);
				ledDigit = XmlHelper.LoadElementColor(xmlIn, "ledDigit", ledDigit);
				ledDecimal = XmlHelper.LoadElementColor(xmlIn, "ledDecimal", ledDecimal);
				sign = (Dundas.Gauges.WinControl.ShowSign)XmlHelper.LoadElementInt(xmlIn, "sign", (int)sign);
				leadingZeros = XmlHelper.LoadElementBool(xmlIn, "leadingZeros", leadingZeros);
				showProgress = XmlHelper.LoadElementBool(xmlIn, "showProgress", showProgress);
				showMinMax = XmlHelper.LoadElementBool(xmlIn, "showMinMax", showMinMax);
				ledDigitCount = XmlHelper.LoadElementInt(xmlIn, "ledDigitCount", ledDigitCount);
				ledDecimalCount = XmlHelper.LoadElementInt(xmlIn, "ledDecimalCount", ledDecimalCount);
				// The stored size is handed back to the caller, since this object keeps no size of
				// its own.
				return XmlHelper.LoadElementSize(xmlIn, "size", Size.Empty);
			}
			return Size.Empty;
		}

		public void SaveToXml(XmlTextWriter xmlOut, Size size)
		{
			// The size comes from the caller's argument. plrHost and section are not written, so
			// on reload they come from the constructor.
			xmlOut.WriteStartElement("DigiMeter");
			XmlHelper.AddElement(xmlOut, "size", size);
			XmlHelper.AddElement(xmlOut, "font", font);
			XmlHelper.AddElement(xmlOut, "style", (int)style);
			XmlHelper.AddElement(xmlOut, "updateTime", updateTime);
			XmlHelper.AddElement(xmlOut, "channelId", channelId);
			// The reset element nests its own channelId, which is where LoadFromXml looks for it.
			xmlOut.WriteStartElement("reset");
			XmlHelper.AddElement(xmlOut, "channelId", resetId);
			xmlOut.WriteEndElement();	// reset
			XmlHelper.AddElement(xmlOut, "customTitle", customTitle);
			XmlHelper.AddElement(xmlOut, "useCustomTitle", useCustomTitle);
			XmlHelper.AddElement(xmlOut, "back", back);
			XmlHelper.AddElement(xmlOut, "fore", fore);
			XmlHelper.AddElement(xmlOut, "progStart", progStart);
			XmlHelper.AddElement(xmlOut, "progStop", progStop);
			XmlHelper.AddElement(xmlOut, "ledBack", ledBack);
			XmlHelper.AddElement(xmlOut, "ledDigit", ledDigit);
			XmlHelper.AddElement(xmlOut, "ledDecimal", ledDecimal);
			XmlHelper.AddElement(xmlOut, "sign", (int)sign);
			XmlHelper.AddElement(xmlOut, "leadingZeros", leadingZeros);
			XmlHelper.AddElement(xmlOut, "showProgress", showProgress);
			XmlHelper.AddElement(xmlOut, "showMinMax", showMinMax);
			XmlHelper.AddElement(xmlOut, "ledDigitCount", ledDigitCount);
			XmlHelper.AddElement(xmlOut, "ledDecimalCount", ledDecimalCount);
			xmlOut.WriteEndElement();	// DigiMeter
		}
		#endregion Xml

		#region Public variables
		public Font font; // label font
		public int updateTime; // in ms
		public string channelId; // the id of the variable whose value should be displayed
		/// <summary>
		/// The id of the channel named in the XML reset element. It is stored only in the layout,
		/// never in the profile.
		/// </summary>
		public string resetId;
		public Dundas.Gauges.WinControl.NumericIndicatorStyle style; // how the instrument shows its value
		public string customTitle; // a custom title
		public bool useCustomTitle;
		public Color back; // background, of digits
		public Color fore; // foreground, background of instrument
		public Color progStart, progStop; // start and stop colors for progress bar
		public Color ledBack, ledDigit, ledDecimal; // colors related to the LED style display
		public Dundas.Gauges.WinControl.ShowSign sign; // sign handling for LED style display
		public bool leadingZeros; // for LED display
		public bool showProgress, showMinMax;
		public int ledDigitCount, ledDecimalCount; // for LED display

		#endregion
		#region Private variables
		private string section;	// the registry section to use for the current instance
		public bool plrHost;	// true if this is hosted in a player, false if in the viewer
		
		#endregion
	}
}
