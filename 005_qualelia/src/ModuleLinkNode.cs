/*
 * A module link node that adds nothing to ModuleLinkBase beyond its constructor.
 */
using System;

[Serializable]
public class ModuleLinkNode : ModuleLinkBase
{
    public ModuleLinkNode(int id, InterfaceNode parent)
        : base(id, parent)
    {
    }
}
