/*
 * Holds the chart layout options: which axis the base runs along, whether the base and value
 * directions are flipped, whether planes are shown and how many, and two back-plane center
 * factors. Every instance starts from fixed factors and the stored profile. XML loading then
 * overrides whatever the node contains, so profile values act as defaults for documents. The
 * profile round trip covers only alignment, flips and planes. The two back-plane factors live only
 * in XML and otherwise stay 0.75 and 0.25.
 */
using System.Xml;
using qualelia.View.Utility;
namespace qualelia.View.FFT
{
    class LayoutSettings
    {
        private const string section = "Layout";
        public Alignment baseAlign;
        public bool baseFlipped;
        public bool valueFlipped;

        public bool showPlanes;
        public int planeCount;

        public double fctBackPlaneCenterH;
        public double fctBackPlaneCenterV;

        /// <summary>
        /// Always the axis opposite to baseAlign, so only baseAlign is stored. Setting ValueAlign
        /// to Vertical stores Horizontal in baseAlign, and any baseAlign other than Horizontal
        /// reads as Horizontal here.
        /// </summary>
        public Alignment ValueAlign
        {
            get { return this.baseAlign == Alignment.Horizontal ? Alignment.Vertical : Alignment.Horizontal; }
            set { this.baseAlign = value == Alignment.Horizontal ? Alignment.Vertical : Alignment.Horizontal; }
        }

        /// <summary>
        /// The factors are set before the profile read, which never touches them, so a new instance
        /// keeps 0.75 and 0.25 unless XML replaces them.
        /// </summary>
        public LayoutSettings()
        {
            this.fctBackPlaneCenterH = 0.75;
            this.fctBackPlaneCenterV = 0.25;
            this.LoadFromRegistry();
        }
        /// <summary>
        /// The new instance first reads the profile in its constructor, then every field is
        /// overwritten from this instance, so the copy does not depend on what is stored.
        /// </summary>
        public LayoutSettings Clone()
        {
            LayoutSettings destination = new LayoutSettings();
            destination.baseAlign = this.baseAlign;
            destination.baseFlipped = this.baseFlipped;
            destination.valueFlipped = this.valueFlipped;
            destination.planeCount = this.planeCount;
            destination.showPlanes = this.showPlanes;
            destination.fctBackPlaneCenterH = this.fctBackPlaneCenterH;
            destination.fctBackPlaneCenterV = this.fctBackPlaneCenterV;
            return destination;
        }
        public void LoadFromRegistry()
        {
            Profiler profiler = qualelia.View.FFT.ViewPlugin.Profiler;
            // The stored int is cast straight to Alignment with no range check, so any integer in
            // the profile becomes an enum value.
            this.baseAlign = (Alignment)profiler.ReadProfileInt(section, "baseAlign", (int)Alignment.Horizontal);
            this.valueFlipped = profiler.ReadProfileBool(section, "valueFlipped", false);
            this.baseFlipped = profiler.ReadProfileBool(section, "baseFlipped", false);

            this.showPlanes = profiler.ReadProfileBool(section, "showPlanes", false);
            this.planeCount = profiler.ReadProfileInt(section, "planeCount", 10);
        }
        public void SaveToRegistry()
        {
            Profiler profiler = qualelia.View.FFT.ViewPlugin.Profiler;
            profiler.WriteProfileInt(section, "baseAlign", (int)this.baseAlign);
            profiler.WriteProfileBool(section, "baseFlipped", this.baseFlipped);
            profiler.WriteProfileBool(section, "valueFlipped", this.valueFlipped);

            profiler.WriteProfileBool(section, "showPlanes", this.showPlanes);
            profiler.WriteProfileInt(section, "planeCount", this.planeCount);
        }
        /// <summary>
        /// Starts from a profile-loaded instance and uses its values as the fallback for each
        /// missing element. If node has no Layout child, the profile values come back unchanged.
        /// Element names must match those SaveToXml writes, including fctPlaneH and fctPlaneV for
        /// the factors.
        /// </summary>
        public static LayoutSettings LoadFromXml(XmlNode node)
        {
            LayoutSettings l = new LayoutSettings();
            node = node[section];
            if (node != null)
            {
                l.baseAlign = (Alignment)XmlHelper.LoadElementInt(node, "baseAlign", (int)l.baseAlign);
                l.valueFlipped = XmlHelper.LoadElementBool(node, "valueFlipped", l.valueFlipped);
                l.baseFlipped = XmlHelper.LoadElementBool(node, "baseFlipped", l.baseFlipped);

                l.showPlanes = XmlHelper.LoadElementBool(node, "showPlanes", l.showPlanes);
                l.planeCount = XmlHelper.LoadElementInt(node, "planeCount", l.planeCount);

                l.fctBackPlaneCenterH = XmlHelper.LoadElementDouble(node, "fctPlaneH", l.fctBackPlaneCenterH);
                l.fctBackPlaneCenterV = XmlHelper.LoadElementDouble(node, "fctPlaneV", l.fctBackPlaneCenterV);
            }
            return l;
        }

        public void SaveToXml(XmlTextWriter xmlOut)
        {
            xmlOut.WriteStartElement(section);

            XmlHelper.AddElement(xmlOut, "baseAlign", (int)this.baseAlign);
            XmlHelper.AddElement(xmlOut, "valueFlipped", this.valueFlipped);
            XmlHelper.AddElement(xmlOut, "baseFlipped", this.baseFlipped);

            XmlHelper.AddElement(xmlOut, "showPlanes", this.showPlanes);
            XmlHelper.AddElement(xmlOut, "planeCount", this.planeCount);

            XmlHelper.AddElement(xmlOut, "fctPlaneH", this.fctBackPlaneCenterH);
            XmlHelper.AddElement(xmlOut, "fctPlaneV", this.fctBackPlaneCenterV);
            xmlOut.WriteEndElement();
        }

    }
}
