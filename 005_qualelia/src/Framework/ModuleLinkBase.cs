/*
 * ModuleLinkBase: a link of a network interface (TCP/IP channel groups); it holds up to 64
 * module links and no hardware.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ModuleLinkBase : LinkBase
{
    public ModuleLinkBase(int nr, InterfaceNode parent)
        : base(nr, parent, LinkDirection.Primary)
    {
        moduleLinks = new List<SignalLink>(64);
    }

    public override bool IsHardwareLink
    {
        get { return false; }
    }
}
