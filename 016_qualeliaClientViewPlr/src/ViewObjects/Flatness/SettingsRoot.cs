/*
 * Gathers the flatness rotor view's six settings groups under one FlatnessRotorView XML element
 * and passes load, save and clone calls to each group in a fixed order. It also derives positions
 * along the band from the rotor widths and the axis options: span start and end, each rotor's
 * start and centre, and the base axis limits. With bandWidthDivided the span is centred on zero;
 * otherwise it starts at zero.
 */
using System;
using System.Xml;


namespace qualelia.Client.View.Plr.ViewObjects.Flatness
{
    class Settings
    {
        // ================= data
        public SettingsGeneral general;
        public SettingsPrint print;
        public SettingsAxes axes;
        public SettingsColor color;
        public SettingsRotor rotor;
        public SettingsFeatures features;

        // ================= methods
        public Settings()
        {
            general = new SettingsGeneral();
            print = new SettingsPrint();
            axes = new SettingsAxes();
            color = new SettingsColor();
            // The rotor list is first sized from the general group's count as it stands at
            // construction. A later LoadFromXml rebuilds that list from the XML, so its length
            // then follows the saved entries.
            rotor = new SettingsRotor(general.rotorCount);
            features = new SettingsFeatures();
        }

        public void LoadFromXml(XmlNode xmlIn)
        {
            // Only the FlatnessRotorView child is read; if it is missing, every group keeps its
            // current values.
            xmlIn = xmlIn["FlatnessRotorView"];
            if (xmlIn != null)
            {
                general.LoadFromXml(xmlIn);
                print.LoadFromXml(xmlIn);
                axes.LoadFromXml(xmlIn);
                color.LoadFromXml(xmlIn);
                rotor.LoadFromXml(xmlIn);
                features.LoadFromXml(xmlIn);
            }
        }

        public void SaveToXml(XmlTextWriter xmlOut)
        {
            xmlOut.WriteStartElement("FlatnessRotorView");

            general.SaveToXml(xmlOut);
            print.SaveToXml(xmlOut);
            axes.SaveToXml(xmlOut);
            color.SaveToXml(xmlOut);
            rotor.SaveToXml(xmlOut);
            features.SaveToXml(xmlOut);

            xmlOut.WriteEndElement();
        }

        public Settings Clone()
        {
            // Each group of the new instance is replaced by a clone of the matching group from
            // this one.
            Settings set = new Settings();

            set.general = this.general.Clone();
            set.print = this.print.Clone();
            set.axes = this.axes.Clone();
            set.color = this.color.Clone();
            set.rotor = this.rotor.Clone();
            set.features = this.features.Clone();

            return set;
        }

        public double GetRotorId(int index)
        {
            if (index < 0 || index > this.rotor.entries.Count) return double.NaN;
            double value;
            // With baseRelative the id is an ordinal. When divided it is -rotorCount/2 + index
            // using integer division, so with 5 rotors index 0 gives -2 and index 4 gives 2; when
            // undivided it is index + 1. Otherwise the id is the rotor's centre position.
            if (this.axes.baseRelative)
            {
                if (this.axes.bandWidthDivided)
                    value = -this.general.rotorCount / 2 + index;
                else
                    value = index + 1;
            }
            else
            {
                value = this.GetRotorCenter(index);
            }
            return value;
        }

        public double GetRotorMin(int index)
        {
            if (index < 0 || index > this.rotor.entries.Count) return double.NaN;
            // Adds the widths of all earlier rotors to the span start. With five rotors of 0.1 on
            // a divided axis, index 2 gives -0.25 + 0.2 = -0.05.
            double value = GetRotorMin();
            for (int i = 0; i < index; i++) value += this.rotor.entries[i].Width;
            return value;
        }

        public double GetRotorCenter(int index)
        {
            if (index < 0 || index >= this.rotor.entries.Count) return double.NaN;
            double value = GetRotorMin(index);
            // Adds half the rotor's own width; index 2 in that example gives -0.05 + 0.05 = 0.0.
            value += this.rotor.entries[index].Width / 2d;
            return value;
        }

        private double GetRotorMin()
        {
            double value = 0.0;
            foreach (SettingsRotor.Entry entry in this.rotor.entries) value += entry.Width;
            // A divided axis centres the span on zero, so a total width of 0.5 gives -0.25; an
            // undivided span starts at 0.
            value = this.axes.bandWidthDivided ? -value / 2d : 0.0;
            return value;
        }

        private double GetRotorMax()
        {
            double value = 0.0;
            foreach (SettingsRotor.Entry entry in this.rotor.entries) value += entry.Width;
            // Total width, or half of it when divided, matching GetRotorMin; a total of 0.5 gives
            // 0.25.
            if (this.axes.bandWidthDivided) value /= 2d;
            return value;
        }

        /// <summary>
        /// Base-relative limits come from the rotor span. Otherwise they come from axes.bandWidth,
        /// centred on zero when divided.
        /// </summary>
        public double GetBaseMin()
        {
            double value = 0.0;
            if (this.axes.baseRelative)
                value = this.GetRotorMin();
            else
                value = this.axes.bandWidthDivided ? -this.axes.bandWidth / 2d : 0.0;
            return value;
        }

        /// <summary>
        /// Upper counterpart of GetBaseMin: the rotor span end, or bandWidth (halved when divided).
        /// </summary>
        public double GetBaseMax()
        {
            double value;
            if (this.axes.baseRelative)
                value = this.GetRotorMax();
            else
                value = this.axes.bandWidthDivided ? this.axes.bandWidth / 2d : this.axes.bandWidth;
            return value;
        }
    }
}
