/*
 * Wraps one OPC DA server connection for remote clients and forwards value changes of monitored
 * items to them. AddItems puts items into a single item group that CreateGroup creates on first
 * use. CreateGroup chooses the delivery path: a data change callback that feeds OnDataChanged, or
 * a one-shot polling timer that feeds OnUpdateTimerElapsed. Both paths end in NotifyDataChanged,
 * which calls DataCallback. Property queries add items to a separate PropertyGroup only for the
 * length of the call. SyncRoot serializes the timer against handle-list changes and group removal,
 * and OPCException failures reach callers as COMException with the same HRESULT.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

using qualelia;
using qualelia.Logging;
using OPC;
using OPCDA;
using OPCDA.NET;

/// <summary>
/// Proxy for one connection to an OPC DA server. Item values are delivered
/// either through the data change callback of the item group or, if the server
/// does not support it, by polling the group with a timer.
/// </summary>
internal partial class OPCServerProxy : MarshalByRefObject, IOPCServerProxy, IDisposable
{
	/// <summary>
	/// Constructor for OPCServerProxy
	/// </summary>
	/// <param name="serverProgID">The prog id of the OPC server.</param>
	/// <param name="host">The host of the OPC server.</param>
	/// <param name="registry">The provider that owns this connection.</param>
	public OPCServerProxy(string serverProgID, OPC.Common.Host host, OpcDiagnoseProvider registry)
	{
		// The owning provider: its _Deleted member is registered as lease sponsor, and
		// RemoveConnection is called on it when this proxy disconnects.
		Registry = registry;
		// CreateGroup uses Math.Max(MinimumTimebase, 500), so with -1 the group is requested at
		// 500 ms.
		MinimumTimebase = -1;
		// Client handles start at 10, and each AddItems batch reserves a consecutive range.
		NextClientHandle = 10;
		BrowseFilter = string.Empty;
		BrowseTypeFilter = VarEnum.VT_EMPTY;
		BrowseAccessRights = 0;
		UseTimer = false;
		SyncRoot = new object();
		// An empty array rather than null, so the polling handler and the handle list helpers work
		// before any item is added.
		ActiveHandles = new int[0];
		UpdateTimer = null;
		this.Host = host;
		this.ServerProgId = serverProgID;
	}

	private void ReleaseManaged()
	{
		// Passing true unregisters the provider's sponsor from this object's lease.
		SetLeaseRegistration(true);
	}

	private void ReleaseUnmanaged()
	{
		SetLeaseRegistration(false);
	}

	/// <summary>
	/// Initializes the remoting lease and registers the sponsor of the owning provider.
	/// </summary>
	/// <returns></returns>
	public override object InitializeLifetimeService()
	{
		System.Runtime.Remoting.Lifetime.ILease lease = (System.Runtime.Remoting.Lifetime.ILease)base.InitializeLifetimeService();
		// Lease times can only be set while the lease is still in its initial state.
		if(lease.CurrentState == System.Runtime.Remoting.Lifetime.LeaseState.Initial)
		{
			// The proxy lives 60 s at first, each remote call extends it to at least 60 s, and the
			// sponsor has 10 s to answer a renewal request.
			lease.InitialLeaseTime = System.TimeSpan.FromSeconds(60.0);
			lease.RenewOnCallTime = System.TimeSpan.FromSeconds(60.0);
			lease.SponsorshipTimeout = System.TimeSpan.FromSeconds(10.0);
			lease.Register(Registry._Deleted);
		}
		return lease;
	}

	#region IOPCServerProxy Members

	/// <summary>
	/// Gets the minimum supported time base.
	/// </summary>
	/// <returns></returns>
	public virtual int GetMinimumTimebase()
	{
		return MinimumTimebase;
	}

	/// <summary>
	/// Disconnects the proxy from the OPC.
	/// </summary>
	public virtual void Disconnect()
	{
		// Server is set to null at the end, so a second call, for example from the shutdown
		// handler after a failed callback, does nothing.
		if (Server != null)
		{
			// The item group is removed first, which stops the timer or detaches the data change
			// handler before the server goes away.
			RemoveGroup();
			if (PropertyGroup != null)
			{
				try
				{
					PropertyGroup.Remove(false);
				}
				catch (Exception)
				{
				}
				PropertyGroup = null;
			}
			try
			{
				// The shutdown handler is detached first, so a server that is going away cannot
				// trigger Disconnect again.
				Server.ShutdownRequested -= new ShutdownRequestEventHandler(OnShutdownRequested);
				Server.Disconnect();
			}
			catch (Exception)
			{//disconnect failed, OPC server already gone
			}

			Server = null;
			Registry.RemoveConnection(this);
		}
	}

	/// <summary>
	/// Adds a set of items to the item group, creating the group if needed.
	/// </summary>
	/// <param name="itemIDs">An array containing the OPC items to be requested.</param>
	/// <returns>An array with the corresponding client handle and server replies.</returns>
	public virtual OPCItemInfo[] AddItems(string[] itemIDs)
	{
		OPCItemResult[] results = null;
		try
		{
			// On failure CreateGroup leaves ItemGroup null, which makes the check below return
			// null.
			if (ItemGroup == null)
				CreateGroup();
			OpcGroup group = ItemGroup;
			if (group == null)
				return null;
			// The group stays inactive while items are added, and its previous state is restored
			// after the results are built.
			bool wasActive = group.Active;
			ItemGroup.Active = false;
			// Example: with NextClientHandle 10 and three ids the items get client handles 10, 11
			// and 12, and the counter becomes 13.
			int firstHandle = NextClientHandle;
			NextClientHandle = itemIDs.Length + firstHandle;
			OPCItemDef[] itemDefs = new OPCItemDef[itemIDs.Length];
			for (int i = 0; i < itemDefs.Length; i++)
			{
				// VT_EMPTY as requested type lets the server deliver values in the item's
				// canonical type.
				itemDefs[i] = new OPCItemDef(itemIDs[i], true, i + firstHandle, VarEnum.VT_EMPTY);
			}
			if (HRESULTS.Failed(ItemGroup.AddItems(itemDefs, out results)))
				return null;
			OPCItemInfo[] outItems = new OPCItemInfo[itemIDs.Length];
			for (int i = 0; i < outItems.Length; i++)
			{
				// results is parallel to itemIDs, so index i describes itemIDs[i] and client
				// handle i + firstHandle.
				OPCItemResult res = results[i];
				outItems[i] = new OPCItemInfo(itemIDs[i], i + firstHandle,
					res.HandleServer, res.Error, (AccessFlags)res.AccessRights, res.CanonicalDataType);
			}
			// In polling mode only handles listed in ActiveHandles are read, so the server handles
			// of items that were added successfully are appended.
			if (UseTimer)
				AddActiveHandles(results);
			ItemGroup.Active = wasActive;
			return outItems;
		}
		catch (OPCException ex)
		{
			throw new COMException(ex.Message, ex.hResult);
		}
	}

	/// <summary>
	/// Removes some items from the item group.
	/// </summary>
	/// <param name="serverHandles">An array of the server provided handles to the items to be deleted.
	/// If null, the whole item group is removed.</param>
	public virtual void RemoveItems(int[] serverHandles)
	{
		int[] errors = null;
		if (ItemGroup != null)
		{
			// A null array removes the whole group, including the timer or callback.
			if (serverHandles == null)
			{
				RemoveGroup();
			}
			else
			{
				try
				{
					// Handles leave the polling list before the server removes them, so the timer
					// does not read handles that are being deleted.
					if (UseTimer)
						RemoveActiveHandles(serverHandles);
					ItemGroup.RemoveItems(serverHandles, out errors);
				}
				catch (OPCException ex)
				{
					throw new COMException(ex.Message, ex.hResult);
				}
			}
		}
	}

	#endregion

	/// <summary>
	/// True if the underlying OPC server has a flat name space.
	/// </summary>
	/// <returns></returns>
	public virtual bool IsFlatOrganization()
	{
		return Server.QueryOrganization() == OPCNAMESPACETYPE.OPC_NS_FLAT;
	}

	public virtual void SetBrowseFilter(string filter, VarEnum typeFilter, AccessFlags accessRights)
	{
		// Only stores the filter settings; a null filter becomes the wildcard "*".
		this.BrowseFilter = filter == null ? "*" : filter;
		this.BrowseTypeFilter = typeFilter;
		this.BrowseAccessRights = (OPCACCESSRIGHTS)accessRights;
	}

	public virtual int ChangeBrowsePosition(OPCBrowseDir browseDir, string name)
	{
		try
		{
			return Server.ChangeBrowsePosition((OPCBROWSEDIRECTION)browseDir, name);
		}
		catch (OPCException ex)
		{
			throw new COMException(ex.Message, ex.hResult);
		}
	}

	public virtual int BrowseCurrentBranch(OPCBrowseType browseType, out ArrayList names, out ArrayList itemIDs)
	{
		// The names come from the two-argument overload; if it fails, its HRESULT is returned and
		// itemIDs is null.
		int retVal = BrowseCurrentBranch(browseType, out names);
		if(HRESULTS.Failed(retVal))
		{
			itemIDs = null;
			return retVal;
		}

		itemIDs = new ArrayList(names.Count);
		for(int i = 0; i < names.Count; i++)
		{
			try
			{
				// If GetItemID throws, the browse name itself is used, so itemIDs always has one
				// entry per name.
				itemIDs.Add(Server.GetItemID((string)names[i]));
			}
			catch (Exception) { itemIDs.Add(names[i]); }
		}
		return retVal;
	}

	public virtual OPCItemProperties[] GetItemProperties(string[] itemIDs, bool bIncludeDescription)
	{
		OPCItemResult[] itemResults = null;
		List<int> readableHandles = new List<int>();
		try
		{
			// Returning null here makes GetItemPropertiesFromNames build placeholder entries.
			if (PropertyGroup == null)
				return null;
			// NextClientHandle is read but not advanced; these items are temporary.
			int firstHandle = NextClientHandle;
			OPCItemDef[] itemDefs = new OPCItemDef[itemIDs.Length];
			for (int i = 0; i < itemDefs.Length; i++)
			{
				itemDefs[i] = new OPCItemDef(itemIDs[i], true, i + firstHandle, VarEnum.VT_EMPTY);
			}
			int hr = PropertyGroup.AddItems(itemDefs, out itemResults);
			if (HRESULTS.Failed(hr))
			{
				qualeliaLogger.DebugFormat("OPC GetItemProperties : AddItems failed with error code 0x{0}", hr.ToString("X8"));
				return null;
			}

			List<int> arrayHandles = new List<int>();
			OPCItemProperties[] ip = new OPCItemProperties[itemIDs.Length];
			int[] propertyIDs = new int[] { 101 }; //item description
			for (int i = 0; i < ip.Length; i++)
			{//go through results
				// Successful items are remembered so they can be removed again; failed ones get a
				// placeholder with no rights and VT_EMPTY.
				if (HRESULTS.Succeeded(itemResults[i].Error))
				{
					readableHandles.Add(itemResults[i].HandleServer);
					string desc = String.Empty;

					//and now look for the description itself
					if (bIncludeDescription)
					{
						ItemPropertyData[] descs = new ItemPropertyData[1];
						// The description is requested per item and stays empty unless the
						// property's Error is 0 and its data is non-null.
						if (HRESULTS.Succeeded(Server.GetItemProperties(itemIDs[i], propertyIDs, out descs)))
						{
							ItemPropertyData data = descs[0];
							if (data.Error == 0 && data.Data != null)
							{
								desc = data.Data.ToString();
							}
						}
					}

					OPCItemResult res = itemResults[i];
					ip[i] = new OPCItemProperties(itemIDs[i], desc, (AccessFlags)res.AccessRights, res.CanonicalDataType);
					// VT_ARRAY is a flag bit on the canonical type; array items need a read to
					// learn their length.
					if ((ip[i].CanonicalDataType & VarEnum.VT_ARRAY) == VarEnum.VT_ARRAY)
						arrayHandles.Add(itemResults[i].HandleServer);
				}
				else
				{
					qualeliaLogger.DebugFormat("OPC GetItemProperties : Item failed with error code 0x{0}", itemResults[i].Error.ToString("X8"));
					ip[i] = new OPCItemProperties(itemIDs[i], String.Empty, 0, VarEnum.VT_EMPTY);
				}
			}

			//read arrays to get their length
			if (arrayHandles.Count > 0)
			{
				int[] handles = arrayHandles.ToArray();
				OPCItemState[] states = null;
				// The group is active only for the length of this cache read.
				PropertyGroup.Active = true;
				hr = PropertyGroup.Read(OPCDATASOURCE.OPC_DS_CACHE, handles, out states);
				if (HRESULTS.Succeeded(hr))
				{
					int k = 0;
					// arrayHandles was filled while walking itemResults in order, so one forward
					// pass matches them, with k advancing only on a match. Example: result handles
					// 5, 7, 9 and array handles 7, 9 give j=1 to k=0 and j=2 to k=1, then the loop
					// breaks.
					for (int j = 0; j < itemResults.Length; j++)
					{
						if (itemResults[j].HandleServer == handles[k])
						{
							// The element count becomes ArrayLength; non-array values leave it
							// unchanged.
							Array values = states[k].DataValue as Array;
							if (values != null)
								ip[j].ArrayLength = values.Length;
							k++;
							if (k >= handles.Length)
								break;
						}
					}
				}
				PropertyGroup.Active = false;
			}

			//remove all readable handles
			if (readableHandles.Count > 0)
			{
				int[] errors = new int[readableHandles.Count];
				// Every added item is removed again, so PropertyGroup holds no items between
				// calls.
				PropertyGroup.RemoveItems(readableHandles.ToArray(), out errors);
				readableHandles.Clear();
			}

			return ip;
		}
		catch (OPCException e)
		{
			qualeliaLogger.DebugFormat("OPC GetItemProperties : Exception 0x{0}", e.hResult.ToString("X8"));
			throw new COMException(e.Message, e.hResult);
		}
		finally
		{
			// Items still held after an early failure are removed and the group is deactivated.
			if (readableHandles.Count > 0)
			{
				try
				{
					PropertyGroup.Active = false;
					int[] errors = null;
					PropertyGroup.RemoveItems(readableHandles.ToArray(), out errors);
				}
				catch (Exception)
				{
				}
			}
		}
	}

	public virtual OPCItemProperties[] GetItemPropertiesFromNames(string[] names, bool bIncludeDescription)
	{
		string[] itemIDs = new string[names.Length];
		try
		{
			for (int i = 0; i < itemIDs.Length; i++)
			{
				// Any OPCException while converting a name aborts the whole call.
				itemIDs[i] = Server.GetItemID(names[i]);
			}
			OPCItemProperties[] ips =
					GetItemProperties(itemIDs, bIncludeDescription);
			// A null result (no property group, or AddItems failed) is replaced by one placeholder
			// per id.
			if (ips == null)
			{
				ips = new OPCItemProperties[itemIDs.Length];
				for (int i = 0; i < ips.Length; i++)
				{
					ips[i] = new OPCItemProperties(itemIDs[i], String.Empty, 0, VarEnum.VT_EMPTY);
				}
			}
			return ips;
		}
		catch (OPCException e)
		{
			throw new COMException(e.Message, e.hResult);
		}
	}

	#region internals
	//creates the item group and sets up the data delivery
	protected void CreateGroup()
	{
		try
		{
			int rc = 0;
			// Next(10000) yields 0 to 9999, so the group's client handle is between 14728 and
			// 24727 and also makes the group name distinct.
			int clientHandle = new Random().Next(10000) + 14728;
			ItemGroup = Server.AddGroup("OPCDiagnoseGroup " + clientHandle.ToString(),
				true, System.Math.Max(MinimumTimebase, 500), clientHandle, out rc);
			if (HRESULTS.Succeeded(rc))
			{
				int localeID = 0;
				// Polling is chosen when GetLocaleID fails; otherwise the group's data change
				// event is used.
				bool useTimer = HRESULTS.Failed(Server.GetLocaleID(out localeID));
				UseTimer = useTimer;
				if (useTimer)
				{
					// The interval is the group's revised update rate. AutoReset is false, so each
					// tick runs once and the handler restarts the timer, and reads never overlap.
					UpdateTimer = new System.Timers.Timer(ItemGroup.UpdateRate);
					UpdateTimer.AutoReset = false;
					UpdateTimer.Elapsed += new System.Timers.ElapsedEventHandler(OnUpdateTimerElapsed);
					UpdateTimer.Start();
				}
				else
				{
					// The handler is attached before advising; if advising fails, the group falls
					// back to polling.
					ItemGroup.DataChanged += new DataChangeEventHandler(OnDataChanged);
					try
					{
						ItemGroup.AdviseIOPCDataCallback();
					}
					catch (Exception)
					{
						ItemGroup.DataChanged -= new DataChangeEventHandler(OnDataChanged);
						UseTimer = true;
						UpdateTimer = new System.Timers.Timer(ItemGroup.UpdateRate);
						UpdateTimer.AutoReset = false;
						UpdateTimer.Elapsed += new System.Timers.ElapsedEventHandler(OnUpdateTimerElapsed);
						UpdateTimer.Start();
					}
				}
			}
		}
		catch (Exception)
		{
			// Any failure leaves ItemGroup null, which AddItems treats as "no group".
			ItemGroup = null;
		}
	}

	//deactivates and removes the item group
	protected void RemoveGroup()
	{
		if (ItemGroup != null)
		{
			// Uses the same lock as the timer handler, so the group is not removed in the middle
			// of a poll.
			using (new LockScope(SyncRoot))
			{
				try
				{
					ItemGroup.Active = false;
					if (UseTimer)
					{
						UpdateTimer.Elapsed -= new System.Timers.ElapsedEventHandler(OnUpdateTimerElapsed);
						UpdateTimer.Stop();
						ActiveHandles = new int[0];
					}
					else
					{
						ItemGroup.DataChanged -= new DataChangeEventHandler(OnDataChanged);
					}
					// Errors while deactivating or removing are ignored; ItemGroup is cleared in
					// any case.
					ItemGroup.Remove(false);
				}
				catch (Exception)
				{
				}
				ItemGroup = null;
			}
		}
	}

	protected void OnShutdownRequested(object sender, ShutdownRequestEventArgs args)
	{
		// Only shutdown requests from this proxy's own server are handled.
		if (sender == Server)
		{
			try
			{
				// Subscribers to LifetimeEnded are told first, and their exceptions are ignored,
				// so Disconnect always runs.
				RaiseLifetimeEnded(this, EventArgs.Empty);
			}
			catch (Exception)
			{
			}
			Disconnect();
		}
	}

	protected void OnDataChanged(object sender, DataChangeEventArgs args)
	{
		NotifyDataChanged(args.sts);
	}

	//forwards the item states to the data callback
	protected void NotifyDataChanged(OPCItemState[] states)
	{
		// With no callback registered, value changes are dropped.
		if (DataCallback != null)
		{
			OPCItemData[] arr = new OPCItemData[states.Length];
			for (int i = 0; i < states.Length; i++)
			{
				OPCItemState state = states[i];
				// The client handle assigned in AddItems is what lets the receiver match each
				// value to its item.
				arr[i] = new OPCItemData(state.HandleClient, state.DataValue, state.Error);
			}
			try
			{
				// Any exception from the callback disconnects the whole proxy.
				DataCallback(this, arr);
			}
			catch (Exception)
			{
				Disconnect();
			}
		}
	}

	protected void SetLeaseRegistration(bool unregister)
	{
		if (unregister)
		{
			// GetLifetimeService may return no lease, so the result is checked before
			// unregistering.
			System.Runtime.Remoting.Lifetime.ILease lease = GetLifetimeService() as System.Runtime.Remoting.Lifetime.ILease;
			if (lease != null)
			{
				OpcDiagnoseProvider registry = Registry;
				if (registry._Deleted != null)
					lease.Unregister(registry._Deleted);
			}
		}
	}

	protected event EventHandler LifetimeEnded
	{
		// Synchronized accessors lock on the instance while combining delegates.
		[MethodImpl(MethodImplOptions.Synchronized)]
		add
		{
			lifetimeEnded = (EventHandler)Delegate.Combine(lifetimeEnded, value);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove
		{
			lifetimeEnded = (EventHandler)Delegate.Remove(lifetimeEnded, value);
		}
	}

	protected void RaiseLifetimeEnded(object sender, EventArgs args)
	{
		// A local copy keeps a handler removed on another thread from causing a null call between
		// check and invoke.
		EventHandler handler = lifetimeEnded;
		if (handler != null)
			handler(sender, args);
	}

	protected event OPCDataChangeHandler DataChanged
	{
		add
		{
			// The event stores its handlers directly in DataCallback, which NotifyDataChanged
			// invokes.
			DataCallback = (OPCDataChangeHandler)Delegate.Combine(DataCallback, value);
		}
		remove
		{
			DataCallback = (OPCDataChangeHandler)Delegate.Remove(DataCallback, value);
		}
	}

	//timer function to poll the item group if the server has no data callback
	protected void OnUpdateTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
	{
		using (new LockScope(SyncRoot))
		{
			// An inactive group or an empty handle list skips the read but still restarts the
			// timer.
			OpcGroup group = ItemGroup;
			if (group != null && group.Active)
			{
				int[] handles = ActiveHandles;
				OPCItemState[] states = null;
				if (handles.Length > 0 && HRESULTS.Succeeded(ItemGroup.Read(OPCDATASOURCE.OPC_DS_CACHE, handles, out states)))
					NotifyDataChanged(states);
			}
			// After RemoveGroup has run, the timer is not restarted and polling ends.
			if (ItemGroup == null)
				return;
			UpdateTimer.Start();
		}
	}

	protected void AddActiveHandles(OPCItemResult[] results)
	{
		using (new LockScope(SyncRoot))
		{
			// A new array replaces the old one under the lock, so the timer never sees a list that
			// is half updated.
			List<int> handles = new List<int>(ActiveHandles.Length + results.Length);
			handles.AddRange(ActiveHandles);
			for (int i = 0; i < results.Length; i++)
			{
				if (HRESULTS.Succeeded(results[i].Error))
					handles.Add(results[i].HandleServer);
			}
			ActiveHandles = handles.ToArray();
		}
	}

	protected void RemoveActiveHandles(int[] serverHandles)
	{
		using (new LockScope(SyncRoot))
		{
			List<int> handles = new List<int>(ActiveHandles);
			for (int i = 0; i < serverHandles.Length; i++)
			{
				// Handles that are not in the list are ignored; each call removes only the first
				// match.
				handles.Remove(serverHandles[i]);
			}
			ActiveHandles = handles.ToArray();
		}
	}

	#endregion

	#region IDisposable Members

	protected virtual void Dispose15(bool disposing)
	{
		// Disposing unregisters the provider's sponsor from the lease.
		if (disposing)
			ReleaseManaged();
		else
			ReleaseUnmanaged();
	}

	public void Dispose()
	{
		Dispose15(true);
		GC.SuppressFinalize(this);
	}

	#endregion

	#region members

	protected OpcDiagnoseProvider Registry;
	protected int MinimumTimebase;
	/// <summary>
	/// Next client handle for items added by this proxy.
	/// </summary>
	protected int NextClientHandle;

	//save host and prog id of the server
	protected OPC.Common.Host Host;
	protected string ServerProgId;

	//the connection to the opc server
	protected OpcServer Server;
	/// <summary>
	/// Holds the monitored items; created lazily by CreateGroup and cleared by RemoveGroup.
	/// </summary>
	protected OpcGroup ItemGroup;
	/// <summary>
	/// Holds items only during GetItemProperties.
	/// </summary>
	protected OpcGroup PropertyGroup;

	protected string BrowseFilter;
	protected VarEnum BrowseTypeFilter;
	protected OPCACCESSRIGHTS BrowseAccessRights;

	private EventHandler lifetimeEnded;
	/// <summary>
	/// Backing delegate of the DataChanged event, invoked for every batch of item states.
	/// </summary>
	protected OPCDataChangeHandler DataCallback;

	//used for polling the items if the server has no data callback
	protected bool UseTimer;
	protected System.Timers.Timer UpdateTimer;
	/// <summary>
	/// Server handles read by the polling timer; replaced, never modified in place, under SyncRoot.
	/// </summary>
	protected int[] ActiveHandles;
	protected object SyncRoot;
	#endregion

}
