// The rest of OPCServerProxy (IOPCServerProxy): client event subscriptions and browsing the current branch.
using System;
using System.Collections;
using System.Runtime.InteropServices;
using qualelia;
using OPC;
using OPCDA;
using OPCDA.NET;

internal partial class OPCServerProxy
{
	/// <summary>
	/// Each flag bit is handled on its own: Shutdown | DataChange adds the handler to both
	/// LifetimeEnded and DataChanged, and any other bits are ignored.
	/// </summary>
	public virtual void Advise(OPCEventFlag flag, IOPCEventHandler eventHandler)
	{
		if ((flag & OPCEventFlag.Shutdown) != 0)
			LifetimeEnded += (EventHandler)DelegateHelper.CreateDelegate(eventHandler, OPCEventFlag.Shutdown);
		if ((flag & OPCEventFlag.DataChange) != 0)
			DataChanged += (OPCDataChangeHandler)DelegateHelper.CreateDelegate(eventHandler, OPCEventFlag.DataChange);
	}

	/// <summary>
	/// Mirrors Advise bit by bit, removing from each flagged event a delegate built from the
	/// handler in the same way.
	/// </summary>
	public virtual void Unadvise(OPCEventFlag flag, IOPCEventHandler eventHandler)
	{
		if ((flag & OPCEventFlag.Shutdown) != 0)
			LifetimeEnded -= (EventHandler)DelegateHelper.CreateDelegate(eventHandler, OPCEventFlag.Shutdown);
		if ((flag & OPCEventFlag.DataChange) != 0)
			DataChanged -= (OPCDataChangeHandler)DelegateHelper.CreateDelegate(eventHandler, OPCEventFlag.DataChange);
	}

	/// <summary>Connects to the OPC server and creates the item groups; with a positive timeout (ms) the connection is given up after it.</summary>
	internal void Connect(int timeout)
	{
		Exception error = null;
		// Connecting runs on a background thread so that Join below can bound the wait; exceptions
		// are caught there and handed back through error, to be rethrown on the calling thread.
		System.Threading.Thread worker = new System.Threading.Thread(delegate()
		{
			try
			{
				OpcServer server = new OpcServer();
				int hr = server.Connect(Host, ServerProgId);
				if (HRESULTS.Failed(hr))
				{
					throw new COMException("OPC server " + ServerProgId + " could not be connected", hr);
				}
				// Server is assigned only after a successful connect with the shutdown handler
				// attached, so CreateGroup works on a connected server.
				server.ShutdownRequested += new ShutdownRequestEventHandler(OnShutdownRequested);
				Server = server;
				int rc;
				PropertyGroup = Server.AddGroup("OPCPropertyGroup", false, 1000, 0, out rc);
				CreateGroup();
			}
			catch (Exception ex)
			{
				error = ex;
			}
		});
		worker.IsBackground = true;
		worker.Start();
		// A timeout of 0 or less waits without limit; 5000, for example, gives up after five
		// seconds with a TimeoutException.
		if (!worker.Join(timeout > 0 ? timeout : System.Threading.Timeout.Infinite))
		{
			throw new TimeoutException("OPC server " + ServerProgId + " did not answer");
		}
		// OPC errors leave as a COMException with the same HRESULT, as in BrowseCurrentBranch.
		if (error is OPCException)
		{
			throw new COMException(error.Message, ((OPCException)error).hResult);
		}
		if (error != null)
		{
			throw error;
		}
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
