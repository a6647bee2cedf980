/*
 * Supports replay of a recorded data file. PlaybackSession is an interface node holding the file
 * name, login, time range, speed and buffer settings along with one non-deletable PlaybackLink,
 * and it writes those settings to XML ahead of its links. PlaybackModule is a signal module whose
 * analog and digital lists start empty and are sized through NrAnalogSignals and NrDigitalSignals;
 * the file module number and minimum file timebase are kept as settings. FileAnalogSignal and
 * FileDigitalSignal carry the ID of the file signal they map to, and report inactive when that ID
 * is "dummy".
 */
using System;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

using qualelia.Utility;
using qualelia.IoConfiguration;

#region PlaybackSession

/// <summary>
/// interface node for the playback of a recorded data file
/// </summary>
[Serializable]
public class PlaybackSession : InterfaceNode
{
    private bool playbackActive;
    protected string fileName;
    protected string userName;
    protected string password;
    protected long begin;
    protected long end;
    /// <summary>
    /// SpeedFactor and BufferSize clamp values set through their properties, while the constructor
    /// assigns its defaults to these fields directly.
    /// </summary>
    protected double speedFactor;
    protected int bufferSize;

    public PlaybackSession(ModuleHost host, IoConfig config) :
        base(host, config)
    {
        // The session starts with a single PlaybackLink at index 0.
        links = new ArrayList(1);
        links.Add(new PlaybackLink(0, this));
        playbackActive = false;
        fileName = "c:\\dat\\playback\\playback.dat";
        userName = "";
        password = "";
        begin = 0L;
        end = -600000000L;
        speedFactor = 1.0;
        bufferSize = 500;
    }

    public override bool Validate(ValidationContext context, bool showErrors)
    {
        // Accepts every configuration; none of the settings are checked here.
        return true;
    }

    public bool IsActive
    {
        get
        {
            return playbackActive;
        }
        set
        {
            playbackActive = value;
        }
    }

    public string FileName
    {
        get
        {
            return fileName;
        }
        set
        {
            // A null file name is stored as an empty string.
            fileName = (value != null) ? value : String.Empty;
        }
    }

    public long Begin
    {
        get
        {
            return begin;
        }
        set
        {
            begin = value;
        }
    }

    public double SpeedFactor
    {
        get
        {
            return speedFactor;
        }
        set
        {
            // Clamped to 0.01..100: 250 becomes 100 and 0 becomes 0.01.
            speedFactor = Math.Max(0.01, Math.Min(100.0, value));
        }
    }

    public int BufferSize
    {
        get
        {
            return bufferSize;
        }
        set
        {
            // Clamped to 10..4096: 5 becomes 10 and 10000 becomes 4096.
            bufferSize = Math.Max(10, Math.Min(4096, value));
        }
    }

    public override XmlElement ToXml(XmlDocument doc, bool forExport)
    {
        XmlElement module = base.ToXml(doc, forExport);
        // Each setting is inserted before the Links child, so settings precede the links in the
        // output. If there is no Links child, InsertBefore with a null reference appends at the
        // end.
        XmlNode linksNode = module.SelectSingleNode("child::Links");

        XmlElement element = doc.CreateElement("Active");
        element.InnerText = playbackActive ? "1" : "0";
        module.InsertBefore(element, linksNode);

        element = doc.CreateElement("FileName");
        element.InnerText = fileName;
        module.InsertBefore(element, linksNode);

        element = doc.CreateElement("UserName");
        element.InnerText = userName;
        module.InsertBefore(element, linksNode);

        element = doc.CreateElement("Password");
        // The password is written in the form returned by Crypt.Encrypt, not as entered.
        element.InnerText = Crypt.Encrypt(password);
        module.InsertBefore(element, linksNode);

        element = doc.CreateElement("Begin");
        element.InnerText = begin.ToString();
        module.InsertBefore(element, linksNode);

        element = doc.CreateElement("End");
        element.InnerText = end.ToString();
        module.InsertBefore(element, linksNode);

        element = doc.CreateElement("SpeedFactor");
        // The invariant culture fixes the decimal point, so 1.5 is written as "1.5" whatever the
        // machine's locale.
        element.InnerText = speedFactor.ToString(CultureInfo.InvariantCulture);
        module.InsertBefore(element, linksNode);

        element = doc.CreateElement("BufferSize");
        element.InnerText = bufferSize.ToString();
        module.InsertBefore(element, linksNode);

        return module;
    }
}
#endregion

