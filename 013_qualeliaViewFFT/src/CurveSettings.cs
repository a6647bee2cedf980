/*
 * Holds one curve's FFT calculation settings and display options. It can load them from the
 * ViewPlugin profile store or from an XML node, write them back to either, and deep-copy them.
 * Instances are made only by the two static loaders and Clone. Each of these starts from a new
 * CalcSettings, so any value not found in the source keeps that object's default.
 */
using System;
using System.Xml;
using qualelia.FFT.Managed;
using qualelia.View.Utility;

namespace qualelia.View.FFT
{
    class CurveSettings
    {
        /// <summary>
        /// Every instance reads and writes the same keys under this one section, so the profile
        /// holds a single shared set of curve settings rather than one set per curve.
        /// </summary>
        const string section = "Curve";
        CalcSettings calcSettings;

        string dataId;
        string advanceId;
        int colorIndex;

        CurveStyle curveStyle;
        FillStyle fillStyle;
        bool enableAveraging;
        int averageCount;

        public CalcSettings CalcSettings
        {
            get { return calcSettings; }
        }

        public string DataId
        {
            get { return dataId; }
            set { dataId = value; }
        }

        public string AdvanceId
        {
            get { return advanceId; }
            set { advanceId = value; }
        }

        public int ColorIndex
        {
            get { return colorIndex; }
            set { colorIndex = value; }
        }

        public CurveStyle CurveStyle
        {
            get { return curveStyle; }
            set { curveStyle = value; }
        }

        public FillStyle FillStyle
        {
            get { return fillStyle; }
            set { fillStyle = value; }
        }

        public bool EnableAveraging
        {
            get { return enableAveraging; }
            set { enableAveraging = value; }
        }

        public int AverageCount
        {
            get { return averageCount; }
            set { averageCount = value; }
        }

        /// <summary>
        /// Private so that objects come only from the loaders or Clone. It also guarantees
        /// calcSettings is never null.
        /// </summary>
        CurveSettings()
        {
            calcSettings = new CalcSettings();
        }

        /// <summary>
        /// The identity values and the input mode come from the caller and are never read from the
        /// profile. For each stored value, the value already in the object is passed as the
        /// fallback, so a missing key leaves the CalcSettings default in place.
        /// </summary>
        public static CurveSettings LoadFromRegistry(FFTInputMode mode, int colorIndex, string dataId, string advanceId)
        {
            CurveSettings cs = new CurveSettings();
            cs.dataId = dataId;
            cs.advanceId = advanceId;
            cs.colorIndex = colorIndex;
            cs.calcSettings.InputMode = mode;
            Profiler p = ViewPlugin.Profiler;
            cs.calcSettings.ResData = p.ReadProfileInt(CurveSettings.section, "resData", cs.calcSettings.ResData);
            cs.calcSettings.ResLength = p.ReadProfileDouble(CurveSettings.section, "resLength", cs.calcSettings.ResLength);
            // Enums are stored as ints and cast back without a range check, so any stored integer
            // becomes the enum value.
            cs.calcSettings.Window = (FFTWindow)p.ReadProfileInt(CurveSettings.section, "window", (int)cs.calcSettings.Window);
            cs.calcSettings.Component = (FFTComponent)p.ReadProfileInt(CurveSettings.section, "component", (int)cs.calcSettings.Component);
            cs.calcSettings.ValueMode = (FFTValueMode)p.ReadProfileInt(CurveSettings.section, "valueMode", (int)cs.calcSettings.ValueMode);
            cs.calcSettings.SurpressDc = p.ReadProfileBool(CurveSettings.section, "surpressDc", cs.calcSettings.SurpressDc);
            // Overlap is a float that the profile stores as a double, so it is widened here and
            // narrowed again on load.
            cs.calcSettings.Overlap = (float)p.ReadProfileDouble(CurveSettings.section, "overlap", (double)cs.calcSettings.Overlap);
            cs.calcSettings.AveragingType = (AveragingType)p.ReadProfileInt(CurveSettings.section, "averagingType", (int)cs.calcSettings.AveragingType);

            // The display options have fixed fallbacks: a Curve style, no fill, averaging off and
            // an average count of 3.
            cs.curveStyle = (CurveStyle)p.ReadProfileInt(CurveSettings.section, "style", (int)CurveStyle.Curve);
            cs.fillStyle = (FillStyle)p.ReadProfileInt(CurveSettings.section, "fill", (int)FillStyle.None);
            cs.enableAveraging = p.ReadProfileBool(CurveSettings.section, "averaging", false);
            cs.averageCount = p.ReadProfileInt(CurveSettings.section, "averageCount", 3);
            return cs;
        }

        /// <summary>
        /// Writes the same keys that LoadFromRegistry reads. DataId, AdvanceId, ColorIndex and
        /// InputMode are not written, because LoadFromRegistry takes them as parameters.
        /// </summary>
        public void SaveToRegistry()
        {
            Profiler p = ViewPlugin.Profiler;
            p.WriteProfileInt(CurveSettings.section, "resData", calcSettings.ResData);
            p.WriteProfileDouble(CurveSettings.section, "resLength", calcSettings.ResLength);
            p.WriteProfileInt(CurveSettings.section, "window", (int)calcSettings.Window);
            p.WriteProfileInt(CurveSettings.section, "component", (int)calcSettings.Component);
            p.WriteProfileInt(CurveSettings.section, "valueMode", (int)calcSettings.ValueMode);
            p.WriteProfileBool(CurveSettings.section, "surpressDc", calcSettings.SurpressDc);
            p.WriteProfileDouble(CurveSettings.section, "overlap", (double)calcSettings.Overlap);
            p.WriteProfileInt(CurveSettings.section, "averagingType", (int)calcSettings.AveragingType);

            p.WriteProfileInt(CurveSettings.section, "style", (int)curveStyle);
            p.WriteProfileInt(CurveSettings.section, "fill", (int)fillStyle);
            p.WriteProfileBool(CurveSettings.section, "averaging", enableAveraging);
            p.WriteProfileInt(CurveSettings.section, "averageCount", averageCount);
        }

