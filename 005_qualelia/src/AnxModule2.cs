/*
 * Models a device module with an IP address, a randomly named address-book entry, one primary link
 * of register signals and a list of sub-modules. It supplies the property-grid descriptors and the
 * grid columns for its analog and digital signals. Saving to XML writes its own fields, the signal
 * counts when only parameters are saved, and each sub-module. Loading reads these back, creates
 * sub-modules through the configuration, resizes the signal arrays and then hands over to the base
 * class. The IP address and address-book name are also exchanged with the settings serializer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using qualelia.Utility;

    [Serializable]
    public partial class AnxModule2 : ModuleBase, IValidationRules
    {
        #region members
        /// <summary>
        /// This field is set from outside, for example by AnxConfigBuilder.Build, and this class
        /// neither saves nor loads it.
        /// </summary>
        public AnxConfiguration AnxConfig;
        protected string ipAddress;
        protected string adbName;
        /// <summary>
        /// Shared by all instances; the constructor locks it because Random is not thread-safe.
        /// </summary>
        private static readonly Random adbNameRandom = new Random();

        protected List<ModuleBase> subModules;

        #endregion
        #region construction/destruction

        public AnxModule2(IoConfig _parent)
            : base(_parent, DeviceType.AnxDevice)
        {
            Random r = adbNameRandom;
            int randomValue;
            lock (r) randomValue = r.Next(1000000);
            string number = randomValue.ToString();

            // The name is "anx" followed by a number from 0 to 999999, for example "anx4711".
            adbName = "anx" + number;
            ipAddress = "192.168.1.1";
            this.subModules = new List<ModuleBase>();
        }

        #endregion

        [ValueName("AnxModule.IpAddress")]
        public string IpAddress
        {
            get
            {
                return this.ipAddress;
            }
            set
            {
                // A null value is stored as an empty string.
                if (value == null) value = String.Empty;
                ipAddress = value;
            }
        }

        public string AddressbookName
        {
            get
            {
                return this.adbName;
            }
        }

        #region descriptors/folding

        public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            PropertyDescriptorCollection expandedDescriptors = null;
            PropertyDescriptorCollection modifiedDescriptors = null;
            PropertyDescriptor desc = null;
            int i = 0;

            expandedDescriptors = null;
            modifiedDescriptors = null;
            desc = null;

            // get the descriptors of the derived interface
            expandedDescriptors = TypeDescriptor.GetProperties(this, attributes, true);

            // get the modified descriptors of this instance
            modifiedDescriptors = base.GetProperties(attributes);

            // inject readonly attribute to fixed properties
            desc = expandedDescriptors["IpAddress"];
            // Adds an IpAddress descriptor wrapped with the lock flag bLocked. This descriptor
            // comes from the full descriptor set of this instance, while the rest come from the
            // base class.
            modifiedDescriptors.Add(new LockedPropertyDescriptor(desc, bLocked));

            // remove the timebase parameter from the descriptors
            for (i = 0; i < modifiedDescriptors.Count; ++i)
            {
                desc = modifiedDescriptors[i];
                if (desc.Name == "Timebase")
                {
                    // Only the first Timebase descriptor is removed, and the loop stops right
                    // after RemoveAt shifts the later items down.
                    modifiedDescriptors.RemoveAt(i);
                    break;
                }
            }

            return modifiedDescriptors;
        }

        public override ColumnDescriptor[] GetAnalogColumns(LinkDirection direction)
        {
            ColumnDescriptor[] configs = null;

            // The widths add up to 1.0 (0.62 + 0.08 + 0.08 + 0.12 + 0.1 + 0), with the Source
            // column given zero width.
            configs = new ColumnDescriptor[6];
            configs[0] = new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.62f);
            configs[1] = new ColumnDescriptor("DropNr", "DropNr", EditorKind.SpinEdit_0_55_1, 0.08f);
            configs[2] = new ColumnDescriptor("RegisterNr", "Register", EditorKind.SpinEdit_0_63_1, 0.08f);
            configs[3] = new ColumnDescriptor("RawDataTypeString", "DataType", EditorKind.ComboAllRawDataTypeEdit, 0.12f);
            configs[4] = new ColumnDescriptor("CurrentValue", "CurrentValue", EditorKind.ReadOnlyTextEdit, 0.1f);
            configs[5] = new ColumnDescriptor("Source", "Source", EditorKind.ReadOnlyTextEdit, 0.0f, 0, true);

            return configs;
        }

        public override ColumnDescriptor[] GetDigitalColumns(LinkDirection direction)
        {
            ColumnDescriptor[] configs;

            // The widths again add up to 1.0: 0.69 + 0.08 + 0.08 + 0.07 + 0.08 + 0.
            configs = new ColumnDescriptor[6];
            configs[0] = new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.69f);
            configs[1] = new ColumnDescriptor("DropNr", "DropNr", EditorKind.SpinEdit_0_55_1, 0.08f);
            configs[2] = new ColumnDescriptor("RegisterNr", "Register", EditorKind.SpinEdit_0_63_1, 0.08f);
            configs[3] = new ColumnDescriptor("BitNr", "BitNr", EditorKind.SpinEdit_0_7_1, 0.07f);
            configs[4] = new ColumnDescriptor("CurrentValue", "CurrentValue", EditorKind.ReadOnlyTextEdit, 0.08f);
            configs[5] = new ColumnDescriptor("Source", "Source", EditorKind.ReadOnlyTextEdit, 0.0f, 0, true);

            return configs;
        }

        public virtual List<ModuleBase> SubModules
        {
            get
            {
                return this.subModules;
            }
        }

        #endregion

        protected override void CreateLinks()
        {
            // Creates one primary link with empty analog and digital arrays. The XML code and
            // AnxConfigBuilder.Build both use it as links[0].
            ModuleLink link = new ModuleLink(this, string.Empty, LinkDirection.Primary);
            link.Analog = new RegisterAnalogSignal[0];
            link.Digital = new RegisterDigitalSignal[0];
            this.links = new ModuleLink[] { link };
        }

        #region xml Serialization

        protected override XmlElement SaveToXml(XmlDocument xmldoc, bool onlyParams, bool skipCalculated)
        {
            XmlElement el_module = null, el_submodules = null;

            el_module = base.SaveToXml(xmldoc, onlyParams, skipCalculated);
            XmlHelper.AddElement(el_module, "IpAddress", ipAddress);
            XmlHelper.AddElement(el_module, "AddressbookName", adbName);

            // memory size parameters
            if (onlyParams)
            {
                // The signal counts are written only for parameter-only saves, which matches the
                // resize that loading does when onlyParams is set.
                XmlHelper.AddElement(el_module, "NrAnalogSignals", this.links[0].Analog.Length);
                XmlHelper.AddElement(el_module, "NrDigitalSignals", this.links[0].Digital.Length);
            }

            // The SubModules element is written even when the list is empty, and each sub-module's
            // element is appended in list order.
            el_submodules = xmldoc.CreateElement("SubModules");
            el_module.AppendChild(el_submodules);
            foreach (ModuleBase m in this.subModules)
                el_submodules.AppendChild(m.CreateXmlElement(xmldoc, onlyParams));

            return el_module;
        }

        protected override void LoadFromXml(XmlNode el_module, int ver, bool skipCalculated, bool onlyParams)
        {
            XmlNode el_submodules = null, el_m = null;
            System.Collections.IEnumerator en = null;
            ModuleBase module = null;
            int moduleType = 0;

            en = null;
            el_m = null;
            module = null;


            // Missing elements keep the current values. The IP address is set through the
            // property, so a null value becomes empty.
            IpAddress = XmlHelper.LoadElementString(el_module, "IpAddress", this.ipAddress);
            adbName = XmlHelper.LoadElementString(el_module, "AddressbookName", this.adbName);

            #region Sub modules
            el_submodules = el_module["SubModules"];
            if (el_submodules != null)
            {
                en = el_submodules.ChildNodes.GetEnumerator();
                while (en.MoveNext())
                {
                    el_m = (XmlNode)en.Current;
                    moduleType = XmlHelper.LoadElementInt(el_m, "ModuleType");
                    // Module types for which CreateModule returns null are skipped. Each module
                    // that is created is loaded, passed to CanApply and added to the
                    // configuration.
                    module = config.CreateModule((DeviceType)moduleType);
                    if (module == null) continue;
                    module.LoadXml(el_m, ver, onlyParams);
                    CanApply(module);
                    config.AddModule(module);
                }
            } // el_submodules

            if (onlyParams)
            {
                // memory size parameters
                int nrAnalog = XmlHelper.LoadElementInt(el_module, "NrAnalogSignals", this.links[0].Analog.Length);
                // The counts default to the current array lengths, so a missing element leaves the
                // size unchanged.
                this.ResizeAnalogSignals(0, nrAnalog, 10000);
                // NrDigital
                int nrDigital = XmlHelper.LoadElementInt(el_module, "NrDigitalSignals", this.links[0].Digital.Length);
                ResizeDigitalSignals(0, nrDigital, 10000);
            }

            #endregion

            // The base class loads last, after the sub-modules and the resized signal arrays are
            // in place.
            base.LoadFromXml(el_module, ver, skipCalculated, onlyParams);
        }
        #endregion

        public override bool HasExtraState()
        {
            return false;
        }

        internal override void SerializeSettings(bool bLoad, SettingsSerializer serializer)
        {
            base.SerializeSettings(bLoad, serializer);

            // Runs after the base exchange. Depending on bLoad, the same calls either write the
            // fields or read them back by ref, under ids 56 and 33.
            serializer.Exchange(bLoad, 56, ref this.ipAddress, this.ipAddress, 100);
            serializer.Exchange(bLoad, 33, ref this.adbName, this.adbName, 100);
        }
    }