#region PlaybackLink

[Serializable]
public class PlaybackLink : LinkBase
{
    public PlaybackLink(int index, InterfaceNode parent) :
        base(index, parent, LinkDirection.Primary)
    {
        // Starts with an empty list of module links.
        moduleLinks = new List<SignalLink>();
    }

    public override bool IsDeletable
    {
        get
        {
            return false;
        }
    }

    public override DeviceType[] GetModuleTypes(int index)
    {
        // Returns null for every index, so no module types are offered for this link.
        return null;
    }
}
#endregion

#region PlaybackModule

[Serializable]
public class PlaybackModule : ModuleBase, ISignalModule
{
    protected int fileModuleNr;
    protected int fileMinTimebase;

    public PlaybackModule(IoConfig config) :
        base(config, DeviceType.Playback)
    {
        fileModuleNr = 0;
    }

    public override bool IsDeletable
    {
        get
        {
            // The module can be deleted only while the minimum file timebase is below 10000.
            return fileMinTimebase < 10000;
        }
    }

    public override int Timebase
    {
        get
        {
            return base.Timebase;
        }
    }

    [ValueName("PlaybackModule.FileModuleNr")]
    public int FileModuleNr
    {
        get
        {
            return fileModuleNr;
        }
        set
        {
            // Negative numbers become 0; the settings serializer further limits the value to
            // 0..65535.
            fileModuleNr = Math.Max(0, value);
        }
    }

    [ValueName("PlaybackModule.FileMinTimebase")]
    public int FileMinTimebase
    {
        get
        {
            return fileMinTimebase;
        }
        set
        {
            fileMinTimebase = value;
        }
    }

    [ValueName("ReflMemModule.NrAnalogSignals")]
    public virtual int NrAnalogSignals
    {
        get
        {
            return links[0].Analog.Length;
        }
        // The setter resizes links[0] rather than storing a field, so the getter always reports
        // the actual array length.
        set
        {
            ResizeAnalogSignals(0, value, 32768);
        }
    }

    [ValueName("ReflMemModule.NrDigitalSignals")]
    public virtual int NrDigitalSignals
    {
        get
        {
            return links[0].Digital.Length;
        }
        set
        {
            ResizeDigitalSignals(0, value, 32768);
        }
    }

    public override ColumnDescriptor[] GetAnalogColumns(LinkDirection direction)
    {
        ColumnDescriptor[] columns = new ColumnDescriptor[5];
        columns[0] = new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.6f);
        columns[1] = new ColumnDescriptor("Unit", "Unit", EditorKind.TextEdit, 0.1f);
        columns[2] = new ColumnDescriptor("ScaleGain", "Gain", EditorKind.GainOffsetEdit, 0.12f);
        columns[3] = new ColumnDescriptor("ScaleOffset", "Offset", EditorKind.GainOffsetEdit, 0.12f);
        columns[4] = new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f);
        return columns;
    }

    public override ColumnDescriptor[] GetDigitalColumns(LinkDirection direction)
    {
        ColumnDescriptor[] columns = new ColumnDescriptor[2];
        columns[0] = new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.94f);
        columns[1] = new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f);
        return columns;
    }

    public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
    {
        // Own properties are read with noCustomTypeDesc set to true, so no custom type descriptor
        // on this object is consulted; they are then added to or swapped into the base collection.
        PropertyDescriptorCollection ownProperties = TypeDescriptor.GetProperties(this, attributes, true);
        PropertyDescriptorCollection properties = base.GetProperties(attributes);

        PropertyDescriptor descriptor = ownProperties["FileModuleNr"];
        // FileModuleNr is added wrapped in a LockedPropertyDescriptor, and FileMinTimebase in a
        // UnitPropertyDescriptor given 10000 and "ms".
        properties.Add(new LockedPropertyDescriptor(descriptor, true));
        descriptor = ownProperties["FileMinTimebase"];
        properties.Add(new UnitPropertyDescriptor(10000, "ms", descriptor, true));

        ((IDictionary)properties)["NrAnalogSignals"] = new LockedPropertyDescriptor(ownProperties["NrAnalogSignals"], true);
        ((IDictionary)properties)["NrDigitalSignals"] = new LockedPropertyDescriptor(ownProperties["NrDigitalSignals"], true);

        // The two count properties were set by key through the IDictionary indexer, so any base
        // entry of the same name is replaced rather than duplicated.
        return properties;
    }

    internal override void SerializeSettings(bool serialize, SettingsSerializer serializer)
    {
        // fileModuleNr is exchanged under key 78 with range 0..65535 before the base settings;
        // reading and writing must keep this order.
        serializer.Exchange(serialize, 78, ref fileModuleNr, fileModuleNr, 0, 65535);
        base.SerializeSettings(serialize, serializer);
    }

    protected override void CreateLinks()
    {
        links = new SignalLink[1];
        links[0] = new SignalLink(this, String.Empty, LinkDirection.Primary);
        // Both lists start empty; their sizes come from NrAnalogSignals and NrDigitalSignals.
        links[0].Analog = new FileAnalogSignal[0];
        links[0].Digital = new FileDigitalSignal[0];
    }

    protected override XmlElement SaveToXml(XmlDocument doc, bool forExport, bool withLinks)
    {
        XmlElement module = base.SaveToXml(doc, forExport, false);
        XmlHelper.AddElement(module, "FileModuleNr", fileModuleNr);
        // The element is named FileTimebase, not FileMinTimebase; code reading it must use that
        // name.
        XmlHelper.AddElement(module, "FileTimebase", fileMinTimebase);
        if (withLinks)
            AppendSME(doc, forExport, module);
        return module;
    }
}
#endregion

