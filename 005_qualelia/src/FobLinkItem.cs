using System;

using qualelia.IoConfiguration;

/// <summary>
/// signal link assigned to a FOB link
/// </summary>
[Serializable]
public class FobLinkItem : SignalLink
{
    #region constructors/destructor
    public FobLinkItem(ModuleBase module, string name, LinkDirection direction)
        : base(module, name, direction)
    {
    }
    #endregion

    #region methods
    /// <summary>
    /// overridden; sets the MB32 protocol on the link it is attached to
    /// </summary>
    public override void Attach(LinkBase link, int nr)
    {
        base.Attach(link, nr);

        FobLink2 fobLink = link as FobLink2;
        if (fobLink != null)
        {
            fobLink.Protocol = FobLinkProtocolEnum.Mb32;
        }
    }

    /// <summary>
    /// disables all analog and digital channels of the link
    /// </summary>
    protected void DisableAllChannels(SignalLink link)
    {
        ScaledSignal[] analogs = link.Analog;
        for (int i = 0; i < analogs.Length; i++)
        {
            analogs[i].TempDisabled = true;
        }

        SignalBase[] digitals = link.Digital;
        for (int i = 0; i < digitals.Length; i++)
        {
            digitals[i].TempDisabled = true;
        }
    }
    #endregion
}
