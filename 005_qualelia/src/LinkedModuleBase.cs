/*
 * A base for modules that occupy a slot of a linked device held in device, which they defer to for
 * link mode, link timebase and enabled state. ConfigureModule runs ConfigureSignals, which loads
 * the module's template file through LoadModuleTemplate and writes each channel's settings text
 * into the template's AnalogIn and DigitalIn groups. It also adds signal objects for valid
 * channels to the DeviceConfig and stores the serialized template under the slot number.
 * LoadSignalTexts works the other way: it reads module and per-signal settings texts from XML and
 * applies them with SerializeSettings(true, ...). The slot number is persisted both in XML and
 * through the settings serializer.
 */
using System;
using System.Text;
using System.Xml;
using System.ComponentModel;
using System.Runtime.InteropServices;

using qualelia.Utility;
using qualelia.IoConfiguration.Xml;

[Serializable()]
public abstract class LinkedModuleBase : ModuleBase, IConfigurable2, IConfigurable3
{
    /// <summary>
    /// Null until assigned through Device. ConfigureSignals dereferences it without a check, so it
    /// must be set first.
    /// </summary>
    protected PaduModule device;
    protected int slotNr;

    // constructor
    public LinkedModuleBase(IoConfig config, DeviceType modType)
        : base(config, modType)
    {
        // -1 means no slot yet. ConfigureSignals uses slotNr as an index into the device config
        // arrays, so a real slot must be assigned before it runs.
        slotNr = -1;
    }


    public override int Timebase
    {
        set
        {
            // Clamped to the range 500 to 10,000,000, so 100 becomes 500 and 20,000,000 becomes
            // 10,000,000. Setting it also stops the module from using the global timebase.
            value = Math.Max(500, Math.Min(value, 10000000));
            timebase = value;
            useGlobalTimebase = false;
        }
    }

