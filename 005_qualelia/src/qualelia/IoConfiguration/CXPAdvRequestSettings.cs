/*
 * Holds one set of XPAdv request settings (seven public fields) and moves them between the
 * registry, configuration XML and other instances. XPAdvSetup's constructor fills an instance from
 * the registry. Its LoadFromXml then overrides those values from a saved configuration where one
 * is present, and its ToXml embeds SaveToXml's element in the saved configuration. Validate with
 * reinit writes the current values back to the registry. IsEqual and Clone both cover every field,
 * so a new field must be added to both, and to all four load/save methods.
 */
using System;
using System.Xml;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Net;
using qualelia.Utility;

namespace qualelia.IoConfiguration
{
    /// <summary>
    /// Container class for settings of XPAdv...Global ADV-request-backup and auto-detect settings.
    /// </summary>
    [Serializable, Obfuscation]
    public class CXPAdvRequestSettings
    {
        public bool Enable;
        public int Timeout;
        public bool IgnoreSignalsOnDeadCpus;
        public bool EnableCpuReconnectDetection;
        public IPAddress MulticastAddress;
        public int MulticastPortNr;
        public string ProjectPath;

        /// <summary>
        /// Only the multicast address and port get explicit defaults here; the booleans start
        /// false, Timeout starts at 0 and ProjectPath starts null until a load sets them.
        /// </summary>
        public CXPAdvRequestSettings()
        {
			MulticastAddress = IPAddress.Parse("239.23.7.78");
			MulticastPortNr = 17477;
        }

		// Compare with other
		[return: MarshalAs(UnmanagedType.U1)] 
		public bool IsEqual(CXPAdvRequestSettings settings)
		{
			// Fields are compared one by one and the first difference returns false; a new field
			// needs its own check here.
			if (this.Enable != settings.Enable)
				return false;
			if (this.Timeout != settings.Timeout)
				return false;
			if (this.IgnoreSignalsOnDeadCpus != settings.IgnoreSignalsOnDeadCpus)
				return false;
			if (this.EnableCpuReconnectDetection != settings.EnableCpuReconnectDetection)
				return false;
			// object.Equals accepts a null address on either side and compares IPAddress values,
			// not references.
			if (!object.Equals(this.MulticastAddress, settings.MulticastAddress))
				return false;
			if (this.MulticastPortNr != settings.MulticastPortNr)
				return false;
			if (this.ProjectPath != settings.ProjectPath)
				return false;
			
			return true;
		}

		/// <summary>
		/// Copies each field; the IPAddress reference is assigned, so both instances share the same
		/// address object.
		/// </summary>
		public CXPAdvRequestSettings Clone()
		{
			CXPAdvRequestSettings result = null;

			result = new CXPAdvRequestSettings();

			result.Enable                       = this.Enable;
			result.Timeout                      = this.Timeout;
			result.IgnoreSignalsOnDeadCpus      = this.IgnoreSignalsOnDeadCpus;
			result.EnableCpuReconnectDetection  = this.EnableCpuReconnectDetection;
			result.MulticastAddress             = this.MulticastAddress;
			result.MulticastPortNr              = this.MulticastPortNr;
			result.ProjectPath                  = this.ProjectPath;

			return result;
		}

		/// <summary>
		/// load
		/// Loads request settings from the registry.
		/// </summary>
		public void LoadFromRegistry()
		{
			RegistryStore reg = null;

			// root
			reg = new RegistryStore("Software\\qualelia\\qualeliaPDA\\IoConfiguration");

			// Each missing registry value falls back to the literal default given here rather than
			// the instance's current value, except the multicast address.
			this.Enable                      = reg.ReadBool("XPAdv", "Enable", false);
			this.Timeout                     = reg.ReadInt("XPAdv", "Timeout", 60);
			this.IgnoreSignalsOnDeadCpus     = reg.ReadBool("XPAdv", "IgnoreSignalsOnDeadCpus", false);
			this.EnableCpuReconnectDetection = reg.ReadBool("XPAdv", "EnableCpuReconnectDetection", false);
			// The fallback is the address set by the constructor; IPAddress.Parse throws
			// FormatException if the stored text is not a valid address.
			this.MulticastAddress            = IPAddress.Parse(reg.ReadString("XPAdv", "MulticastAddress", this.MulticastAddress.ToString()));
			this.MulticastPortNr             = reg.ReadInt("XPAdv", "MulticastPortNr", 17477);
			this.ProjectPath                 = reg.ReadString("XPAdv", "ProjectPath", string.Empty);
		} // LoadFromRegistry

