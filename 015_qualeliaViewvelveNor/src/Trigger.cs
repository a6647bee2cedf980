/*
 * Defines a signal trigger and a camera command as pairs: a plain settings object that can be
 * copied, compared, painted as text and stored as XML, and a live object that holds the current
 * settings and the provider reference they need. The live Trigger is registered with a
 * TwoPassProvider under its channel Id by ApplySettings, is handed the channel through
 * ChannelInfo, and is then polled with AdvanceTime at rising times to learn where the signal
 * crossed the level. Each polling call remembers the last sample value and time, so crossings that
 * span two calls are still found. Dispose releases the provider reference; Command follows the
 * same apply, copy and dispose pattern for its Action.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using qualelia.Client.Data;
using qualelia.View.Utility;

namespace qualelia.View.velveNor
{
    /// <summary>
    /// A trigger condition: the signal Id crossing Level on the given flank. An empty Id never fires.
    /// Name is the signal's display name, kept for painting.
    /// </summary>
    internal class TriggerSettings : IEquatable<TriggerSettings>
    {
        public string Id;
        public string Name;
        public Flank Flank;
        public double Level;

        public TriggerSettings()
        {
            Id = "";
            Name = "";
            Flank = Flank.Up;
            Level = 0.5;
        }

        public TriggerSettings Clone()
        {
            // Every field is a string, an enum or a double, so the shallow copy shares nothing the
            // copy could change in the original.
            return (TriggerSettings)MemberwiseClone();
        }

        public bool Equals(TriggerSettings s)
        {
            // Name is left out, so two settings that differ only in display name compare equal.
            return s != null && Id == s.Id && Flank == s.Flank && Level == s.Level;
        }

        private string FlankText
        {
            // Flank is treated as bit flags elsewhere, so any value other than exactly Up or
            // exactly Down gets the two-way arrow.
            get { return Flank == Flank.Up ? "\u2191" : Flank == Flank.Down ? "\u2193" : "\u2195"; }
        }

        /// <summary>Draws "name flank level" into bounds; returns the width used.</summary>
        public int Paint(Graphics gfx, Brush brush, Font font, Rectangle bounds)
        {
            string text = ToString();
            Size s = TextRenderer.MeasureText(text, font);
            // Centers the text vertically; a 12-pixel-high text in a 20-pixel box at Y 100 is
            // drawn at Y 104.
            int y = bounds.Y + (bounds.Height - s.Height) / 2;
            // Graphics.Clip hands back a Region object the caller owns, so the saved clip is put
            // back and then disposed.
            Region regOld = gfx.Clip;
            gfx.SetClip(bounds);
            gfx.DrawString(text, font, brush, bounds.X, y);
            gfx.Clip = regOld;
            regOld.Dispose();
            // The width is capped at the bounds because the clip hides anything wider.
            return Math.Min(s.Width, bounds.Width);
        }

        public void SaveToXml(XmlTextWriter xmlOut)
        {
            xmlOut.WriteStartElement("Trigger");
            XmlHelper.AddElement(xmlOut, "ChannelId", Id);
            XmlHelper.AddElement(xmlOut, "Name", Name);
            // Flank is written as its integer value, which LoadFromXml casts back without range
            // checking.
            XmlHelper.AddElement(xmlOut, "Flank", (int)Flank);
            XmlHelper.AddElement(xmlOut, "Level", Level);
            xmlOut.WriteEndElement();
        }

        public static TriggerSettings LoadFromXml(XmlNode xmlIn)
        {
            TriggerSettings ts = new TriggerSettings();
            // Takes the parent node and looks for its Trigger child; a null node or a missing
            // child returns the defaults, and each missing element falls back to its default.
            xmlIn = xmlIn == null ? null : xmlIn["Trigger"];
            if (xmlIn != null)
            {
                ts.Id = XmlHelper.LoadElementString(xmlIn, "ChannelId", ts.Id);
                ts.Name = XmlHelper.LoadElementString(xmlIn, "Name", ts.Name);
                ts.Flank = (Flank)XmlHelper.LoadElementInt(xmlIn, "Flank", (int)ts.Flank);
                ts.Level = XmlHelper.LoadElementDouble(xmlIn, "Level", ts.Level);
            }
            return ts;
        }

        public override string ToString()
        {
            if (string.IsNullOrEmpty(Id))
                return "-";
            // Example: Name "Speed", Flank Up, Level 0.5 gives "Speed ↑ 0.5"; Level uses the
            // current culture, so the decimal separator may differ.
            return (string.IsNullOrEmpty(Name) ? Id : Name) + " " + FlankText + " " + Level.ToString();
        }
    }

    /// <summary>
    /// Watches its signal and reports the times of the samples at which it crossed the level on the
    /// set flank, reading all samples since the previous time step.
    /// </summary>
    internal class Trigger : TwoPassProvidable
    {
        private TriggerSettings settings;
        private IChannelInfo info;
        /// <summary>
        /// NaN means no reference sample yet, so the next AdvanceTime only seeds the value and
        /// cannot fire.
        /// </summary>
        private double prevValue;
        /// <summary>
        /// The timeRef of the last call that had data; the next read starts one tick after it.
        /// </summary>
        private long prevTime;

        public Trigger()
        {
            settings = new TriggerSettings();
            prevValue = double.NaN;
        }

        public IChannelInfo ChannelInfo
        {
            set
            {
                info = value;
                // A new channel makes the old last value meaningless, so the next call reseeds.
                prevValue = double.NaN;
            }
        }

        public List<DateTime> AdvanceTime(long timeRef)
        {
            List<DateTime> fired = new List<DateTime>();
            // Without a usable channel nothing fires and prevTime is left unchanged.
            if (info == null || !info.Valid || info.Data == null)
                return fired;

            // On the first call, or when time jumps backwards, the value at timeRef becomes the
            // reference and no crossings are reported; if that value is NaN, the next call seeds
            // again.
            if (double.IsNaN(prevValue) || timeRef < prevTime)
                prevValue = info.Data.GetValue(timeRef);
            else
            {
                TimeRange range = new TimeRange(prevTime + 1, timeRef);
                IChannelDataIterator it = info.Data.Read(ref range);
                for (; it != null && !it.IsEob(); it.Next())
                {
                    double value = it.CurrentValue;
                    // With Level 0.5, 0.2 then 0.7 is an up crossing, and so is 0.2 then 0.5; 0.5
                    // then 0.7 is not, since the previous value must be strictly below the level.
                    bool up = prevValue < settings.Level && value >= settings.Level;
                    bool down = prevValue > settings.Level && value <= settings.Level;
                    if ((up && (settings.Flank & Flank.Up) != 0) || (down && (settings.Flank & Flank.Down) != 0))
                        fired.Add(new DateTime(it.CurrentX));
                    // NaN samples never meet either comparison and do not replace the reference,
                    // so 0.2, NaN, 0.7 still fires at the 0.7 sample.
                    if (!double.IsNaN(value))
                        prevValue = value;
                }
            }
            prevTime = timeRef;
            return fired;
        }

        public void ApplySettings(TwoPassProvider provider, TriggerSettings s)
        {
            // Only a change of Id touches the provider; a change of level or flank keeps the
            // registration and the last value.
            if (s.Id != settings.Id)
            {
                if (!string.IsNullOrEmpty(settings.Id))
                    provider.RemoveReference(settings.Id);
                info = null;
                prevValue = double.NaN;
                if (!string.IsNullOrEmpty(s.Id))
                    provider.AddReference(s.Id, this);
            }
            // Stores s itself, not a copy, so the caller must not change that object afterwards.
            settings = s;
        }

        public TriggerSettings CreateSettings()
        {
            // Returns a copy so an editor can change it without touching the running trigger.
            return settings.Clone();
        }

        public void Dispose(TwoPassProvider provider)
        {
            if (!string.IsNullOrEmpty(settings.Id))
                provider.RemoveReference(settings.Id);
            // Resetting to empty settings makes a second Dispose release nothing.
            settings = new TriggerSettings();
            info = null;
        }

        public override string ToString()
        {
            return settings.ToString();
        }
    }

    /// <summary>What a rule does with one tile: which camera it shows and how (the action).</summary>
    internal class CommandSettings
    {
        public CommandSettings()
        {
            CamId = "";
            Action = new ActionSettings();
            KeyFrameOnly = false;
        }

        public string CamId { get; set; }
        public ActionSettings Action { get; set; }
        public bool KeyFrameOnly { get; set; }

        public void SaveToXml(XmlTextWriter xmlOut)
        {
            xmlOut.WriteStartElement("Command");
            XmlHelper.AddElement(xmlOut, "ChannelId", CamId);
            XmlHelper.AddElement(xmlOut, "KeyFrameOnly", KeyFrameOnly);
            Action.SaveToXml(xmlOut);
            xmlOut.WriteEndElement();
        }

        public static CommandSettings LoadFromXml(XmlNode xmlIn)
        {
            CommandSettings cs = new CommandSettings();
            cs.CamId = XmlHelper.LoadElementString(xmlIn, "ChannelId", cs.CamId);
            cs.KeyFrameOnly = XmlHelper.LoadElementBool(xmlIn, "KeyFrameOnly", cs.KeyFrameOnly);
            // Unlike TriggerSettings.LoadFromXml, this takes the Command element itself; the
            // Action is read only when an Action child exists, otherwise the default stays.
            if (xmlIn["Action"] != null)
                cs.Action = ActionSettings.LoadFromXml(xmlIn);
            return cs;
        }
    }

    internal class Command
    {
        private Action action;
        private CommandSettings settings;

        public Command()
        {
            action = new Action();
            settings = new CommandSettings();
        }

        public Action Action { get { return action; } }
        public string CameraId { get { return settings.CamId; } }
        public bool KeyFrameOnly { get { return settings.KeyFrameOnly; } }

        public void ApplySettings(TwoPassProvider provider, CommandSettings s)
        {
            // Copies s with a cloned Action, so the caller's object and the command never share
            // the Action settings.
            settings = new CommandSettings() { CamId = s.CamId, KeyFrameOnly = s.KeyFrameOnly, Action = s.Action.Clone() };
            action.ApplySettings(provider, settings.Action);
        }

        public CommandSettings CreateSettings()
        {
            // Hands out a fresh copy with its own Action clone for the same reason.
            return new CommandSettings() { CamId = settings.CamId, KeyFrameOnly = settings.KeyFrameOnly, Action = settings.Action.Clone() };
        }

        public void Dispose(TwoPassProvider provider)
        {
            action.Dispose(provider);
        }
    }
}
