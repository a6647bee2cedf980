/*
 * Keeps the per-rotor settings list for the flatness rotor view. Each Entry stores a width, a grid
 * flag and three channel ids (value, color, profile), and an IdMode number chooses which of the
 * three the IControlSignalsEntry members read and write. The list is saved as a RotorConfig
 * element with one Rotor child per entry. Loading also accepts an older Rotors layout and an
 * optional rotorWidth element that sets every width.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using qualelia.View.Utility;
using qualelia.Client.Data;


namespace qualelia.Client.View.Plr.ViewObjects.Flatness
{
  class SettingsRotor
  {
    
    internal class Entry : IControlSignalsEntry
    {
      
        private bool grid;
        private double width;
        /// <summary>
        /// Selects the id that ChannelId and ChannelName use: 0 for value, 1 for color, any other
        /// number for profile. It starts at 0, so a new entry addresses the value id.
        /// </summary>
        private int idMode;
        private string idValue;
        private string idColor;
        private string idProfile;
        private IChannelIdParser idParser;

      
        public Entry()
        {
        // New entries are 0.1 wide, with no grid and empty ids.
        this.width = 0.1;
        this.grid = false;
        this.idValue = "";
        this.idColor = "";
        this.idProfile = "";
      }

      
        public bool Grid
        {
            get { return this.grid; }
            set { this.grid = value; }
        }
        
        public double Width
        {
            get { return this.width; }
            set { this.width = value; }
        }
        
        public string IdProfile
      {
            get { return this.idProfile; }
            set { this.idProfile = value; }
        }
        
        public string IdColor
      {
            get { return this.idColor; }
            set { this.idColor = value; }
        }
        
        public string IdValue
      {
            get { return this.idValue; }
            set { this.idValue = value; }
        }
    
        public int IdMode
      {
            set { this.idMode = value; }
        }
        
        public IChannelIdParser IdParser
      {
            set { this.idParser = value; }
        }

        /// <summary>
        /// When a parser is set, returns the display name of the id chosen by idMode, else the raw
        /// id. The setter stores the raw value through ChannelId.
        /// </summary>
        public string ChannelName
        {
            get
            {
                if (this.idMode == 0)
                {
                    if (this.idParser != null) return this.idParser.GetDisplayName(this.idValue);
                    return this.idValue;
                }
                else if (this.idMode == 1)
                {
                    if (this.idParser != null) return this.idParser.GetDisplayName(this.idColor);
                    return this.idColor;
                }
                else
                {
                    if (this.idParser != null) return this.idParser.GetDisplayName(this.idProfile);
                    return this.idProfile;
                }
            }
            set { this.ChannelId = value; }
        }

        public string ChannelId
        {
            get
            {
                if (this.idMode == 0) return this.idValue;
                if (this.idMode == 1) return this.idColor;
                return this.idProfile;
            }
            set
            {
                if (this.idMode == 0) this.idValue = value;
                else if (this.idMode == 1) this.idColor = value;
                else this.idProfile = value;
            }
        }
        
        /// <summary>
        /// The three ids are written as same-named ChannelId elements in a fixed order. LoadFromXml
        /// tells them apart only by position, so the order must stay value, color, profile.
        /// </summary>
        public void SaveToXml(XmlTextWriter xmlOut)
      {
            xmlOut.WriteStartElement("Rotor");

            XmlHelper.AddElement(xmlOut, "grid", this.grid);
            XmlHelper.AddElement(xmlOut, "width", this.width);
            XmlHelper.AddElement(xmlOut, "ChannelId", this.idValue);
            XmlHelper.AddElement(xmlOut, "ChannelId", this.idColor);
            XmlHelper.AddElement(xmlOut, "ChannelId", this.idProfile);

            xmlOut.WriteEndElement();
        }
        
        /// <summary>
        /// Starts from a default entry, so missing grid or width elements keep false and 0.1, and
        /// absent ChannelId positions keep empty ids. For example, two ChannelId children set value
        /// and color but leave profile empty.
        /// </summary>
        public static Entry LoadFromXml(XmlNode xmlIn)
      {
            Entry set = new Entry();
 
            set.grid = XmlHelper.LoadElementBool(xmlIn, "grid", set.grid);
            set.width = XmlHelper.LoadElementDouble(xmlIn, "width", set.width);
            XmlNodeList list = xmlIn.SelectNodes("child::ChannelId");
            if (list.Count > 0) set.idValue = list[0].InnerText;
            if (list.Count > 1) set.idColor = list[1].InnerText;
            if (list.Count > 2) set.idProfile = list[2].InnerText;

            return set;
        }

        /// <summary>
        /// Copies the grid flag, width and three ids that SaveToXml persists.
        /// </summary>
        public Entry Clone()
        {
            Entry c = new Entry();
            c.grid = this.grid;
            c.width = this.width;
            c.idValue = this.idValue;
            c.idColor = this.idColor;
            c.idProfile = this.idProfile;
            return c;
        }
  }

  
    public List<Entry> entries;

  
    /// <summary>
    /// Fills the list with count default entries.
    /// </summary>
    public SettingsRotor(int count)
    {
      this.entries = new List<Entry>(count);
      for (int i = 0; i < count; ++i) this.entries.Add(new Entry());
    }

    /// <summary>
    /// Maps 0, 1 and 2 to the value, color and profile ids, the same numbering IdMode uses. Any
    /// other number returns null rather than the profile ids.
    /// </summary>
    public string[] GetIds(int i)
    {
        if (i == 0) return this.GetValueIds();
        if (i == 1) return this.GetColorIds();
        if (i == 2) return this.GetProfileIds();
        return null;
    }

    public string[] GetValueIds()
    {
        string[] ids = new string[this.entries.Count];
        for (int i = 0; i < ids.Length; i++) ids[i] = this.entries[i].IdValue;
        return ids;
    }

    public string[] GetColorIds()
    {
        string[] ids = new string[this.entries.Count];
        for (int i = 0; i < ids.Length; i++) ids[i] = this.entries[i].IdColor;
        return ids;
    }

    public string[] GetProfileIds()
    {
        string[] ids = new string[this.entries.Count];
        for (int i = 0; i < ids.Length; i++) ids[i] = this.entries[i].IdProfile;
        return ids;
    }

    public void LoadFromXml(XmlNode xmlIn)
    {
        // rotors
        this.entries.Clear();
        // The list has just been cleared, so if neither RotorConfig nor Rotors exists the result
        // has no entries.
        XmlNode nodeR = xmlIn["RotorConfig"];
        if (nodeR != null)
        {
            XmlNodeList list = nodeR.SelectNodes("child::Rotor");
            foreach (XmlNode e in list) entries.Add(Entry.LoadFromXml(e));
        }
        else
        {
            // Older layout: Count creates default entries, then each Channel sets the value id of
            // the entry at its Nr, or of entry 0 when Nr is missing. Color and profile ids stay
            // empty.
            nodeR = xmlIn["Rotors"];
            if (nodeR != null)
            {
                int count = int.Parse(nodeR.Attributes["Count"].Value);
                for (int i = 0; i < count; i++) entries.Add(new Entry());

                XmlNodeList list = nodeR.SelectNodes("child::Channel");
                foreach (XmlNode el in list)
                {
                    XmlNode nodeNr = el.Attributes.GetNamedItem("Nr");
                    int number = nodeNr == null ? 0 : int.Parse(nodeNr.Value);
                    string idValue = el.Attributes.GetNamedItem("Id").Value;
                    entries[number].IdValue = idValue;
                }
            }
        }

        // deferred attributes
        {
            // This runs after the entries are built, so a rotorWidth element overrides every
            // entry's width, including widths read from RotorConfig. A NaN result means the
            // element was absent.
            double dw = XmlHelper.LoadElementDouble(xmlIn, "rotorWidth", double.NaN);
            if (!double.IsNaN(dw)) foreach (var e in this.entries) e.Width = dw;
        }
    }

    public void SaveToXml(XmlTextWriter xmlOut)
    {
        xmlOut.WriteStartElement("RotorConfig");

        foreach (Entry el in this.entries) el.SaveToXml(xmlOut);

        xmlOut.WriteEndElement();
    }

    public SettingsRotor Clone()
    {
      // The constructor's default entries are removed so the copy holds exactly one clone per
      // source entry, in the same order.
      SettingsRotor c = new SettingsRotor(this.entries.Count);
      c.entries.Clear();
      foreach (var entry in this.entries)
      {
        c.entries.Add(entry.Clone());
      }
      return c;
    }

    }
}
