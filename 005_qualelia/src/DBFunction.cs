/*
 * Stores project settings and writes them to and reads them from XML. ProjectData.ToXml builds an
 * XPactProject element with the scalar settings and a Configurations child holding one element per
 * ProjectConfiguration. Load reads that same layout back into the fields. ProgramFileIndex pairs a
 * file timestamp with a list of program entries, and each entry can build an S7FP for a given
 * S7Cpu.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Collections;
using System.Xml;
using qualelia.Utility;
using qualelia.IoConfiguration;

#region internal classes used to get s7 config fom hwdb
[Serializable]
class ProgramFileIndex
{
    public DateTime fileTime;
    /// <summary>
    /// Starts empty; as an ArrayList it accepts any element type, so readers must cast what they
    /// take out.
    /// </summary>
    public ArrayList Entries;

    public ProgramFileIndex(DateTime fileTime)
    {
        this.fileTime = fileTime;
        Entries = new ArrayList();
    }

    [Serializable]
    public class ProgramEntry
    {
        public string Name;
        public int FBCount;
        public int Position;
        public int LineNr;
        public ProgramEntry(string name, int fBCount, int position, int lineNr)
        {
            Name = name;
            FBCount = fBCount;
            Position = position;
            LineNr = lineNr;
        }

        /// <summary>
        /// Passes the given cpu and all four stored values to S7FP, so one entry can yield a
        /// separate block for each CPU it is called with.
        /// </summary>
        public S7FP CreateS7Fp(qualelia.IoConfiguration.S7Cpu cpu)
        {
            return new S7FP(cpu, Name, FBCount, Position, LineNr);
        }
    }
}
#endregion

[Serializable]
public class ProjectData
{
    public string ProjectDb; // name of project DB to use

    public string HardwareDb; // name of the hardware database

    public string UserName;
    public string Password;

    public bool IgnoreDisconnected;

    public List<ProjectConfiguration> Configurations;

    public ProjectData()
    {
        ProjectDb = "";
        // Load passes the current value as its fallback, so this path remains whenever the
        // HardwareDb element is absent.
        HardwareDb = @"C:\X-PactProBas\GUI\Hwdb\hwdb.mdb";
        UserName = "";
        Password = "";
        Configurations = new List<ProjectConfiguration>(4);

        IgnoreDisconnected = false;
    }

    /// <summary>
    /// Returns with nothing changed when no XPactProject child exists. Configurations are appended,
    /// not cleared first, so loading twice into one object doubles them.
    /// </summary>
    public void Load(XmlNode node)
    {
        XmlNode projectDBElement = null;

        projectDBElement = node.SelectSingleNode("XPactProject");
        if (projectDBElement == null) return;

        ProjectDb = qualelia.Utility.XmlHelper.LoadElementString(projectDBElement, "ProjectDb", ProjectDb); // name of project DB to use
        HardwareDb = qualelia.Utility.XmlHelper.LoadElementString(projectDBElement, "HardwareDb", HardwareDb); // name of the hardware database

        UserName = qualelia.Utility.XmlHelper.LoadElementString(projectDBElement, "UserName", UserName);
        // Unlike the other fields, the fallback is an empty string rather than the current
        // Password, so a missing element does not keep the old value.
        Password = qualelia.Utility.Crypt.Decrypt(qualelia.Utility.XmlHelper.LoadElementString(projectDBElement, "Password", ""));

        IgnoreDisconnected = qualelia.Utility.XmlHelper.LoadElementBool(projectDBElement, "IgnoreDisconnected", IgnoreDisconnected);

        XmlNode configElement = projectDBElement["Configurations"];
        XmlNodeList configNodes = configElement.ChildNodes;
        for (int i = 0; i < configNodes.Count; ++i)
        {
            // Every child node of Configurations is handed to ProjectConfiguration, in document
            // order.
            Configurations.Add(new ProjectConfiguration(configNodes[i]));
        }
    }

    public XmlElement ToXml(XmlDocument doc)
    {
        XmlElement ProjectDbElement = doc.CreateElement("XPactProject");

        qualelia.Utility.XmlHelper.AddElement(ProjectDbElement, "ProjectDb", ProjectDb);
        qualelia.Utility.XmlHelper.AddElement(ProjectDbElement, "HardwareDb", HardwareDb);
        qualelia.Utility.XmlHelper.AddElement(ProjectDbElement, "UserName", UserName);
        // Load runs Crypt.Decrypt on this element, so the two must stay matched.
        qualelia.Utility.XmlHelper.AddElement(ProjectDbElement, "Password", qualelia.Utility.Crypt.Encrypt(Password));
        qualelia.Utility.XmlHelper.AddElement(ProjectDbElement, "IgnoreDisconnected", IgnoreDisconnected);

        XmlElement XPacCPUConfigs = doc.CreateElement("Configurations");
        ProjectDbElement.AppendChild(XPacCPUConfigs);

        for (int i = 0; i < Configurations.Count; i++)
            XPacCPUConfigs.AppendChild(Configurations[i].ToXml(doc));

        return ProjectDbElement;
    }

}