        /// <summary>
        /// The fallbacks here are the values of a newly built object. These are the CalcSettings
        /// defaults, null for dataId, and the zero value of each other field. For example, a node
        /// without averageCount yields 0, not the 3 that LoadFromRegistry uses.
        /// </summary>
        public static CurveSettings LoadFromXml(XmlNode node)
        {
            CurveSettings cs = new CurveSettings();
            
            cs.dataId = XmlHelper.LoadElementString(node, "ChannelId", cs.dataId);
            // A Channel child with an Id attribute is required. If either is missing,
            // SelectSingleNode or the indexer returns null and the call throws
            // NullReferenceException. The Active attribute written by SaveToXml is not read, so
            // InputMode keeps its CalcSettings default.
            cs.advanceId = node.SelectSingleNode("child::Channel").Attributes["Id"].InnerText;
            cs.colorIndex = XmlHelper.LoadElementInt(node, "colorIndex", cs.colorIndex);
            
            cs.calcSettings.ResData = XmlHelper.LoadElementInt(node, "resData", cs.calcSettings.ResData);
            cs.calcSettings.ResLength = XmlHelper.LoadElementDouble(node, "resLength", cs.calcSettings.ResLength);
            cs.calcSettings.Window = (FFTWindow)XmlHelper.LoadElementInt(node, "window", (int)cs.calcSettings.Window);
            cs.calcSettings.Component = (FFTComponent)XmlHelper.LoadElementInt(node, "component", (int)cs.calcSettings.Component);
            cs.calcSettings.ValueMode = (FFTValueMode)XmlHelper.LoadElementInt(node, "valueMode", (int)cs.calcSettings.ValueMode);
            cs.calcSettings.SurpressDc = XmlHelper.LoadElementBool(node, "surpressDc", cs.calcSettings.SurpressDc);
            cs.calcSettings.Overlap = (float)XmlHelper.LoadElementDouble(node, "overlap", (double)cs.calcSettings.Overlap);
            cs.calcSettings.AveragingType = (AveragingType)XmlHelper.LoadElementInt(node, "averagingType", (int)cs.calcSettings.AveragingType);

            cs.curveStyle = (CurveStyle)XmlHelper.LoadElementInt(node, "style", (int)cs.curveStyle);
            cs.fillStyle = (FillStyle)XmlHelper.LoadElementInt(node, "fill", (int)cs.fillStyle);
            cs.enableAveraging = XmlHelper.LoadElementBool(node, "averaging", cs.enableAveraging);
            cs.averageCount = XmlHelper.LoadElementInt(node, "averageCount", cs.averageCount);

            return cs;
        }

        /// <summary>
        /// Writes sibling elements into whatever element the writer currently has open, so the
        /// caller must open and close the enclosing element. The element names match the ones
        /// LoadFromXml looks up.
        /// </summary>
        public void SaveToXml(XmlTextWriter xmlOut)
        {            
            XmlHelper.AddElement(xmlOut, "ChannelId", dataId);

            xmlOut.WriteStartElement("Channel");
            xmlOut.WriteAttributeString("Id", advanceId);
            // Active is "0" when the input mode is Time and "1" for any other mode.
            xmlOut.WriteAttributeString("Active", this.calcSettings.InputMode == FFTInputMode.Time ? "0" : "1");
            xmlOut.WriteEndElement();

            XmlHelper.AddElement(xmlOut, "colorIndex", colorIndex);

            XmlHelper.AddElement(xmlOut, "resData", calcSettings.ResData);
            XmlHelper.AddElement(xmlOut, "resLength", calcSettings.ResLength);
            XmlHelper.AddElement(xmlOut, "window", (int)calcSettings.Window);
            XmlHelper.AddElement(xmlOut, "component", (int)calcSettings.Component);
            XmlHelper.AddElement(xmlOut, "valueMode", (int)calcSettings.ValueMode);
            XmlHelper.AddElement(xmlOut, "surpressDc", calcSettings.SurpressDc);
            XmlHelper.AddElement(xmlOut, "overlap", (double)calcSettings.Overlap);
            XmlHelper.AddElement(xmlOut, "averagingType", (int)calcSettings.AveragingType);

            XmlHelper.AddElement(xmlOut, "style", (int)curveStyle);
            XmlHelper.AddElement(xmlOut, "fill", (int)fillStyle);
            XmlHelper.AddElement(xmlOut, "averaging", enableAveraging);
            XmlHelper.AddElement(xmlOut, "averageCount", averageCount);
        }

        /// <summary>
        /// calcSettings is copied through its own Clone rather than shared, so edits to the copy's
        /// calculation settings do not reach this instance. The other fields are strings, ints,
        /// bools and enums, which can be copied by assignment.
        /// </summary>
        public CurveSettings Clone()
        {
            CurveSettings ret = new CurveSettings();
            ret.dataId = dataId;
            ret.advanceId = advanceId;
            ret.colorIndex = colorIndex;
            ret.calcSettings = calcSettings.Clone();
            ret.curveStyle = curveStyle;
            ret.fillStyle = fillStyle;
            ret.enableAveraging = enableAveraging;
            ret.averageCount = averageCount;
            return ret;
        }
    }
}
