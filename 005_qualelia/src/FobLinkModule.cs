/*
 * Holds the settings of a fiber optic link on a module: a link mode, a protocol and a signal
 * count, which start as Auto, Mb3 and 32. Changing the protocol or the mode raises
 * OnSettingsChanged only when the value actually differs. The protocol is copied onto the base's
 * link whenever that link is a FobLink2, both in the setter and when Apply attaches a new link.
 */
using System;
using qualelia.IoConfiguration;

/// <summary>
/// Fiber optic link of a module with mode and protocol
/// </summary>
[Serializable]
public class FobLinkModule : SignalLink
{
    public FobLinkModeEnum linkMode;
    public int modSignals;
    protected FobLinkProtocolEnum linkProtocol;

    public FobLinkModule(ModuleBase module, string name, LinkDirection direction)
        : base(module, name, direction)
    {
        linkMode = FobLinkModeEnum.Auto;
        linkProtocol = FobLinkProtocolEnum.Mb3;
        modSignals = 32;
    }

    public FobLinkProtocolEnum LinkProtocol
    {
        get
        {
            return linkProtocol;
        }
        set
        {
            // Only a real change notifies. The copy to the link below runs even when the value is
            // unchanged, so setting the same protocol again re-syncs the attached link.
            if (linkProtocol != value)
            {
                linkProtocol = value;
                OnSettingsChanged();
            }
            FobLink2 fobLink = link as FobLink2;
            if (fobLink != null)
                fobLink.LinkProtocol = linkProtocol;
        }
    }

    /// <summary>
    /// Sets the link mode and adapts the data type of the analog signals
    /// </summary>
    /// <param name="mode">new link mode</param>
    public void SetLinkMode(FobLinkModeEnum mode)
    {
        // Returning early skips both the re-typing of the analog signals and a needless settings
        // notification.
        if (mode == linkMode)
            return;

        linkMode = mode;
        // Auto leaves the existing analog types as they are. Int is used for any non-Auto mode
        // other than Real and S5Real.
        if (linkMode != FobLinkModeEnum.Auto)
        {
            IoDataType type = IoDataType.Int;
            if (linkMode == FobLinkModeEnum.Real)
                type = IoDataType.Real;
            else if (linkMode == FobLinkModeEnum.S5Real)
                type = IoDataType.S5Real;

            for (int i = 0; i < Analog.Length; i++)
                Analog[i].Type = type;
        }
        OnSettingsChanged();
    }

    public override void Apply(LinkBase newLink, int index)
    {
        // The base runs first and the protocol is applied afterwards, so the new link ends up with
        // this module's protocol. Links that are not FobLink2 are left alone.
        base.Apply(newLink, index);
        FobLink2 fobLink = newLink as FobLink2;
        if (fobLink != null)
            fobLink.LinkProtocol = linkProtocol;
    }
}
