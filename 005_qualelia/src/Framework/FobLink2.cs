/*
 * FobLink2: the fibre-optic link of a FOB-D board; the modules attached to it choose its protocol.
 */
using System;
using qualelia.IoConfiguration;

[Serializable]
public class FobLink2 : FobLink
{
    public FobLink2(int nLink, InterfaceNode node, LinkDirection direction)
        : base(nLink, node, direction)
    {
    }

    public FobLinkProtocolEnum LinkProtocol
    {
        get { return linkProtocol; }
        set { linkProtocol = value; }
    }

    public new FobLinkProtocolEnum Protocol
    {
        get { return linkProtocol; }
        set { linkProtocol = value; }
    }
}