    public override bool IsLinkedModule
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
            return true;
        }
    }

    [ValueName("FobFastModule.LinkMode")]
    [RefreshPropertiesAttribute(RefreshProperties.All)]
    public virtual MessageCycleTime LinkMode
    {
        get
        {
            MessageCycleTime result;
            if (device != null)
            {
                // Comes from the linked device. Without a device a fixed default is reported, and
                // the setter ignores values.
                result = device.LinkMode;
            }
            else
            {
                result = MessageCycleTime.Msg18_800usec;
            }
            return result;
        }
        set
        {
        }
    }

    [RefreshPropertiesAttribute(RefreshProperties.All)]
    [ValueName("FobFastModule.LinkTimebase")]
    public virtual int LinkTimebase
    {
        get
        {
            int result;
            if (device != null)
            {
                result = device.LinkTimebase;
            }
            else
            {
                // Fallback of 10000 when no device is linked. Like LinkMode, writes are ignored.
                result = 10000;
            }
            return result;
        }
        set
        {
        }
    }

    public override bool Enabled
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
            bool result;
            if (device != null)
            {
                // A module counts as enabled only when its own flag and the linked device are both
                // enabled.
                result = bEnabled && device.Enabled;
            }
            else
            {
                result = bEnabled;
            }
            return result;
        }
    }

    public virtual IValidationRules ValidationRules
    {
        get
        {
            // The linked device serves as the rules object, so this is null when no device is set.
            return device;
        }
    }

    public virtual PaduModule Device
    {
        get
        {
            return device;
        }
        set
        {
            device = value;
        }
    }

    public virtual int SlotNr
    {
        get
        {
            return slotNr;
        }
        set
        {
            slotNr = value;
        }
    }

    public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
    {
        PropertyDescriptorCollection properties = null;
        properties = base.GetProperties(attributes);
        (properties["Timebase"] as LockedPropertyDescriptor).SetReadOnly(true);
        return properties;
    }

    protected void ConfigureSignals(DeviceConfig deviceConfig, [MarshalAs(UnmanagedType.U1)] bool all, [MarshalAs(UnmanagedType.U1)] bool reset, [MarshalAs(UnmanagedType.U1)] bool resetSignalList)
    {
        SignalLink link = null;
        string strPdaPrefix = null;
        string templateName = null;
        ModuleData template = null;
        SignalListData aiModuleConfig = null;
        ScaledSignal[] analogs = null;
        ScaledSignal analogIn = null;
        SignalData aiSignal = null;
        SignalSerializer pda = null;
        AnalogSignal5 analogSignal = null;
        SignalListData diModuleConfig = null;
        SignalBase digitalIn = null;
        SignalData diSignal = null;
        DigitalSignal5 digitalSignal = null;
        int digitalInputCount = 0;
        SignalBase[] digitals = null;
        int i, k, j, numberOfSignals;

        // Signal objects created below are tied to the first link of the device, while the
        // channels come from this module's own first link.
        link = device.links[0];
        k = this.slotNr;
        strPdaPrefix = "(" + (moduleNr).ToString() + ") " + Name;
        templateName = PaduModule.GetModuleTemplate(modType);
        template = LoadModuleTemplate(templateName);
        pda = new SignalSerializer();

        // Each group is handled only when the module has channels of that kind. Init clears pda so
        // the group's text holds only its own signals.
        if (links[0].Analog.Length > 0)
        {
            pda.Init();

            // do the AI-module template
            aiModuleConfig = template.GetSignalGroup("AnalogIn");
            if (aiModuleConfig == null)
                throw new Exception(Localizer.Format("PaduSitInvalidModuleTemplateMissingItem", templateName, "<Signals Name=\"AnalogIn\">"));

            // With reset, the template's signal list is emptied and rebuilt with AddSignal.
            // Otherwise every channel must already have an entry at its SignalNr, and a shorter
            // template throws.
            if (reset)
                aiModuleConfig.Signal.Clear();

            numberOfSignals = 0;
            analogs = links[0].Analog;
            for (j = 0; j < analogs.Length; ++j)
            {
                analogIn = analogs[j];
                // Valid channels are always processed. Invalid ones are processed only when all is
                // true: they get template text but no AnalogSignal5.
                if (all || analogIn.Valid)
                {
                    if (reset)
                    {
                        aiSignal = aiModuleConfig.AddSignal();
                    }
                    else
                    {
                        if (analogIn.signalId.SignalNr >= aiModuleConfig.Signal.Count)
                        {
                            throw new Exception(templateName + " is an invalid template: incorrect number of analog signals");
                        }
                        aiSignal = aiModuleConfig.Signal[(int)analogIn.signalId.SignalNr];
                    }
                }
                else continue;

                // Writes the channel's settings into pda. GetString just after reads them back as
                // that signal's text, so the order matters.
                analogIn.SerializeSettings(false, pda);

                aiSignal.UserText = analogIn.Name;

                aiSignal.PdaText = pda.GetString();
                this.ConfigureSignal(aiSignal, analogIn);

                // Counts every template entry written, invalid channels included. With all true
                // and 8 channels, 8 is recorded even if only 5 get signal objects.
                ++numberOfSignals;

                if (!analogIn.Valid)
                {
                    continue;
                }

                // The new signal's index is the current count of the analog list, so indexes run
                // on from signals already added by other modules.
                analogSignal = new AnalogSignal5(link, deviceConfig.Analogs.Count, strPdaPrefix, analogIn);

                analogSignal.ConfigSignalGroup = aiModuleConfig.Name;
                analogSignal.ConfigSignalNr = (int)aiSignal.Number;
                analogSignal.ModuleSlot = k;

                deviceConfig.Analogs.Add(analogSignal);
            }
            // The tab-formatted text is taken after the loop, so it covers every signal serialized
            // since Init.
            aiModuleConfig.PdaText = pda.GetTabString();

            // set number of signals attribute
            if (resetSignalList)
                aiModuleConfig.NumberOfSignals.Value = aiModuleConfig.NumberOfSignals.Max;
            else
                aiModuleConfig.NumberOfSignals.Value = numberOfSignals;
        }

        // The digital group mirrors the analog steps, filling DigitalIn and adding DigitalSignal5
        // objects to deviceConfig.Digitals.
        if (links[0].Digital.Length > 0)
        {
            pda.Init();

            // do the DI-module template
            diModuleConfig = template.GetSignalGroup("DigitalIn");
            if (diModuleConfig == null)
                throw new Exception(Localizer.Format("PaduSitInvalidModuleTemplateMissingItem", templateName, "<Signals Name=\"DigitalIn\">"));

            if (reset)
                diModuleConfig.Signal.Clear();

            digitalInputCount = 0;
            digitals = links[0].Digital;
            for (i = 0; i < digitals.Length; ++i)
            {
                digitalIn = digitals[i];
                if (all || digitalIn.Valid)
                {
                    if (reset)
                    {
                        diSignal = diModuleConfig.AddSignal();
                    }
                    else
                    {
                        if (digitalIn.signalId.SignalNr >= diModuleConfig.Signal.Count)
                        {
                            throw new Exception(templateName + " is an invalid template: incorrect number of digital signals");
                        }
                        diSignal = diModuleConfig.Signal[(int)digitalIn.signalId.SignalNr];
                    }
                }
                else continue;

                digitalIn.SerializeSettings(false, pda);

                diSignal.UserText = digitalIn.Name;

                diSignal.PdaText = pda.GetString();
                this.ConfigureSignal(diSignal, digitalIn);

                ++digitalInputCount;

                if (!digitalIn.Valid)
                {
                    continue;
                }

                digitalSignal = new DigitalSignal5(link, deviceConfig.Digitals.Count, strPdaPrefix, digitalIn);

                digitalSignal.ConfigSignalGroup = diModuleConfig.Name;
                digitalSignal.ConfigSignalNr = (int)diSignal.Number;
                digitalSignal.ModuleSlot = k;

                deviceConfig.Digitals.Add(digitalSignal);
            }
            diModuleConfig.PdaText = pda.GetTabString();

            // set number of signals attribute
            if (resetSignalList)
                diModuleConfig.NumberOfSignals.Value = diModuleConfig.NumberOfSignals.Max;
            else
                diModuleConfig.NumberOfSignals.Value = digitalInputCount;
        }

        // The slot number indexes both arrays, which is why slotNr must hold a valid slot here.
        deviceConfig.ModuleConfigurations[k] = template.Serialize();
        deviceConfig.ModuleNames[k] = Name + " (" + moduleNr + ")";
    }

    public virtual void ConfigureModule(DeviceConfig deviceConfig)
    {
        // Includes every channel and keeps the existing template entries, so each channel's text
        // lands at its own SignalNr and the recorded count equals the channel count.
        this.ConfigureSignals(deviceConfig, true, false, false);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool IsSupported(ValidationContext context, [MarshalAs(UnmanagedType.U1)] bool flag)
    {
        // Always true here. Subclasses may override.
        return true;
    }

    /// <summary>
    /// Loads the module and signal settings texts
    /// </summary>
    /// <param name="node"><see cref="XmlNode">xml node</see> with the settings</param>
    public void LoadSignalTexts(XmlNode node)
    {
        XmlNode infoNode = null;
        string s = null;
        string s2 = null;
        string strValue;
        string signallistname;
        SignalBase[] signallist = null;
        SettingsSerializer settings = null;

        infoNode = node["ModuleInfo"];
        if (infoNode != null)
        {
            // PdaText carries the tab-formatted part and PdaText2 the plain part, matching the
            // pair LoadModuleTemplate writes. Nothing is applied when PdaText is empty.
            s = XmlHelper.LoadElementString(infoNode, "PdaText", "");
            s2 = XmlHelper.LoadElementString(infoNode, "PdaText2", "");
            if (!string.IsNullOrEmpty(s))
            {
                settings = new SettingsSerializer();
                settings.SetTabString(s);
                settings.SetString(s2);
                this.SerializeSettings(true, settings);
                if (device != null)
                    device.Timebase = timebase;
            }
        }

        // GetElementsByTagName searches all descendants, and groups whose Name is neither AnalogIn
        // nor DigitalIn are skipped.
        foreach (XmlElement signallistnode in (node as XmlElement).GetElementsByTagName("Signals"))
        {
            signallistname = signallistnode.Attributes["Name"].Value;

            signallist = null;
            if (signallistname == "AnalogIn")
            {
                signallist = links[0].Analog;
            }
            else if (signallistname == "DigitalIn")
            {
                signallist = links[0].Digital;
            }
            if (signallist == null) continue;

            bool only_changes = false;

            SignalSerializer allPda = new SignalSerializer();

            strValue = XmlHelper.LoadElementString(signallistnode, "PdaText", "");
            if (strValue.Contains("\t"))
            {
                allPda.SetTabString(strValue);
                // Signal texts are applied only when the group text contains a tab and its header
                // reports change data. A group text without a tab leaves every signal in that
                // group untouched.
                only_changes = allPda.ReadHeader(2);
            }

            foreach (XmlNode signalnode in signallistnode.GetElementsByTagName("Signal"))
            {
                int signalnr = Int32.Parse(signalnode.Attributes["Number"].Value);

                // Signal numbers beyond the channel array are ignored rather than treated as
                // errors.
                if (signalnr >= signallist.Length)
                    continue;

                SignalBase signal = signallist[signalnr];

                if (only_changes)
                {
                    strValue = XmlHelper.LoadElementString(signalnode, "PdaText", "");
                    if (strValue.Contains("\t"))
                    {
                        // The same serializer, holding the group header, is reused for each
                        // signal, with only the per-signal string replaced before reading.
                        allPda.SetString(strValue);
                        signal.SerializeSettings(true, allPda);
                    }
                }
            }
        }
    }

    protected override XmlElement SaveToXml(XmlDocument doc, [MarshalAs(UnmanagedType.U1)] bool bIncludeDynamicData, [MarshalAs(UnmanagedType.U1)] bool bIncludeDataInFile)
    {
        XmlElement element = null;
        element = base.SaveToXml(doc, bIncludeDynamicData, bIncludeDataInFile);
        // Added after the base class elements.
        XmlHelper.AddElement(element, "SlotNr", slotNr);
        return element;
    }

    protected override void LoadFromXml(XmlNode node, int version, [MarshalAs(UnmanagedType.U1)] bool bLoadStaticData, [MarshalAs(UnmanagedType.U1)] bool bLoadDynamicData)
    {
        // Read before the base class loads, with the current slot as the default when the element
        // is missing.
        slotNr = XmlHelper.LoadElementInt(node, "SlotNr", slotNr);
        base.LoadFromXml(node, version, bLoadStaticData, bLoadDynamicData);
    }

    protected virtual ModuleData LoadModuleTemplate(string typeStr)
    {
        ModuleData template = null;
        SettingsSerializer pda = null;
        string templateFile = null;
        template = null;
        pda = null;
        string fileName;
        if (PaduModule.ModuleConfigProvider != null)
        {
            fileName = PaduModule.ModuleConfigProvider.GetFilename(typeStr);
        }
        else
        {
            // With no provider the name stays empty, which leads to the exception below.
            fileName = "";
        }
        templateFile = fileName;
        if (string.IsNullOrEmpty(templateFile) || !(System.IO.File.Exists(templateFile)))
        {
            // Throws when the provider gives no file name or the file does not exist.
            throw new Exception(Localizer.Format("PaduSitNoModuleTemplate", typeStr));
        }
        template = ModuleData.LoadFromFile(templateFile);
        template.ModuleInfo.UserText = this.Name;
        pda = new SettingsSerializer();
        // The module's current settings are written into the template's module info as a
        // tab-formatted text and a plain text.
        this.SerializeSettings(false, pda);
        template.ModuleInfo.PdaText = pda.GetTabString();
        template.ModuleInfo.PdaText2 = pda.GetString();
        return template;
    }

    /// <summary>
    /// Empty hook. ConfigureSignals calls it for each written template entry, after that entry's
    /// texts have been set.
    /// </summary>
    protected virtual void ConfigureSignal(SignalData signal, SignalBase channel)
    {
    }

    internal override void SerializeSettings([MarshalAs(UnmanagedType.U1)] bool bGet, SettingsSerializer pda)
    {
        base.SerializeSettings(bGet, pda);
        // Exchanged after the base settings, with -1 as the default and the full int range as
        // bounds.
        pda.Exchange(bGet, 51, ref slotNr, -1, Int32.MinValue, Int32.MaxValue);
    }
}
