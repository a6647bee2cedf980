/*
 * Describes a camera video-server device module and its channels. VideoServerConnection keeps the
 * server address, port and credentials, and exchanges them with a SettingsSerializer under fixed
 * ids and with XML. It builds one primary link of sixteen CameraChannel analog signals and no
 * digital ones. Each CameraChannel adds a clamped delay and a camera name to an Int64 signal, and
 * reads its server address back from the owning module.
 */
using System;
using System.Xml;

using qualelia.Utility;

[Serializable]
public class VideoServerConnection : ModuleBase
{
    public string VideoServerAddress;
    public int VideoServerPortNr;
    public string Username;
    public string Password;

    /// <summary>
    /// These defaults act as fallbacks when XML elements are missing, except for Password.
    /// </summary>
    public VideoServerConnection(IoConfig pConfig) : base(pConfig, DeviceType.qualeliaCaptureCAM)
    {
        VideoServerAddress = "video-server";
        VideoServerPortNr = 9120;
        Username = "";
        Password = "";
    }

    /// <summary>
    /// The width weights sum to 1.0: 0.64 for name with comment, 0.1 for delay, 0.06 for active and
    /// 0.2 for current value.
    /// </summary>
    public override ColumnDescriptor[] GetAnalogColumns(LinkDirection nDisplayLoc)
    {

        ColumnDescriptor[] retParDesc = null;
        retParDesc = new ColumnDescriptor[4];
        retParDesc[0] = new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, .64f);
        retParDesc[1] = new ColumnDescriptor("Delay", "Delay", EditorKind.SpinEdit_100000_1, .1f);
        retParDesc[2] = new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, .06f);
        retParDesc[3] = new ColumnDescriptor("CurrentInt64", "CurrentValue", EditorKind.ReadOnlyTextEdit, .2f);

        return retParDesc;
    }

    internal override void SerializeSettings(bool bSave, SettingsSerializer pStorage)
    {            
        // The middle numbers are field ids in the storage. The trailing arguments are limits:
        // string lengths 256 and 100, and port range 0 to 65535. These fields are exchanged before
        // the base settings, in the same order for saving and loading.
        pStorage.Exchange(bSave, 27, ref VideoServerAddress, VideoServerAddress, 256);
        pStorage.Exchange(bSave, 73, ref VideoServerPortNr, VideoServerPortNr, 0, 65535);
        pStorage.Exchange(bSave, 29, ref Username, Username, 100);
        pStorage.Exchange(bSave, 30, ref Password, Password, 100);
        base.SerializeSettings(bSave, pStorage);
    }

    protected override void CreateLinks()
    {
        SignalLink i_lpL = null;
        links = new SignalLink[1];
        links[0] = new SignalLink(this, string.Empty, LinkDirection.Primary);
        i_lpL = links[0];
        Int32 i = 0;
        CameraChannel[] portparam = null;
        CameraChannel i_pam = null;
        // Sixteen channels are created, each numbered by its index and starting with a delay of
        // 200.
        portparam = new CameraChannel[16];
        for (i = 0; i < portparam.Length; i++)
        {
            i_pam = new CameraChannel(i_lpL, i);
            portparam[i] = i_pam;
            i_pam.Delay = 200;
        }
        i_lpL.Analog = portparam;
        // The empty digital array matches HasDigitalLinks returning false.
        i_lpL.Digital = new SignalBase[0];
    }

    protected override XmlElement SaveToXml(XmlDocument docu, bool bExport, bool bWithCurrent)
    {
        XmlElement el;
        // As in the capture module, the base skips the current values, and AppendSME adds them
        // after the server fields when bWithCurrent is set.
        el = base.SaveToXml(docu, bExport, false);

        XmlHelper.AddElement(el, "VideoServerAddress", VideoServerAddress);
        XmlHelper.AddElement(el, "VideoServerPortNr", VideoServerPortNr);
        XmlHelper.AddElement(el, "Username", Username);
        XmlHelper.AddElement(el, "Password", Crypt.Encrypt(Password));

        if (bWithCurrent)
            AppendSME(docu, bExport, el);

        return el;
    }

    protected override void LoadFromXml(XmlNode paramNode, int nType, bool bImport, bool bWithCurrent)
    {
        VideoServerAddress = XmlHelper.LoadElementString(paramNode, "VideoServerAddress", VideoServerAddress);
        VideoServerPortNr = XmlHelper.LoadElementInt(paramNode, "VideoServerPortNr", VideoServerPortNr);
        Username = XmlHelper.LoadElementString(paramNode,"Username",Username);
        // A missing Password element gives an empty input to Crypt.Decrypt, not the current
        // password.
        Password = Crypt.Decrypt(XmlHelper.LoadElementString(paramNode, "Password", ""));
        base.LoadFromXml(paramNode, nType, bImport, bWithCurrent);
    }

    protected override Boolean HasDigitalLinks()
    {
        return false;
    }
}

[Serializable]
public class CameraChannel : Int64Signal
{
    protected Int32 delay;
    protected String camera;

    public CameraChannel(SignalLink pl, int port)
        : base(pl, port)
    {
        delay = 0;
        camera = "";
    }

    public int Delay
    {
        get { return delay; }
        // The delay is clamped to -100000 to 100000, so 250000 becomes 100000.
        set { delay = Math.Max(-100000, Math.Min(100000, value)); }
    }

    public string Camera
    {
        get { return camera; }
        // A null or empty value is stored as an empty string.
        set { if (String.IsNullOrEmpty(value)) camera = ""; else camera = value; }
    }

    /// <summary>
    /// The cast on the owning module throws InvalidCastException if the channel belongs to another
    /// module type.
    /// </summary>
    public String VideoServer { get { return ((VideoServerConnection)ModuleLink.module).VideoServerAddress; } }

    public override XmlElement CreateXmlElement(XmlDocument docu, bool bExport)
    {
        XmlElement el;
        el = base.CreateXmlElement(docu, bExport);

        XmlHelper.AddElement(el, "Delay", delay);
        string cam = camera;

        XmlHelper.AddElement(el, "Camera", cam);
        return el;
    }

    public override void LoadXml(XmlNode node, int nType, Boolean bImport)
    {
        base.LoadXml(node, nType, bImport);
        // Loading goes through the properties, so the XML values are clamped and null-normalised,
        // with the current values as fallbacks.
        Delay = XmlHelper.LoadElementInt(node, "Delay", delay);
        string cam = camera;
        Camera = XmlHelper.LoadElementString(node, "Camera", cam);
    }

    internal override void SerializeSettings(bool bSave, SignalSerializer pStorage)
    {
        base.SerializeSettings(bSave, pStorage);
        // This exchange passes the full int range as limits, so the Delay property's clamp to
        // 100000 is not applied here.
        pStorage.Exchange(bSave, 127, ref delay, delay, int.MinValue, int.MaxValue);
        pStorage.Exchange(bSave, 128, ref camera, camera, 256);
    }
}
