/*
 * Holds the data-acquisition server settings and converts them to and from a DaqServerSettings XML
 * element. It also holds two serializable containers: a timestamped list of file point entries,
 * and a pairing of settings with an ini file name. LoadFromXml is handed the parent node and keeps
 * each field's current value when its element is absent, so calling it after the constructor
 * leaves defaults for anything missing. Only the password is transformed: it is decrypted on load
 * and encrypted on save.
 */
using qualelia.IoConfiguration;
using qualelia.Logging;
using qualelia.Utility;
using System;
using System.Xml;

[Serializable]
class SourceFileIndex
{
    public DateTime fileTime;
    /// <summary>
    /// Untyped list; the shown code only ever creates it empty.
    /// </summary>
    public System.Collections.ArrayList FilePoints;

    public SourceFileIndex(DateTime f)
    {
        fileTime = f;
        FilePoints = new System.Collections.ArrayList();
    }

    [Serializable]
    public class FilePointEntry
    {
        public string Name;
        public int FBCount;
        public int Position;
        public int LineNr;

        public FilePointEntry(string n, int fb, int p, int l)
        {
            Name = n;
            FBCount = fb;
            Position = p;
            LineNr = l;
        }
        /// <summary>
        /// Builds a FieldPoint for the given cpu from the four values stored in this entry.
        /// </summary>
        public FieldPoint ToSdfp(CpuInfo cpu)
        {
            return new FieldPoint(cpu, Name, FBCount, Position, LineNr);
        }
    }
}

[Serializable]
public class DaqServerConfig
{
    public int TracePrior;
    public int MonPrior;
    public int PriorClass;
    public bool Debug;

    public string DaqIpAddr;
    public int DaqPortNr;

    public string FtpIpAddr;
    public string FtpUser;
    public string FtpPass;
    public string FtpRemote;

    /// <summary>
    /// These defaults survive for any element that LoadFromXml does not find.
    /// </summary>
    public DaqServerConfig()
    {
        TracePrior = 5;
        MonPrior = 1;
        PriorClass = 8;
        Debug = false;

        DaqIpAddr = "";
        DaqPortNr = 17476;

        FtpIpAddr = "";
        FtpUser = "ftpuser";
        FtpPass = "<ftp-password>";
        FtpRemote = "/run/ini";
    }

    internal void LoadFromXml(XmlNode daqNode)
    {
        XmlNode node;
        node = daqNode["DaqServerSettings"];
        // Without the element every field keeps the value it already had.
        if (node == null) return;
        TracePrior = XmlHelper.LoadElementInt(node, "TracePrior", TracePrior);
        MonPrior = XmlHelper.LoadElementInt(node, "MonPrior", MonPrior);
        PriorClass = XmlHelper.LoadElementInt(node, "PriorClass", PriorClass);
        Debug = XmlHelper.LoadElementBool(node, "Debug", Debug);

        DaqIpAddr = XmlHelper.LoadElementString(node, "DaqIpAddr", DaqIpAddr);
        DaqPortNr = XmlHelper.LoadElementInt(node, "DaqPortNr", DaqPortNr);

        FtpIpAddr = XmlHelper.LoadElementString(node, "FtpIpAddr", FtpIpAddr);
        FtpUser = XmlHelper.LoadElementString(node, "FtpUser", FtpUser);

        // Like the other fields, a missing FtpPass element keeps the current value; loaded text
        // is passed through Crypt.Decrypt.
        if (node["FtpPass"] != null)
            FtpPass = Crypt.Decrypt(XmlHelper.LoadElementString(node, "FtpPass", ""));

        FtpRemote = XmlHelper.LoadElementString(node, "FtpRemote", FtpRemote);
    }

    internal XmlElement ToXml(XmlDocument doc)
    {
        XmlElement element;
        element = doc.CreateElement("DaqServerSettings");
        XmlHelper.AddElement(element, "TracePrior", TracePrior);
        XmlHelper.AddElement(element, "MonPrior", MonPrior);
        XmlHelper.AddElement(element, "PriorClass", PriorClass);
        XmlHelper.AddElement(element, "Debug", Debug);

        XmlHelper.AddElement(element, "DaqIpAddr", DaqIpAddr);
        XmlHelper.AddElement(element, "DaqPortNr", DaqPortNr);

        XmlHelper.AddElement(element, "FtpIpAddr", FtpIpAddr);
        XmlHelper.AddElement(element, "FtpUser", FtpUser);
        // Only the encrypted form of the password is written, and LoadFromXml reverses it.
        XmlHelper.AddElement(element, "FtpPass", Crypt.Encrypt(FtpPass));
        XmlHelper.AddElement(element, "FtpRemote", FtpRemote);

        return element;
    }

}

[Serializable]
public class ServerSettingsFile
{
    public DaqServerConfig Settings;
    public string IniFile;

    public ServerSettingsFile(DaqServerConfig setting, string iniFile)
    {
        Settings = setting;
        IniFile = iniFile;
    }
}
