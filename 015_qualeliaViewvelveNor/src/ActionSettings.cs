/*
 * ActionSettings holds a playback configuration (mode, speed, offset and a TriggerSettings) that
 * can be written to and read from an Action XML element, cloned, compared, and painted as a
 * compact status strip. Action pairs a Trigger with the current settings. It records when the
 * trigger last fired from the times that AdvanceTime returns. ApplySettings installs new settings
 * and pushes the trigger part into the Trigger, clearing the fire history whenever the new
 * settings differ from the old.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

using qualelia.View.Utility;

namespace qualelia.View.velveNor
{
	//**************************************************************************
	internal class ActionSettings : IEquatable<ActionSettings>
	{
		public double Speed;
		public TimeSpan Offset;
		public ActionMode Mode;

		public TriggerSettings Trigger;

		/// <summary>
		/// Defaults are live mode at 1x speed, a five-minute offset and a fresh trigger;
		/// LoadFromXml uses them as fallbacks for missing elements.
		/// </summary>
		public ActionSettings()
		{
			Speed = 1.0;
			Mode = ActionMode.Live;
			Trigger = new TriggerSettings();
			Offset = TimeSpan.FromMinutes(5.0);
		}

		/// <summary>
		/// The element names and encodings written here (mode as an int, offset as a tick count)
		/// must match what LoadFromXml reads back.
		/// </summary>
		public void SaveToXml(XmlTextWriter xmlOut)
		{
			xmlOut.WriteStartElement("Action");

			Trigger.SaveToXml(xmlOut);
			XmlHelper.AddElement(xmlOut, "speed", Speed);
			XmlHelper.AddElement(xmlOut, "mode", (int)Mode);
			XmlHelper.AddElement(xmlOut, "offset", (double)Offset.Ticks);
			
			xmlOut.WriteEndElement();
		}

		/// <summary>
		/// Expects xmlIn to contain an Action child as SaveToXml writes it; the trigger is read
		/// from inside that same element.
		/// </summary>
		public static ActionSettings LoadFromXml(XmlNode xmlIn)
		{
			ActionSettings settings = new ActionSettings();
			
			xmlIn = xmlIn["Action"];

			settings.Trigger = TriggerSettings.LoadFromXml(xmlIn);
			settings.Speed = XmlHelper.LoadElementDouble(xmlIn, "speed", settings.Speed);
			settings.Mode = (ActionMode)XmlHelper.LoadElementInt(xmlIn, "mode", (int)settings.Mode);
			// The offset is stored as a tick count in a double, so it is cast back to long ticks.
			settings.Offset = new TimeSpan((long)XmlHelper.LoadElementDouble(xmlIn, "offset", settings.Offset.Ticks));
			
			return settings;
		}

		/// <summary>
		/// The trigger is cloned through its own Clone; the remaining fields are value types and
		/// copy directly.
		/// </summary>
		public ActionSettings Clone()
		{
			return new ActionSettings() {
				Trigger = this.Trigger.Clone(),
				Offset = Offset,
				Speed = Speed,
				Mode = Mode,
			};
		}

		/// <summary>
		/// Draws left to right and returns the width used. A play icon is drawn for Live and a
		/// pause icon otherwise. Offset mode adds text such as "( 01:02:03 ) 2x" for a 1h2m3s
		/// offset at speed 2. Other non-live modes draw "(", the trigger, then ") 2x".
		/// </summary>
		public int Paint(Graphics gfx, Brush brush, Font font, Rectangle bounds)
		{
			int x = bounds.X + 2; int y; Size s;
			// The Clip getter returns a copy of the region, so after it is restored at the end it
			// can be disposed.
			Region regOld = gfx.Clip;
			gfx.SetClip(bounds);
			Image img = (Mode == ActionMode.Live) ? Properties.Resources.img_play : Properties.Resources.img_pause;
			// Centres the icon vertically; bounds Y 10 and height 20 with a 16-pixel icon give y =
			// 10 + (20 - 16) / 2 = 12.
			y = bounds.Y + (bounds.Height - img.Height) / 2;
			gfx.DrawImageUnscaled(img, x, y);
			x += img.Width + 2;
			if (Mode != ActionMode.Live)
			{
				string text;
				if (Mode == ActionMode.Offset)
				{
					text = "( " + Offset.Hours.ToString("00") + ":";
					text += Offset.Minutes.ToString("00") + ":";
					text += Offset.Seconds.ToString("00") + " ) ";
					text += Speed.ToString() + "x";
					s = TextRenderer.MeasureText(text, font);
					y = bounds.Y + (bounds.Height - s.Height) / 2;
					gfx.DrawString(text, font, brush, x, y);
					x += s.Width;
				}
				else
				{
					text = "(";
					s = TextRenderer.MeasureText(text, font);
					y = bounds.Y + (bounds.Height - s.Height) / 2;
					gfx.DrawString(text, font, brush, x, y);
					x += s.Width;

					// The trigger is given the space from x to the right edge and returns its
					// drawn width, which moves x past it.
					x += Trigger.Paint(gfx, brush, font, new Rectangle(x, bounds.Top, bounds.Right - x, bounds.Height));
					
					text = ") " + Speed.ToString() + "x";
					s = TextRenderer.MeasureText(text, font);
					y = bounds.Y + (bounds.Height - s.Height) / 2;
					gfx.DrawString(text, font, brush, x, y);
					x += s.Width;
				}
			}
			gfx.Clip = regOld;
			regOld.Dispose();
			// The width includes the 2-pixel left margin, because x started at bounds.X + 2.
			return x - bounds.X;
		}

		public bool Equals(ActionSettings s)
		{
			return
				Mode == s.Mode &&
				Offset == s.Offset &&
				Speed == s.Speed &&
				Trigger.Equals(s.Trigger);
		}

		/// <summary>
		/// Yields "Live" or "Replay, &lt;offset or trigger&gt;, &lt;speed&gt;x"; the offset is
		/// shown only in Offset mode and the trigger in every other replay mode.
		/// </summary>
		public override string ToString()
		{
			string str; 
			if (Mode == ActionMode.Live)
				str = "Live";
			else
			{
				str = "Replay, ";
				str += (Mode == ActionMode.Offset) ? Offset.ToString() : Trigger.ToString();
				str += ", " + Speed.ToString() + "x";
			}
			return str;
		}
	}

	#region Action

	//**************************************************************************
	internal class Action
	{
		private Trigger trigger;
		/// <summary>
		/// DateTime.MinValue marks that the trigger has not fired since the last reset; HasFired
		/// tests for it.
		/// </summary>
		private DateTime lastFired;
		private ActionSettings settings;

		public Action()
		{
			trigger = new Trigger();
			lastFired = DateTime.MinValue;
			settings = new ActionSettings();
		}

		public Trigger Trigger
		{
			get { return trigger; }
		}

		public ActionMode Mode
		{
			get { return settings.Mode; }
		}

		public double Speed
		{
			get { return settings.Speed; }
		}

		public TimeSpan Offset
		{
			get { return settings.Offset; }
		}

		public bool HasFired
		{
			get { return (lastFired != DateTime.MinValue); }
		}

		public DateTime LastFired
		{
			get { return lastFired; }
		}

		/// <summary>
		/// The last entry of the list the trigger returns becomes LastFired; an empty list leaves
		/// the previous value in place.
		/// </summary>
		public System.Collections.Generic.List<DateTime> AdvanceTime(long timeRef)
		{
			System.Collections.Generic.List<DateTime> times = trigger.AdvanceTime(timeRef);
			if (times.Count > 0)
			{
				lastFired = times[times.Count - 1];
			}
			return times;
		}

		/// <summary>
		/// Any change in settings clears the fire history. The object s is stored as passed, not
		/// copied. Outside Trigger mode, its trigger Id is blanked before the trigger settings are
		/// applied.
		/// </summary>
		public void ApplySettings(TwoPassProvider provider, ActionSettings s)
		{
			if (!settings.Equals(s))
				lastFired = DateTime.MinValue;
			settings = s;
			if (s.Mode != ActionMode.Trigger)
				s.Trigger.Id = "";
			trigger.ApplySettings(provider, s.Trigger);
		}

		/// <summary>
		/// Clears the fire history and lets the trigger release itself through the provider.
		/// </summary>
		public void Dispose(TwoPassProvider provider)
		{
			lastFired = DateTime.MinValue;
			trigger.Dispose(provider);
		}
	}

	#endregion
}
