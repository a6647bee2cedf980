/*
 * Serializable link item that passes root module, name and direction unchanged to FobLinkItem.
 */
using System;

[Serializable()]
public class ModuleDescriptor : FobLinkItem
{
	public ModuleDescriptor(ModuleBase root, string name, LinkDirection tp) : base(root, name, tp)
	{
	}
}
