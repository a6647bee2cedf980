/*
 * Holds how one curve is drawn: signal id, color index, line width and fill flag. Default width
 * and fill come from the plugin Profiler under section "Curve", with separate analog and digital
 * keys picked by channel type. The Save*Pref methods write those defaults back. Per-curve values
 * travel through four XML elements, and Clone and Equals cover the same four fields.
 */
using System;
using System.Xml;

using qualelia.Client.Data;
using qualelia.View.Utility;
using qualelia.Client;

namespace qualelia.View.selleTro
{
	/// <summary>
	/// Settings of a single curve.
	/// </summary>
	internal class CurveSettings
	{
		private static string	section = "Curve";

		private string	signalId;
		private int		colorIndex;
		private int		width;
		private bool	filled;
		
		// Accessors ---------------------
		public string SignalId
		{
			get { return signalId; }
			set { signalId = value; }
		}
		public int ColorIndex
		{
			get { return colorIndex; }
			set { colorIndex = value; }
		}
		public int Width
		{
			get { return width; }
			set { width = value; }
		}
		public bool Filled
		{
			get { return filled; }
			set { filled = value; }
		}
		// construction
		private CurveSettings()
		{ }
		public static CurveSettings LoadFromRegistry(
			string signalId, int colorIndex, IChannelIdParser idParser)
		{
			Profiler pr = qualelia.View.selleTro.ScopeViewPlugin.Profiler;
			CurveSettings s = new CurveSettings();
			s.signalId = signalId;
			s.colorIndex = colorIndex;
			// Integer channels use the digital keys. Both kinds default to width 1; fill defaults
			// to true for digital and false for analog. Any other channel type throws.
			ChannelType cType = idParser.GetChannelType(signalId);
			if(cType == ChannelType.Analog)
			{
				s.width = pr.ReadProfileInt(section, "analogWidth"
					, 1);
				s.filled = pr.ReadProfileBool(section, "analogFilled"
					, false);
			}
			else if(cType == ChannelType.Integer)
			{
				s.width = pr.ReadProfileInt(section, "digitalWidth"
					, 1);
				s.filled = pr.ReadProfileBool(section, "digitalFilled"
					, true);
			}
			else
			{
				throw new NotSupportedException(
					"ScopeView only supports digital and analog signals!");
			}
			return s;			
		}
		public static CurveSettings LoadAnalogPref()
		{
			Profiler pr = qualelia.View.selleTro.ScopeViewPlugin.Profiler;
			CurveSettings s = new CurveSettings();
			// The signal id is set to the Analog resource string, and colorIndex stays at 0.
			s.signalId = Properties.Resources.Analog;
			s.width = pr.ReadProfileInt(section, "analogWidth", 1);
			s.filled = pr.ReadProfileBool(section, "analogFilled", false);
			return s;
		}
		public static CurveSettings LoadDigitalPref()
		{
			Profiler pr = qualelia.View.selleTro.ScopeViewPlugin.Profiler;
			CurveSettings s = new CurveSettings();
			s.signalId = Properties.Resources.Digital;
			s.width = pr.ReadProfileInt(section, "digitalWidth", 1);
			s.filled = pr.ReadProfileBool(section, "digitalFilled", true);
			return s;
		}
		public static void SaveAnalogPref(CurveSettings s)
		{
			Profiler pr = qualelia.View.selleTro.ScopeViewPlugin.Profiler;
			// Only width and fill are written; signal id and color index are not stored as
			// preferences.
			pr.WriteProfileInt(section, "analogWidth", s.width);
			pr.WriteProfileBool(section, "analogFilled", s.filled);			
		}
		public static void SaveDigitalPref(CurveSettings s)
		{
			Profiler pr = qualelia.View.selleTro.ScopeViewPlugin.Profiler;
			pr.WriteProfileInt(section, "digitalWidth", s.width);
			pr.WriteProfileBool(section, "digitalFilled", s.filled);			
		}
		public static CurveSettings LoadFromXml(XmlNode node)
		{			
			CurveSettings s = new CurveSettings();
			// Missing elements fall back to an empty id, color 0, width 1 and no fill. Unlike the
			// registry defaults, this fill default does not depend on channel type.
			s.signalId	= XmlHelper.LoadElementString(node, "channelId", "");
			s.colorIndex= XmlHelper.LoadElementInt(node, "colorIndex", 0);
			s.width		= XmlHelper.LoadElementInt(node, "width", 1);
			s.filled	= XmlHelper.LoadElementBool(node, "filled", false);
			return s;
		}
		public void SaveToXml(XmlTextWriter XmlOut)
		{
			XmlHelper.AddElement(XmlOut, "channelId", signalId);
			XmlHelper.AddElement(XmlOut, "colorIndex", colorIndex);
			XmlHelper.AddElement(XmlOut, "width", width);
			XmlHelper.AddElement(XmlOut, "filled", filled);
		}
		public CurveSettings Clone()
		{
			CurveSettings s = new CurveSettings();
			s.signalId	= signalId;
			s.colorIndex= colorIndex;
			s.width		= width;
			s.filled	= filled;
			return s;
		}
		/// <summary>
		/// An overload, not an override of object.Equals. s must not be null, because its fields
		/// are read directly.
		/// </summary>
		public bool Equals(CurveSettings s)
		{
			bool eq = true;
			eq = eq && s.colorIndex == this.colorIndex;
			eq = eq && s.filled		== this.filled;
			eq = eq && s.signalId	== this.signalId;
			eq = eq && s.width		== this.width;
			return eq;
		}
	}
}
