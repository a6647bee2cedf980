/*
 * Defines a signal module with one primary link that starts with 32 analog and 32 digital entries.
 * The counts can be changed through NrAnalogSignals and NrDigitalSignals. The column layouts let
 * each entry's symbol be edited with the OpenPcs symbol editor, alongside its name and active
 * flag, and, for analog entries, its unit and scaling.
 */
using System;
using System.Collections;
using System.ComponentModel;

    [Serializable]
    public class OpenPcsModule : ModuleBase, ISignalModule
    {
        public OpenPcsModule(IoConfig _parent)
            : base(_parent, DeviceType.OpenPcs)
        {
        }

        /// <summary>
        /// Reuses the ReflMemModule value name. Getter and setter both act on links[0], so
        /// CreateLinks must have run first.
        /// </summary>
        [ValueName("ReflMemModule.NrAnalogSignals")]
        public virtual int NrAnalogSignals
        {
            get
            {
                return links[0].Analog.Length;
            }
            set
            {
                ResizeAnalogSignals(0, value);
            }
        }

        /// <summary>
        /// Same pattern as NrAnalogSignals, applied to the digital array of links[0].
        /// </summary>
        [ValueName("ReflMemModule.NrDigitalSignals")]
        public virtual int NrDigitalSignals
        {
            get
            {
                return links[0].Digital.Length;
            }
            set
            {
                ResizeDigitalSignals(0, value);
            }
        }

        public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            return base.GetProperties(attributes);
        }

        public override ColumnDescriptor[] GetAnalogColumns(LinkDirection dir)
        {
            ColumnDescriptor[] configs = null;

            // The widths add up to 1.0 (0.34 + 0.06 + 0.1 + 0.1 + 0.34 + 0.06); keep that sum when
            // changing one.
            configs = new ColumnDescriptor[6];
            configs[0] = new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.34f);
            configs[1] = new ColumnDescriptor("Unit", "Unit", EditorKind.TextEdit, 0.06f);
            configs[2] = new ColumnDescriptor("ScaleGain", "Gain", EditorKind.GainOffsetEdit, 0.1f);
            configs[3] = new ColumnDescriptor("ScaleOffset", "Offset", EditorKind.GainOffsetEdit, 0.1f);
            configs[4] = new ColumnDescriptor("Symbol", "Symbol", EditorKind.OpenPcsSymbolEdit, 0.34f);
            configs[5] = new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f);

            return configs;
        }

        public override ColumnDescriptor[] GetDigitalColumns(LinkDirection dir)
        {
            ColumnDescriptor[] configs = null;

            // The widths again sum to 1.0 across name, symbol and active.
            configs = new ColumnDescriptor[3];
            configs[0] = new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.47f);
            configs[1] = new ColumnDescriptor("Symbol", "Symbol", EditorKind.OpenPcsSymbolEdit, 0.47f);
            configs[2] = new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f);

            return configs;
        }

        protected override void CreateLinks()
        {
            links = new SignalLink[1];
            links[0] = new SignalLink(this, string.Empty, LinkDirection.Primary);
            links[0].Analog = new AnalogSignal2[32];
            links[0].Digital = new DigitalSignal3[32];

            // Each entry is built with its own index i within links[0].
            for (int i = 0; i < 32; i++)
            {
                links[0].Analog[i] = new AnalogSignal2(links[0], i);
                links[0].Digital[i] = new DigitalSignal3(links[0], i);
            }
        }

        /// <summary>
        /// Static, so a single table is shared by all OpenPcsModule instances for the life of the
        /// process.
        /// </summary>
        public static Hashtable Duplicates = new Hashtable();
    }
