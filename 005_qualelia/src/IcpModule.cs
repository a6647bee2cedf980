/*
 * Describes an eight-channel module whose one primary trigger link holds gain channels and no
 * digital signals. It also supplies the grid columns for editing those channels and writes an
 * extra Gain property into each signal's configuration.
 */
using System;
using System.Windows.Forms;
using qualelia.Utility;
using qualelia.IoConfiguration.Xml;

[Serializable]
public class IcpModule : LinkedModuleBase
{
    public IcpModule(IoConfig info)
        : base(info, DeviceType.qualeliaMS_8_ICP)
    {
    }

    public override ColumnDescriptor[] GetAnalogColumns(LinkDirection networkClass)
    {
        // The column width fractions add up to 1.0: 0.6 + 0.1 + 0.12 + 0.12 + 0.06.
        ColumnDescriptor[] ret = new ColumnDescriptor[5];
        ret[0] = new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.6f);
        ret[1] = new ColumnDescriptor("Unit", "Unit", EditorKind.TextEdit, 0.1f);
        ret[2] = new ColumnDescriptor("SensitivityString", "Sensitivity", EditorKind.TextEdit, 0.12f);
        ret[3] = new ColumnDescriptor("Gain", "GainDb", EditorKind.GainDbListEdit, 0.12f);
        ret[4] = new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f);
        return ret;
    }

    protected override void CreateLinks()
    {
        SimpleTrigger modulelink = new SimpleTrigger(this, "", LinkDirection.Primary);

        GainChannel2[] analog = new GainChannel2[8];
        for (int i = 0; i < analog.Length; ++i)
            analog[i] = new GainChannel2(modulelink, i);

        modulelink.Analog = analog;
        modulelink.Digital = new SignalBase[0];

        links = new SimpleTrigger[] { modulelink };
    }

    protected override void ConfigureSignal(SignalData signalData, SignalBase paduLink)
    {
        // Expects the link to be a GainChannel2; any other type gives null and the Gain read
        // throws.
        GainChannel2 icpLink = paduLink as GainChannel2;

        // add additional properties
        float gain = icpLink.Gain;
        // A gain of 20 becomes "20dB"; the float is formatted with the current culture.
        signalData.SetProperty("Gain", gain.ToString() + "dB");
    }
}
