/*
 * Builds the signal layout of analog and digital input modules. Each class returns the editor
 * columns for its kind of signal. It creates one primary SimpleTrigger that holds a fixed number
 * of channels chosen by modType and stores it as the only entry in links. When ConfigureSignal is
 * called, it copies the per-channel settings of a signal into its SignalData. Each trigger carries
 * both an analog and a digital array, and the array that is not used is left empty.
 */
using qualelia.IoConfiguration.Xml;
using System;

[Serializable]
public class AnalogModuleBase : LinkedModuleBase
{
    public AnalogModuleBase(IoConfig config, DeviceType modDevType) :
        base(config, modDevType)
    {
    }

    /// <summary>
    /// Returns six columns in display order. The width factors 0.54 + 4 × 0.1 + 0.06 add up to 1.0,
    /// so changing one width means adjusting another to keep that total. The direction argument is
    /// not used.
    /// </summary>
    public override ColumnDescriptor[] GetAnalogColumns(LinkDirection direction)
    {
        ColumnDescriptor[] tmplItemCreators = new ColumnDescriptor[6];

        // name
        tmplItemCreators[0] = new ColumnDescriptor("Name", "Name",
            EditorKind.NameCommentEdit, 0.54f);
        // unit
        tmplItemCreators[1] = new ColumnDescriptor("Unit", "Unit",
            EditorKind.TextEdit, 0.1f);
        // min
        tmplItemCreators[2] = new ColumnDescriptor("Min", "Min",
            EditorKind.MinMaxEdit, 0.1f);
        // max
        tmplItemCreators[3] = new ColumnDescriptor("Max", "Max",
            EditorKind.MinMaxEdit, 0.1f);
        // filter
        tmplItemCreators[4] = new ColumnDescriptor("AntiAliasFilter", "Filter",
            EditorKind.CheckEdit, 0.1f);
        // activity state
        tmplItemCreators[5] = new ColumnDescriptor("Active", "Active",
            EditorKind.CheckEdit, 0.06f);

        return tmplItemCreators;
    }

    /// <summary>
    /// Builds one primary trigger and, depending on modType, an array of identically set up analog
    /// channels indexed from 0. Only the count, unit, terminal type and range values differ between
    /// device types.
    /// </summary>
    protected override void CreateLinks()
    {
        AnalogInputChannel line;
        AnalogInputChannel slot;
        SimpleTrigger term = null;
        AnalogInputChannel[] analog = new AnalogInputChannel[0];

        term = new SimpleTrigger(this, string.Empty, LinkDirection.Primary);

        switch (modType)
        {
            case DeviceType.Dummy:
                analog = new AnalogInputChannel[16];
                for (int i = 0; i < analog.Length; ++i)
                {
                    // Each channel gets volts, with range and Max of 10.0. X1 must be assigned
                    // after Max so it copies 10.0. X2 copies Min as the constructor left it, since
                    // Min is never assigned here.
                    line = new AnalogInputChannel(term, i);
                    line.Unit = "V";
                    line.PhysUnit = "V";
                    line.TerminalType = "qualeliaMS16xAI-10V";
                    line.PhysicalRange = 10.0;
                    line.Max = 10.0;
                    line.X1 = line.Max;
                    line.X2 = line.Min;
                    line.PhysicalRange2 = 0.0;

                    analog[i] = line;
                }
                break;
            // Eight channels follow the same pattern, with 312.0 as both range and Max, so X1
            // becomes 312.0.
            case DeviceType.Padu8:
                analog = new AnalogInputChannel[8];
                for (int i = 0; i < analog.Length; ++i)
                {
                    slot = new AnalogInputChannel(term, i);
                    slot.Unit = "V";
                    slot.PhysUnit = "V";
                    slot.TerminalType = "qualeliaMS8xAI-110VAC";
                    slot.PhysicalRange = 312.0;
                    slot.Max = 312.0;
                    slot.X1 = slot.Max;
                    slot.X2 = slot.Min;
                    slot.PhysicalRange2 = 0.0;

                    analog[i] = slot;
                }
                break;
            // Three channels in amperes. Unlike the other types, PhysicalRange2 is set to a
            // nonzero 100.0 alongside a range and Max of 6.25.
            case DeviceType.qualeliaMS_3xAI:
                analog = new AnalogInputChannel[3];
                for (int i = 0; i < analog.Length; ++i)
                {
                    line = new AnalogInputChannel(term, i);
                    line.Unit = "A";
                    line.PhysUnit = "A";
                    line.TerminalType = "qualeliaMS3xAI-1A-100A";
                    line.PhysicalRange = 6.25;
                    line.Max = 6.25;
                    line.X1 = line.Max;
                    line.X2 = line.Min;
                    line.PhysicalRange2 = 100.0;

                    analog[i] = line;
                }
                break;
            case DeviceType.Modbus_Int:
                break;
            // Sixteen channels in milliamperes, with range and Max of 20.0.
            case DeviceType.Modbus_Real:
                analog = new AnalogInputChannel[16];
                for (int i = 0; i < analog.Length; ++i)
                {
                    line = new AnalogInputChannel(term, i);
                    line.Unit = "mA";
                    line.PhysUnit = "mA";
                    line.TerminalType = "qualeliaMS16xAI-20mA";
                    line.PhysicalRange = 20.0;
                    line.Max = 20.0;
                    line.X1 = line.Max;
                    line.X2 = line.Min;
                    line.PhysicalRange2 = 0.0;

                    analog[i] = line;
                }
                break;
        }

        term.Analog = analog;
        // Digital is always set to an empty array, so code walking it sees zero items instead of
        // null.
        term.Digital = new SignalBase[0];

        // links is replaced rather than appended to, so each call leaves exactly one trigger.
        links = new SimpleTrigger[1];
        links[0] = term;
    }