#region FileAnalogSignal

/// <summary>
/// Analog signal fed from a recorded file and matched to it through fileSignalId.
/// </summary>
[Serializable]
public class FileAnalogSignal : ScaledSignal, IFileSignal
{
    protected string fileSignalId;

    public FileAnalogSignal(SignalLink parent, int i) :
        base(parent, i)
    {
        fileSignalId = "";
    }

    public virtual string FileSignalId
    {
        get
        {
            return fileSignalId;
        }
        set
        {
            fileSignalId = value;
        }
    }

    public override bool Active
    {
        get
        {
            // Active is false whenever the file signal ID is exactly "dummy", whatever the stored
            // flag. The setter stores only the flag, so setting true can still read back false.
            return active && fileSignalId != "dummy";
        }
        set
        {
            active = value;
        }
    }

    public override XmlElement CreateXmlElement(XmlDocument doc, bool forExport)
    {
        XmlElement module = base.CreateXmlElement(doc, forExport);
        XmlHelper.AddElement(module, "FileSignalId", fileSignalId);
        return module;
    }

    public override void LoadXml(XmlNode node, int version, bool forExport)
    {
        base.LoadXml(node, version, forExport);
        // The current ID is the fallback when the element is missing, and the value goes through
        // the setter.
        FileSignalId = XmlHelper.LoadElementString(node, "FileSignalId", FileSignalId);
    }

    internal override void SerializeSettings(bool serialize, SignalSerializer serializer)
    {
        // fileSignalId is exchanged under key 129 before the base settings; the order must match
        // for reading and writing.
        serializer.Exchange(serialize, 129, ref fileSignalId, fileSignalId, 1000);
        base.SerializeSettings(serialize, serializer);
    }
}
#endregion

#region FileDigitalSignal

/// <summary>
/// Digital counterpart of FileAnalogSignal without scaling, with the same dummy rule, XML element
/// and serializer key.
/// </summary>
[Serializable]
public class FileDigitalSignal : SignalBase, IFileSignal
{
    protected string fileSignalId;

    public FileDigitalSignal(SignalLink parent, int i) :
        base(parent, i)
    {
        fileSignalId = "";
    }

    public virtual string FileSignalId
    {
        get
        {
            return fileSignalId;
        }
        set
        {
            fileSignalId = value;
        }
    }

    public override bool Active
    {
        get
        {
            return active && fileSignalId != "dummy";
        }
        set
        {
            active = value;
        }
    }

    public override XmlElement CreateXmlElement(XmlDocument doc, bool forExport)
    {
        XmlElement module = base.CreateXmlElement(doc, forExport);
        XmlHelper.AddElement(module, "FileSignalId", fileSignalId);
        return module;
    }

    public override void LoadXml(XmlNode node, int version, bool forExport)
    {
        base.LoadXml(node, version, forExport);
        FileSignalId = XmlHelper.LoadElementString(node, "FileSignalId", FileSignalId);
    }

    internal override void SerializeSettings(bool serialize, SignalSerializer serializer)
    {
        serializer.Exchange(serialize, 129, ref fileSignalId, fileSignalId, 1000);
        base.SerializeSettings(serialize, serializer);
    }
}
#endregion
