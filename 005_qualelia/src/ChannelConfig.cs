/*
 * Builds the column layout for this module's signal table and creates its single link, with its
 * analog and digital signals attached to that one link object.
 */
using System;

[Serializable]
public class ChannelConfig : ModuleBase
{
    #region Constructor & Destructor

    /// <summary>
    /// No setup of its own; all initialisation is left to the base constructor.
    /// </summary>
    public ChannelConfig(IoConfig config, DeviceType deviceType)
        : base(config, deviceType)
    {

    }
    #endregion Constructors & Destructor

    #region Method

    /// <summary>
    /// The direction argument is ignored, so every direction gets the same seven columns; the float
    /// arguments add up to 1.0 (0.42+0.06+0.1+0.1+0.16+0.06+0.1).
    /// </summary>
    public override ColumnDescriptor[] GetAnalogColumns(LinkDirection direction)
    {
        ColumnDescriptor[] ret = null;

        ret = new ColumnDescriptor[7]{
            new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.42f),
            new ColumnDescriptor("Unit", "Unit", EditorKind.TextEdit,0.06f), 
            new ColumnDescriptor("ScaleGain", "Gain", EditorKind.GainOffsetEdit, 0.1f),
            new ColumnDescriptor("ScaleOffset", "Offset", EditorKind.GainOffsetEdit,0.1f),
            new ColumnDescriptor("DataMode","PacoDataMode",EditorKind.PacoDataModeEdit,0.16f),
            new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f),
            new ColumnDescriptor("CurrentValue","CurrentValue",EditorKind.ReadOnlyTextEdit, 0.1f)
        };

        return ret;
    }

    protected override void CreateLinks()
    {
        FobLinkModule XX = new LinkDefinition(this, string.Empty, LinkDirection.Primary);
        AnalogChannel4[] analogSigDesc = new AnalogChannel4[4];
        for (int i = 0; i < analogSigDesc.Length; ++i)
        {
            // Each analog channel is bound to the link with its index 0 to 3 and then typed as
            // LWORD.
            analogSigDesc[i] = new AnalogChannel4(XX, i);
            analogSigDesc[i].Type = IoDataType.LWORD;
        }
        var signDigDesc = new SignalBase[8];
        // The digital signals use indexes 0 to 7 on the same link.
        for (int i = 0; i < signDigDesc.Length; ++i)
            signDigDesc[i] = new SignalBase(XX, i);
        XX.linkMode = qualelia.IoConfiguration.FobLinkModeEnum.Integer;
        XX.modSignals = 32;
        XX.Analog = analogSigDesc;
        XX.Digital = signDigDesc;

        // This replaces any earlier links with an array holding only this link.
        links = new FobLinkModule[] { XX };
    }

    #endregion Method
}
