/*
 * Holds the on/off switch, file name and credentials for renaming local image files. It can
 * compare two configurations and write or read them as a RenameConfig XML child, passing the
 * password through Crypt on both sides.
 */
using qualelia.Utility;
using System;
using System.Xml;

/// <summary>
/// config for renaming local image files
/// </summary>
[Serializable]
public class RenameSettings
{
    public bool Active;
    public string FileName;
    public string UserName;
    public string Password;

    public RenameSettings()
    {
        Active = false;
        FileName = "c:\\qualeliaCapture-CAM\\camera_config_QUALELIA.xml";
        UserName = "";
        Password = "";
    }

    /// <summary>
    /// When both configs are inactive, the other fields are ignored, so two inactive configs with
    /// different file names count as the same. A null other throws.
    /// </summary>
    public bool IsSameAs(RenameSettings other)
    {
        if (Active != other.Active)
            return false;
        if (!Active)
            return true;
        return FileName == other.FileName && UserName == other.UserName && Password == other.Password;
    }

    public XmlElement WriteXml(XmlNode parent)
    {
        XmlElement el = parent.OwnerDocument.CreateElement("RenameConfig");
        parent.AppendChild(el);
        XmlHelper.AddElement(el, "Active", Active);
        XmlHelper.AddElement(el, "FileName", FileName);
        XmlHelper.AddElement(el, "UserName", UserName);
        XmlHelper.AddElement(el, "Password", Crypt.Encrypt(Password));
        return el;
    }

    public void ReadXml(XmlNode node, int type)
    {
        XmlNode renameNode = node["RenameConfig"];
        // Without a RenameConfig child, every field stays unchanged.
        if (renameNode == null)
            return;

        Active = XmlHelper.LoadElementBool(renameNode, "Active", Active);
        FileName = XmlHelper.LoadElementString(renameNode, "FileName", FileName);
        UserName = XmlHelper.LoadElementString(renameNode, "UserName", UserName);
        // A missing Password element gives an empty input to Crypt.Decrypt, not the current
        // password.
        Password = Crypt.Decrypt(XmlHelper.LoadElementString(renameNode, "Password", ""));
    }
}