    /// <summary>
    /// Writes only the anti-alias filter flag, under "FilterSetting". Unit, range and activity
    /// values are not copied here.
    /// </summary>
    protected override void ConfigureSignal(SignalData sig, SignalBase signal)
    {
        AnalogInputChannel info;

        info = signal as AnalogInputChannel;

        // antialias filter
        sig.SetProperty("FilterSetting", info.AntiAliasFilter);
    }
}

//---------------------------------------------------------------------------------------------
[Serializable]
public class DigitalModuleConfig : LinkedModuleBase
{
    public DigitalModuleConfig(IoConfig config, DeviceType modDevType) :
        base(config, modDevType)
    {
    }

    /// <summary>
    /// Returns four columns whose width factors 0.6 + 0.18 + 0.16 + 0.06 sum to 1.0. As with the
    /// analog columns, the direction argument is not used.
    /// </summary>
    public override ColumnDescriptor[] GetDigitalColumns(LinkDirection direction)
    {
        ColumnDescriptor[] tmplItemCreators = new ColumnDescriptor[4];

        // name
        tmplItemCreators[0] = new ColumnDescriptor("Name", "Name",
            EditorKind.NameCommentEdit, 0.6f);
        // debounce mode
        tmplItemCreators[1] = new ColumnDescriptor("DebounceFilterAsString", "DebounceFilter",
            EditorKind.ComboDebounceFilter, 0.18f);
        // duration
        tmplItemCreators[2] = new ColumnDescriptor("DebounceTime", "DebounceTime",
            EditorKind.SpinEdit_0_65535_1, 0.16f);
        // activity state
        tmplItemCreators[3] = new ColumnDescriptor("Active", "Active",
            EditorKind.CheckEdit, 0.06f);

        return tmplItemCreators;
    }

    /// <summary>
    /// Every module type gets 16 debounced inputs except qualeliaMS_32_DI_24V, which gets 32. Any
    /// other modType, including unlisted ones, yields channels with indices 0 to 15.
    /// </summary>
    protected override void CreateLinks()
    {
        SimpleTrigger term = null;
        DebouncedDigitalInput[] digital = null;

        term = new SimpleTrigger(this, string.Empty, LinkDirection.Primary);

        int n = 16;
        if (modType == DeviceType.qualeliaMS_32_DI_24V)
            n = 32;
        digital = new DebouncedDigitalInput[n];

        for (int i = 0; i < digital.Length; ++i)
        {
            // Each channel receives only the trigger and its index, so its debounce settings start
            // at whatever the constructor sets.
            digital[i] = new DebouncedDigitalInput(term, i);
        }

        term.Digital = digital;
        // The analog side is left as an empty array, mirroring the analog module's empty digital
        // array.
        term.Analog = new ScaledSignal[0];

        links = new SimpleTrigger[1];
        links[0] = term;
    }

    /// <summary>
    /// Both values are stored as strings: the debounce mode through its ToString and the time
    /// through int.ToString, so a time of 250 becomes "250".
    /// </summary>
    protected override void ConfigureSignal(SignalData sig, SignalBase signal)
    {
        DebouncedDigitalInput digSig;

        digSig = signal as DebouncedDigitalInput;

        sig.SetProperty<string>("Debouncing", digSig.DebounceFilter.ToString());
        int time = digSig.DebounceTime;
        sig.SetProperty<string>("Duration", time.ToString());
    }
}
