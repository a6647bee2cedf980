/*
 * Validation node for a start link: Validate reads the first entry of links and returns true
 * whether or not that entry is a ModuleLinkBase.
 */
using System;
using System.Security.Permissions;
using System.Windows.Forms;
using qualelia.Logging;

[Serializable]
public class StartLinkValidator : InterfaceNode
{
	public StartLinkValidator(ModuleHost host, IoConfig config)
		: base(host, config)
	{
	}

	public override bool Validate(ValidationContext context, bool mustStop)
	{
		ModuleLinkBase moduleLink = links[0] as ModuleLinkBase;
		return moduleLink == null || true;
	}
}
