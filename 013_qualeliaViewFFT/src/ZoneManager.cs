/*
 * Keeps two sorted zone lists, magnitude zones on the y axis and delta zones on the x axis,
 * together with the settings types that describe them. ApplySettings reconciles each list with its
 * settings by Id. Matching zones are updated, zones without a match are removed and disposed, and
 * settings with Id -1 become new zones with the lowest free Id. AdvanceTime updates every zone to
 * a time reference and re-sorts, then chains each y zone's Max to the next zone's Min.
 * CurrentZones_X and CurrentZones_Y snapshot colours and bounds as ZoneData.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using qualelia.View.Utility;
using qualelia.Client.Data;

namespace qualelia.View.FFT
{
    struct ZoneData
    {
        public System.Drawing.Color color;
        public double min;
        public double max;
        /// <summary>
        /// The constructor and GetCurrentData leave the pixel bounds at 0.
        /// </summary>
        public int pxMin;
        public int pxMax;

        public ZoneData(System.Drawing.Color color, double min, double max)
        {
            this.min = min;
            this.max = max;
            this.color = color;
            this.pxMin = this.pxMax = 0;
        }
    }

    class ZoneManagerSettings
    {
        public List<ZoneSettings> ySettings;
        public List<DeltaZoneSettings> xSettings;

        public ZoneManagerSettings()
        {
            ySettings = new List<ZoneSettings>();
            xSettings = new List<DeltaZoneSettings>();
        }

        public void SaveToXml(XmlTextWriter xmlOut)
        {
            xmlOut.WriteStartElement("Zones");
            foreach (ZoneSettings s in ySettings)
                s.SaveToXml(xmlOut);
            foreach (DeltaZoneSettings s in xSettings)
                s.SaveToXml(xmlOut);
            xmlOut.WriteEndElement(); // close zone element
        }

        public static ZoneManagerSettings LoadFromXml(System.Xml.XmlNode node)
        {
            ZoneManagerSettings settings = new ZoneManagerSettings();
            // A missing Zones element yields empty lists rather than an error.
            node = node["Zones"];
            if (node != null)
            {
                XmlNodeList lst = node.SelectNodes("child::Zone");
                foreach (XmlNode n in lst)
                {
                    ZoneSettings s = new ZoneSettings();
                    s.LoadFromXml(n);
                    settings.ySettings.Add(s);
                }
                lst = node.SelectNodes("child::DeltaZone");
                foreach (XmlNode n in lst)
                {
                    DeltaZoneSettings s = new DeltaZoneSettings();
                    s.LoadFromXml(n);
                    settings.xSettings.Add(s);
                }
            }

            return settings;
        }

        /// <summary>
        /// Copies the lists but shares the settings objects, so a change to one entry shows in both
        /// copies.
        /// </summary>
        public ZoneManagerSettings Clone()
        {
            return new ZoneManagerSettings()
            {
                xSettings = new List<DeltaZoneSettings>(xSettings),
                ySettings = new List<ZoneSettings>(ySettings)
            };
        }
    }
    /// <summary>
    /// Class to manage zones. It stores the zone settings and maintains a list of applied Zones.
    /// </summary>
    class ZoneManager
    {
        private List<IZone> yZones;             // zones on the yAxis (magnitude)
        private List<IZone> xZones;             // zones on the xAxis (delta zones)

        public ZoneManager()
        {
            yZones = new List<IZone>();
            xZones = new List<IZone>();
        }

        public void Dispose(DelayProvider provider)
        {
            foreach (IZone z in yZones)
                z.Dispose(provider);
            foreach (IZone z in xZones)
                z.Dispose(provider);
        }

        public ZoneManagerSettings CreateSettings()
        {
            ZoneManagerSettings settings = new ZoneManagerSettings();
            // Ids restart at 0 for each list and follow the current sort order. Each zone is
            // handed its new Id through SettingsClone.
            int id = 0;
            foreach (IZone z in yZones)
                settings.ySettings.Add((ZoneSettings)z.SettingsClone(id++));     // a clone is necessary to be able to store settings in the undo/redo list
            id = 0;
            foreach (IZone z in xZones)
                settings.xSettings.Add((DeltaZoneSettings)z.SettingsClone(id++));  // a clone is necessary to be able to store settings in the undo/redo list
            return settings;
        }
        public void SaveToXml(XmlTextWriter xmlOut)
        {
            CreateSettings().SaveToXml(xmlOut);
        }

        public void ApplySettings(ZoneManagerSettings settings, DelayProvider provider)
        {
            // Copies the typed list into an IZoneSettings list for the shared helper.
            List<IZoneSettings> xList = new List<IZoneSettings>(settings.ySettings.Count);
            settings.ySettings.ForEach(zs => xList.Add(zs));
            ApplySettings(yZones, xList, provider);

            xList = new List<IZoneSettings>(settings.xSettings.Count);
            settings.xSettings.ForEach(dzs => xList.Add(dzs));
            ApplySettings(xZones, xList, provider);

            // Sorting must come before UpdateMaxY, which relies on ascending order.
            yZones.Sort();
            UpdateMaxY();
            xZones.Sort();
        }
         
        /// <summary>
        /// Returns the lowest unused non-negative Id: ids {0,2} give 1, and ids {0,1} give 2.
        /// </summary>
        private int NewId(List<IZone> zones)
        {
            for (int i = 0; i < zones.Count; i++)
                if (!zones.Exists(z => z.Id == i))
                    return i;

            return zones.Count;
        }

        //Update zoneList : add new zones (id=-1) and remove old ones (not in settingsList).
        private void ApplySettings(List<IZone> zoneList, List<IZoneSettings> settingsList, DelayProvider provider)
        {
            // Update existing zones
            IZoneSettings s;
            // Removals are collected first, because the list cannot be modified while it is being
            // enumerated.
            List<IZone> deleteList = new List<IZone>();
            foreach (IZone zone in zoneList)
            {
                // Settings with Id -1 match no zone here, since zones are given non-negative ids
                // from NewId.
                s = settingsList.Find(s1 => s1.Id == zone.Id);
                if (s == null)
                    deleteList.Add(zone);
                else
                    zone.ApplySettings(s, provider);
            }
            // delete removed zones
            foreach (IZone zone in deleteList)
            {
                zoneList.Remove(zone);
                zone.Dispose(provider);
            }

            // create new zones
             List<IZoneSettings> list = settingsList.FindAll( s1 => s1.Id == -1 );
             foreach (IZoneSettings s1 in list)
             {
                 // The Id is written into the settings object, which is shared with the caller's
                 // ZoneManagerSettings. Each zone is added before the next NewId call, so the ids
                 // stay distinct.
                 s1.Id = NewId(zoneList);
                 // Anything that is not a ZoneSettings goes to DeltaZone, whose ApplySettings
                 // throws ArgumentException for any other settings type.
                 if (s1 is ZoneSettings)
                    zoneList.Add(new Zone(s1, provider));
                 else
                     zoneList.Add(new DeltaZone(s1, provider));
             }
        }

        /// <summary>
        /// Bounds can move on each update, so both lists are re-sorted, and y Max values are
        /// recomputed after the sort.
        /// </summary>
        public void AdvanceTime(long timeRef)
        {
            foreach (IZone z in yZones)
                z.Update(timeRef);
            yZones.Sort();
            UpdateMaxY();

            foreach (IZone z in xZones)
                z.Update(timeRef);
            xZones.Sort();
        }

        private void UpdateMaxY()
        {
            // update max of Zone : max value of a zone is the low value of the next zone.
            if (yZones.Count > 0)
            {
                // Zones with Min 0, 10 and 20 end up with Max 10, 20 and double.MaxValue. Every y
                // zone must be a Zone for the cast.
                for (int i = 1; i < yZones.Count; i++)
                    ((Zone)yZones[i-1]).Max = yZones[i].Min;

                ((Zone)yZones[yZones.Count - 1]).Max = double.MaxValue;
            }

        }
        private ZoneData[] GetCurrentData(List<IZone> zones)
        {
            ZoneData[] data = new ZoneData[zones.Count];
            for (int i = 0; i < zones.Count; i++)
                data[i] = new ZoneData(zones[i].Color, zones[i].Min, zones[i].Max);
            return data;
        }

        public ZoneData[] CurrentZones_X
        {
            get { return GetCurrentData(xZones); }
        }
        public ZoneData[] CurrentZones_Y
        {
            get { return GetCurrentData(yZones); }
        }

        /// <summary>
        /// Appends to the caller's list without clearing or removing duplicates, and skips zones
        /// with no channel.
        /// </summary>
        public void GetChannels(List<string> channels)
        {
            string s;
            foreach (IZone z in xZones)
            {
                s = z.ChannelId;
                if (!string.IsNullOrEmpty(s))
                    channels.Add(s);
            }

            foreach (IZone z in yZones)
            {
                s = z.ChannelId;
                if (!string.IsNullOrEmpty(s))
                    channels.Add(s);
            }
        }

    }
}
