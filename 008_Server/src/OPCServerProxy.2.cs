// The rest of OPCServerProxy (IOPCServerProxy): client event subscriptions and browsing the current branch.
using System;
using System.Collections;
using System.Runtime.InteropServices;
using qualelia;

internal partial class OPCServerProxy
{
	public virtual void Advise(OPCEventFlag flag, IOPCEventHandler eventHandler)
	{
		if ((flag & OPCEventFlag.Shutdown) != 0)
			LifetimeEnded += (EventHandler)DelegateHelper.CreateDelegate(eventHandler, OPCEventFlag.Shutdown);
		if ((flag & OPCEventFlag.DataChange) != 0)
			DataChanged += (OPCDataChangeHandler)DelegateHelper.CreateDelegate(eventHandler, OPCEventFlag.DataChange);
	}

	public virtual void Unadvise(OPCEventFlag flag, IOPCEventHandler eventHandler)
	{
		if ((flag & OPCEventFlag.Shutdown) != 0)
			LifetimeEnded -= (EventHandler)DelegateHelper.CreateDelegate(eventHandler, OPCEventFlag.Shutdown);
		if ((flag & OPCEventFlag.DataChange) != 0)
			DataChanged -= (OPCDataChangeHandler)DelegateHelper.CreateDelegate(eventHandler, OPCEventFlag.DataChange);
	}

	/// <summary>Names of the current branch's entries that pass the browse filter.</summary>
	public virtual int BrowseCurrentBranch(OPCBrowseType browseType, out ArrayList names)
	{
		try
		{
			return Server.Browse((OPCBROWSETYPE)browseType, BrowseFilter, BrowseTypeFilter, BrowseAccessRights, out names);
		}
		catch (OPCException ex)
		{
			throw new COMException(ex.Message, ex.hResult);
		}
	}
}