		/// <summary>
		/// save 
		/// Saves the request settings into the registry
		/// </summary>
		public void SaveToRegistry()
		{
			RegistryStore reg = null;

			// root
			reg = new RegistryStore("Software\\qualelia\\qualeliaPDA\\IoConfiguration");

			// Writes the same section and value names that LoadFromRegistry reads, so a save
			// followed by a load returns the same values.
			reg.Write("XPAdv", "Enable", this.Enable);
			reg.Write("XPAdv", "Timeout", this.Timeout);
			reg.Write("XPAdv", "IgnoreSignalsOnDeadCpus", this.IgnoreSignalsOnDeadCpus);
			reg.Write("XPAdv", "EnableCpuReconnectDetection", this.EnableCpuReconnectDetection);
			reg.Write("XPAdv", "MulticastAddress", this.MulticastAddress.ToString());
			reg.Write("XPAdv", "MulticastPortNr", this.MulticastPortNr);
			reg.Write("XPAdv", "ProjectPath", this.ProjectPath);
		} // SaveToRegistry

		/// <summary>
		/// Loads the settings from an XML node.
		/// </summary>
		/// <param name="pNode">Specifies the parent XML node for the request settings.</param>
		public void LoadFromXml(XmlNode pNode)
        {
            XmlNode xnRequestSettings = null;

            // select child
            xnRequestSettings = pNode.SelectSingleNode("XPAdvRequestSettings");
            // With no settings element, every field keeps its current value, typically the
            // registry values loaded by XPAdvSetup's constructor.
            if (xnRequestSettings == null)
                return;
            
            // Each element defaults to the field's current value, so an element missing from an
            // older file leaves that setting unchanged.
            this.Enable                      = XmlHelper.LoadElementBool(xnRequestSettings, "Enable", this.Enable);
            this.Timeout                     = XmlHelper.LoadElementInt(xnRequestSettings, "Timeout", this.Timeout);
            this.IgnoreSignalsOnDeadCpus     = XmlHelper.LoadElementBool(xnRequestSettings, "IgnoreSignalsOnDeadCpus", this.IgnoreSignalsOnDeadCpus);
			this.EnableCpuReconnectDetection = XmlHelper.LoadElementBool(xnRequestSettings, "EnableCpuReconnectDetection", this.EnableCpuReconnectDetection);
			this.MulticastAddress            = IPAddress.Parse(XmlHelper.LoadElementString(xnRequestSettings, "MulticastAddress", this.MulticastAddress.ToString()));
			this.MulticastPortNr             = XmlHelper.LoadElementInt(xnRequestSettings, "MulticastPortNr", this.MulticastPortNr);
			this.ProjectPath                 = XmlHelper.LoadElementString(xnRequestSettings, "ProjectPath", this.ProjectPath);
		} // LoadFromXml

		/// <summary>
		/// Saves the settings to an XML document and returns the XML node of the settings.
		/// </summary>
		/// <param name="pDoc">Specifies the parent XML document for the settings.</param>
		public XmlElement SaveToXml(XmlDocument pDoc)
        {
			XmlElement xeRequestSettings = null;

			// This element name must match the one LoadFromXml selects. XPAdvSetup.ToXml inserts
			// the element before the Links child.
			xeRequestSettings = pDoc.CreateElement("XPAdvRequestSettings");

			XmlHelper.AddElement(xeRequestSettings, "Enable", this.Enable);
			XmlHelper.AddElement(xeRequestSettings, "Timeout", this.Timeout);
			XmlHelper.AddElement(xeRequestSettings, "IgnoreSignalsOnDeadCpus", this.IgnoreSignalsOnDeadCpus);
			XmlHelper.AddElement(xeRequestSettings, "EnableCpuReconnectDetection", this.EnableCpuReconnectDetection);
			XmlHelper.AddElement(xeRequestSettings, "MulticastAddress", this.MulticastAddress.ToString());
			XmlHelper.AddElement(xeRequestSettings, "MulticastPortNr", this.MulticastPortNr);
			XmlHelper.AddElement(xeRequestSettings, "ProjectPath", this.ProjectPath);

			return (xeRequestSettings);
		} // SaveToXml
    } // class CXPAdvRequestSettings

} // namespace qualelia.IoConfiguration
