/*
 * Holds a list of signal ids plus a level flag for a trigger pool. It compares itself with another
 * pool, and writes to or reads from XML under a TriggerPool element holding LevelTrigger and a
 * Signals list of Id children.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using qualelia.Utility;

namespace qualelia.Server.Archiver
{
    [Serializable]
    public class TriggerPoolConfiguration
    {
        public bool LevelTrigger;

        public List<SignalId> Signals;

        public TriggerPoolConfiguration()
        {
            LevelTrigger = false;
            Signals = new List<SignalId>();
        }

        /// <summary>
        /// Order matters: the same ids in a different order are not the same. LoadFromXml sorts the
        /// list, so loaded lists compare in a fixed order.
        /// </summary>
        public bool IsSame(TriggerPoolConfiguration config)
        {
            if (LevelTrigger != config.LevelTrigger)
                return false;
            if (Signals.Count != config.Signals.Count)
                return false;
            for (int i = 0; i < Signals.Count; ++i)
            {
                if (Signals[i] != config.Signals[i])
                    return false;
            }
            return true;
        }

        public void SaveToXml(XmlWriter xmlOut)
        {
            xmlOut.WriteStartElement(@"TriggerPool");
            XmlHelper.AddElement(xmlOut, "LevelTrigger", LevelTrigger);
            xmlOut.WriteStartElement(@"Signals");
            foreach (SignalId signal in Signals)
            { 
                XmlHelper.AddElement(xmlOut, "Id", signal.ToString());
            }
            xmlOut.WriteEndElement(); //Signals
            xmlOut.WriteEndElement(); //TriggerPool
        }

        public void LoadFromXml(XmlNode parentNode, int version)
        {
            // A missing TriggerPool element leaves the current values untouched.
            XmlNode node = parentNode["TriggerPool"];
            if (node == null)
                return;
            LevelTrigger = XmlHelper.LoadElementBool(node, "LevelTrigger", LevelTrigger);
            XmlElement el = node["Signals"];
            if (el != null)
            {
                XmlNodeList nl = el.GetElementsByTagName("Id");
                bool valid;
                foreach (XmlElement e in nl)
                {
                    // Ids that fail to parse are skipped without error; parsed ones are appended
                    // to any ids already in Signals.
                    SignalId s = SignalId.Parse(e.InnerText, out valid);
                    if (valid) Signals.Add(s);
                }
            }
            Signals.Sort(); //sorts on SignalId
        }
    }
}
