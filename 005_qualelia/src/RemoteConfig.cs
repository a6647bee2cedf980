/*
 * Holds the settings for a remote configuration file and reads or writes them as a
 * RemoteConfigSettings XML element, passing the password through Crypt in both directions.
 */
using System;
using System.Xml;
using qualelia.Utility;

[Serializable]
[System.Reflection.Obfuscation(Exclude=true)]
public class RemoteConfig
{
	public bool Active;
	public string FileName;
	public string UserName;
	public string Password;

	public RemoteConfig()
	{
		Active = false;
		FileName = "";
		UserName = "";
		Password = "";
	}

	/// <summary>
	/// With no RemoteConfigSettings child nothing changes; otherwise current values act as defaults
	/// for missing elements, except Password, which is decrypted from the element with an empty
	/// default.
	/// </summary>
	public void LoadXml(XmlNode xml)
	{
		XmlNode RemoteConfigSettings = null;

		RemoteConfigSettings = xml.SelectSingleNode("RemoteConfigSettings");
		
		if(RemoteConfigSettings == null)
			return;

		Active = XmlHelper.LoadElementBool(RemoteConfigSettings, "Active", Active);
		FileName = XmlHelper.LoadElementString(RemoteConfigSettings, "FileName", FileName);
		UserName = XmlHelper.LoadElementString(RemoteConfigSettings, "UserName", UserName);
		Password = Crypt.Decrypt(XmlHelper.LoadElementString(RemoteConfigSettings, "Password", ""));

	}

	public XmlElement ToXml(XmlDocument xml)
	{
		XmlElement RemoteConfigSettings = null;

		RemoteConfigSettings = xml.CreateElement("RemoteConfigSettings");
		XmlHelper.AddElement(RemoteConfigSettings, "Active", Active);
		XmlHelper.AddElement(RemoteConfigSettings, "FileName", FileName);
		XmlHelper.AddElement(RemoteConfigSettings, "UserName", UserName); 
		// Written encrypted so that LoadXml can reverse it with Crypt.Decrypt.
		XmlHelper.AddElement(RemoteConfigSettings, "Password", Crypt.Encrypt(Password));

		return RemoteConfigSettings;
	}
}
