/*
 * Describes a capture HMI device module that holds a capture server's address, port and
 * CaptureParameters. It builds one primary signal link with five integer channels and three
 * mouse-button digital signals. Settings round-trip through XML: SaveToXml writes the base
 * element, then address, port and a CaptureParameters child, and LoadFromXml reads those fields
 * back before handing over to the base loader.
 */
using System;
using System.Xml;
using System.Drawing;

using qualelia.Capture;
using qualelia.Utility;

[Serializable]
public class CaptureConnection : ModuleBase
{

    #region CONSTRUCTORS

    /// <summary>
    /// standard server parameters constructor
    /// </summary>
    /// <param name="pConfig"></param>
    public CaptureConnection(IoConfig pConfig)
        : base(pConfig, DeviceType.qualeliaCaptureHMI)
    {
        // These defaults matter later, because LoadFromXml uses the current values as fallbacks
        // for missing elements.
        CaptureAddress = "localhost";
        CapturePortNr = CaptureServerDefaults.PortNr;
        Parameters = new CaptureParameters();            
    }

    #endregion CONSTRUCTORS
    
    public string CaptureAddress;
    public int CapturePortNr;
    public CaptureParameters Parameters;

    /// <summary>
    /// Both column sets are read-only: a name column with width weight 0.8 and a current-value
    /// column with 0.2.
    /// </summary>
    public override ColumnDescriptor[] GetAnalogColumns(LinkDirection nDisplayLoc)
    { 
        ColumnDescriptor[] retParDesc = null;
        retParDesc = new ColumnDescriptor[2];
        retParDesc[0] = new ColumnDescriptor("Name", "Name", EditorKind.ReadOnlyTextEdit, .8f);
        retParDesc[1] = new ColumnDescriptor("CurrentValue", "CurrentValue", EditorKind.ReadOnlyTextEdit, .2f);
        return retParDesc; 
    }

    public override ColumnDescriptor[] GetDigitalColumns(LinkDirection nDisplayLoc)
    {
        ColumnDescriptor[] retParDesc = null;
        retParDesc = new ColumnDescriptor[2];
        retParDesc[0] = new ColumnDescriptor("Name", "Name", EditorKind.ReadOnlyTextEdit, .8f);
        retParDesc[1] = new ColumnDescriptor("CurrentValue", "CurrentValue", EditorKind.ReadOnlyTextEdit, .2f);
        return retParDesc;
    }

    /// <summary>
    /// Each analog and digital signal is created with the channel number equal to its array
    /// position, all on the single link 0.
    /// </summary>
    protected override void CreateLinks()
    {
        SignalLink i_lpL = null;
        ScaledSignal[] chan = new ScaledSignal[5];
        links = new SignalLink[1];
        links[0] = new SignalLink(this, string.Empty, LinkDirection.Primary);
        i_lpL = links[0];
        chan[0] = new ScaledSignal(i_lpL, 0);
        // The three ID channels use DInt, while the mouse coordinates at positions 3 and 4 use
        // Int.
        chan[0].Type = IoDataType.DInt;
        chan[0].Name = "Marker ID";
        chan[1] = new ScaledSignal(i_lpL, 1);
        chan[1].Type = IoDataType.DInt;
        chan[1].Name = "File ID";
        chan[2] = new ScaledSignal(i_lpL, 2);
        chan[2].Type = IoDataType.DInt;
        chan[2].Name = "Directory ID";
        chan[3] = new ScaledSignal(i_lpL, 3);
        chan[3].Type = IoDataType.Int;
        chan[3].Name = "Mouse X-position";
        chan[4] = new ScaledSignal(i_lpL, 4);
        chan[4].Type = IoDataType.Int;
        chan[4].Name = "Mouse Y-position";
        i_lpL.Analog = chan;

        SignalBase[] dig = new SignalBase[3];

        dig[0] = new SignalBase(i_lpL, 0, true);
        dig[0].Name = "Left mouse button";

        dig[1] = new SignalBase(i_lpL, 1, true);
        dig[1].Name = "Right mouse button";

        dig[2] = new SignalBase(i_lpL, 2, true);
        dig[2].Name = "Middle mouse button";
        i_lpL.Digital = dig;
    }

