/*
 * Holds the settings of a TDC interface link: its own and partner names, a software version and
 * two flags. These are stored as XML after the base link data. Text settings are cut to fixed
 * lengths whenever they are set, including while loading.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms;

using qualelia.Utility;
using System.Xml;
using System.Collections.Generic;

namespace qualelia.IoConfiguration
{
    [Serializable()]
    public partial class CFobTDCInterfaceLink : LinkBase, ISDCInterfaceLink
    {
        protected String ownName;
        protected String partnerName;
        protected String softwareVersion;
        protected Boolean bRestartBgtDetection;
        protected Boolean bAutoDisableSignals;

        public CFobTDCInterfaceLink(Int32 nr, InterfaceNode parentConfiguration, LinkDirection link) : base(nr, parentConfiguration, link)
        {
            // Room for eight module links is reserved up front; GetModuleCount reports how many
            // are actually held.
            this.moduleLinks = new List<SignalLink>(8);
            this.bRestartBgtDetection = false;
            // InitDefaults runs after the restart flag is cleared, so any value it assigns wins.
            this.InitDefaults();
        }

        public virtual String OwnName
        {
            get { return ownName; }
            set
            {
                // Names keep at most six characters, so "ABCDEFGH" is stored as "ABCDEF". A null
                // value throws here at value.Length.
                if (value.Length > 6)
                    value = value.Substring(0, 6);
                ownName = value;
            }
        }

        public virtual String PartnerName
        {
            get { return partnerName; }
            set
            {
                if (value.Length > 6)
                    value = value.Substring(0, 6);
                partnerName = value;
            }
        }

        public virtual String SoftwareVersion
        {
            get { return softwareVersion; }
            set
            {
                // Versions keep at most four characters.
                if (value.Length > 4)
                    value = value.Substring(0, 4);
                softwareVersion = value;
            }
        }

        public virtual bool AutoDisableOnBrokenLink
        {
            get { return bAutoDisableSignals; }
            set { bAutoDisableSignals = value; }
        }

        public virtual bool EnableRestartBgtDetection
        {
            get { return bRestartBgtDetection; }
            set { bRestartBgtDetection = value; }
        }

        /// <summary>
        /// Comes from the interface's name, not from OwnName.
        /// </summary>
        public virtual String FullName
        {
            get { return Interface.Name; }
        }

        public override void OnSettingsChanged(bool flag)
        {
        }

        /// <summary>
        /// Base elements are written first, then this link's five settings under fixed element
        /// names that LoadFromXml reads back.
        /// </summary>
        protected override XmlElement SaveToXml(XmlDocument doc, bool isQualeliaXPlorerRunning)
        {
            XmlElement elem = null;
            elem = base.SaveToXml(doc, isQualeliaXPlorerRunning);
            XmlHelper.AddElement(elem, "OwnName", ownName);
            XmlHelper.AddElement(elem, "PartnerName", partnerName);
            XmlHelper.AddElement(elem, "SoftwareVersion", softwareVersion);
            XmlHelper.AddElement(elem, "AutoDisableSignals", bAutoDisableSignals);
            XmlHelper.AddElement(elem, "RestartBgtDetection", bRestartBgtDetection);
            return elem;
        }

        protected override void LoadFromXml(XmlNode node, int versionnumber, bool isQualeliaXPlorerRunning)
        {
            base.LoadFromXml(node, versionnumber, isQualeliaXPlorerRunning);

            // Loading goes through the properties, so over-long stored names are truncated again.
            // A missing element keeps the current value.
            OwnName = XmlHelper.LoadElementString(node, "OwnName", OwnName);
            PartnerName = XmlHelper.LoadElementString(node, "PartnerName", PartnerName);
            SoftwareVersion = XmlHelper.LoadElementString(node, "SoftwareVersion", SoftwareVersion);
            // The flags go straight into the fields because they need no checks.
            bAutoDisableSignals = XmlHelper.LoadElementBool(node, "AutoDisableSignals", bAutoDisableSignals);
            bRestartBgtDetection = XmlHelper.LoadElementBool(node, "RestartBgtDetection", bRestartBgtDetection);
        }

        protected override int GetModuleCount()
        {
            return moduleLinks.Count;
        }
    }
}//namespace qualelia