    protected override XmlElement SaveToXml(XmlDocument docu, bool bExport, bool bWithCurrent)
    {
        XmlElement el;
        XmlNode capParam;

        // The base is called with bWithCurrent false. When bWithCurrent is set, AppendSME runs
        // here at the end, after the capture parameters.
        el = base.SaveToXml(docu, bExport, false);
        XmlHelper.AddElement(el, "CaptureAddress", CaptureAddress);
        XmlHelper.AddElement(el, "CapturePortNr", CapturePortNr);

        // add capture params
        capParam = el.AppendChild(docu.CreateElement("CaptureParameters"));

        XmlHelper.AddElement(capParam, "FilePath", Parameters.FilePath);
        XmlHelper.AddElement(capParam, "FileUserName", Parameters.FileUserName);
        // The password is written through Crypt.Encrypt and read back through Crypt.Decrypt in
        // LoadFromXml.
        XmlHelper.AddElement(capParam, "FilePassword", Crypt.Encrypt(Parameters.FilePassword));
        XmlHelper.AddElement(capParam, "Quota", Parameters.Quota);
        // FileTime is stored as total minutes, a double, and turned back into a TimeSpan on load.
        XmlHelper.AddElement(capParam, "FileTime", Parameters.FileTime.TotalMinutes);
        XmlHelper.AddElement(capParam, "CaptureMode", (int)Parameters.Mode);
        XmlHelper.AddElement(capParam, "FPS", Parameters.Fps);
        XmlHelper.AddElement(capParam, "ScreenRegion", Parameters.ScreenRegion);
        XmlHelper.AddElement(capParam, "MonitorIndex", Parameters.MonitorIndex);

        if (bWithCurrent)
            AppendSME(docu, bExport, el);

        return el;
    }

    protected override void LoadFromXml(XmlNode paramNode, int nType, bool bImport, bool bWithCurrent)
    {
        XmlNode capParam;
        CaptureAddress = XmlHelper.LoadElementString(paramNode, "CaptureAddress", CaptureAddress);
        CapturePortNr = XmlHelper.LoadElementInt(paramNode, "CapturePortNr", CapturePortNr);

        // If the CaptureParameters child is absent, every parameter keeps its current value.
        capParam = paramNode["CaptureParameters"];
        if (capParam != null)
        {
            Parameters.FilePath = XmlHelper.LoadElementString(capParam, "FilePath", Parameters.FilePath);
            Parameters.FileUserName = XmlHelper.LoadElementString(capParam, "FileUserName", Parameters.FileUserName);
            // A missing FilePassword falls back to an empty input before decryption, not to the
            // current password as the other fields do.
            Parameters.FilePassword = Crypt.Decrypt(XmlHelper.LoadElementString(capParam,"FilePassword", ""));
            Parameters.Quota = XmlHelper.LoadElementInt64(capParam, "Quota", Parameters.Quota);
            // The loaded minute count is clamped to 1 to 120: 0 becomes 1 minute and 300 becomes
            // 120 minutes.
            Parameters.FileTime = TimeSpan.FromMinutes(Math.Max(1, Math.Min(120, XmlHelper.LoadElementDouble(capParam, "FileTime", Parameters.FileTime.TotalMinutes))));
            Parameters.Mode = (CaptureMode)XmlHelper.LoadElementInt(capParam, "CaptureMode", (int)Parameters.Mode);
            Parameters.Fps = XmlHelper.LoadElementInt(capParam, "FPS", Parameters.Fps);
            Rectangle rctScrreg = XmlHelper.LoadElementRectangle(capParam, "ScreenRegion", Parameters.ScreenRegion);
            Parameters.ScreenRegion = rctScrreg;
            Parameters.MonitorIndex = XmlHelper.LoadElementInt(capParam, "MonitorIndex", Parameters.MonitorIndex);
        }
        // The base loader runs last, after this class's own fields are set.
        base.LoadFromXml(paramNode, nType, bImport, bWithCurrent);
    }
} // end class CaptureConnection
