/*
 * Configures one OPC data-access connection as an IO module and supplies the property-grid editors
 * for it: a drop-down for the server name, modal dialogs for the computer and the user account,
 * and a converter that shows the account as text. OpcModule holds the connection settings, keeps
 * one primary signal link of OPC analog and digital signals, and presents its settings in the grid
 * through GetProperties, locked by bLocked. Changing the computer or the account drops a cached
 * server list; BrowseServerNames refills it on demand and may replace the chosen server name.
 * ConnectServer receives a ServerConnection as a plain object and leaves either a connected server
 * or an error message in it. Settings go to XML, with the password encrypted, and to a settings
 * serializer.
 */
using System;
using System.Xml;
using System.Net;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Reflection;
using System.ServiceProcess;
using System.Globalization;

using qualelia.Utility;
using qualelia;
using OPC;
using OPC.Common;
using OPCDA.NET;

// For editing and storing of OPC settings

namespace qualelia.IoConfiguration
{
	// property editor for serverName
	public class OPCServerEditor: UITypeEditor
	{	// shows a drop-down list, lets you choose server name
		// needs RefreshProperties attribute to refresh value when browsing from server itself

		protected IWindowsFormsEditorService edSvc = null;

		/// <summary>
		/// Shows a list box in the grid's drop-down. edSvc is kept in a field so OnComplete can
		/// close the drop-down as soon as the selection changes.
		/// </summary>
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
            // Read-only properties return the current value without opening any UI.
            if (context != null && context.PropertyDescriptor != null && context.PropertyDescriptor.IsReadOnly)
            {
                return value;
            }

			if (provider != null)
			{
				edSvc = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;

				if(edSvc != null)
				{
					ListBox lb = new ListBox();
					lb.BorderStyle = BorderStyle.None;
				
					string[] servers;
					bool itemSelected = false;
                    OpcModule opcm = context.Instance as OpcModule;
					// Server names come from the edited OpcModule and so follow its computer name,
					// its account and its cache; any other instance gets no list.
					servers = (opcm != null) ? opcm.BrowseServerNames() : null;

					if (servers != null && servers.Length > 0)
					{	// fill in the listbox
						lb.Items.AddRange(servers);
						itemSelected = true;
					}
					else
					{	// no data sources found
						// With no servers, only a localized placeholder is listed. itemSelected
						// stays false, so the property becomes an empty string rather than the
						// placeholder text.
						lb.Items.Add(Localizer.TranslateStatic("NoOPCServersFound"));
					}

                    Misc.HandleMouseWheel(lb);

                    lb.SelectedValueChanged+=new EventHandler(OnComplete);

					// DropDownControl returns only once the drop-down closes, either through
					// OnComplete or when the user leaves it, so the selection is read afterwards.
					edSvc.DropDownControl(lb);

					if(itemSelected)
					{
						// Closing without a pick leaves SelectedItem null and keeps the old value.
						if(lb.SelectedItem != null)
							value = lb.SelectedItem;
					}
					else
						value = string.Empty;
					lb.Dispose();
				}
			}
			return value;
		}

		public override bool GetPaintValueSupported(ITypeDescriptorContext context)
		{
			return false;
		}

		protected void OnComplete(object src, EventArgs arg)
		{
			edSvc.CloseDropDown();
		}
	}

	public class ComputerBrowserEditor: UITypeEditor
	{	// starts a form, lets you choose computer name
		// needs RefreshProperties attribute to refresh value when browsing from server itself

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

        public override object EditValue(ITypeDescriptorContext context, System.IServiceProvider provider, object value)
		{
            if (context != null && context.PropertyDescriptor != null && context.PropertyDescriptor.IsReadOnly)
            {
                return value;
            }


			// An empty result keeps the current value. Any other result becomes the new computer
			// name, which ComputerName normalizes when it is assigned.
			string computer = ComputerBrowser.BrowseForComputer(Form.ActiveForm.Handle);
			if(String.Compare(computer, string.Empty) == 0)
				return value;
			else
				return computer;
		}

		public override bool GetPaintValueSupported(ITypeDescriptorContext context)
		{
			return false;
		}
	}

	// property editor for user account
	public class OPCUserAccountEditor: UITypeEditor
	{	// starts a form, lets you choose user account
		// needs RefreshProperties attribute to refresh value when browsing from server itself

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

        public override object EditValue(ITypeDescriptorContext context, System.IServiceProvider provider, object value)
		{
            if (context != null && context.PropertyDescriptor != null && context.PropertyDescriptor.IsReadOnly)
            {
                return value;
            }

            Host myHost = null;
            Host newHost = null;
			// The current Host's credentials are copied into a UserAccount value for the dialog.
			myHost = value as Host;
			UserAccount account = default(UserAccount);
			account.Domain = myHost.Domain;
			account.UserName = myHost.UserName;
			account.Password = myHost.Password;

            EditAccountForm usr = new EditAccountForm();
            usr.Account = account;
			usr.ShowDialog(Form.ActiveForm);
            account = usr.Account;

			// A new Host is built from the old host name and the dialog's credentials, so the
			// returned value is a different object from the one passed in.
			newHost = new Host();
			newHost.HostName = myHost.HostName;
            newHost.Domain = account.Domain;
			newHost.UserName = account.UserName;
			newHost.Password = account.Password;

			return newHost;
		}

		public override bool GetPaintValueSupported(ITypeDescriptorContext context)
		{
			return false;
		}
	}
}

// TypeConverter - for displaying just the username as "host.UserAccount"
public class HostAccountConverter: TypeConverter
{
	public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destType)
	{
		Host host = null;
		host = value as Host;
		if(destType==typeof(string) && host != null)
		{
			if( String.Compare(host.Domain, string.Empty) != 0)
				return string.Format(@"{0}\{1}", host.Domain, host.UserName);
			else
				return host.UserName;
		}
		else
			return base.ConvertTo(context, culture, value, destType);
	}
}


/// <summary>
/// Every signal lives on the single link made in CreateLinks, so the signal count properties and
/// the signal factories always use links[0].
/// </summary>
[Serializable]
public class OpcModule: ModuleBase, ISignalModule
{
	/// <summary>
	/// When set, this shared browser lists the servers on computerName using the module's
	/// credentials. When it is null, BrowseServerNames falls back to an OpcServerBrowser built from
	/// UserAccount.
	/// </summary>
	public static ServerListBrowser ServerBrowser = null;

    // note that this value is not stored, variable only in memory
    [NonSerialized]
    public OPCDA.NET.OpcServer OpcServer = null;

	// the fastest update time that is actually possible at runtime
	// this is determined by querying the OPC server - may be more than minTimebase - 
	// depends on server and physical connection
	public int minTimebase = 0;

	protected string opcServerName;
	protected string computerName;
	protected string domainName = string.Empty;
	protected string userName = string.Empty;
	protected string password = string.Empty;
	protected string groupName = string.Empty;
	protected int groupUpdateTime;
    /// <summary>
    /// The cache lives only in memory. The flag stays set after a failed browse, so the null list
    /// keeps being returned until ComputerName or UserAccount clears the flag.
    /// </summary>
    [NonSerialized]
    protected bool serverListCached = false;

    [NonSerialized]
    protected string[] cachedServerList = null;

    public OpcModule(IoConfig config) : this(config, DeviceType.OPC)
    {
    }

    public OpcModule(IoConfig config, DeviceType type) : base(config, type)
    {
        computerName = System.Environment.MachineName;
        opcServerName = string.Empty;
        // The group update time starts at timebase/10000, at least 1: a timebase of 250000 gives
        // 25, and one of 5000 gives 0, which is raised to 1.
        groupUpdateTime = Math.Max(1, timebase / 10000);
    }



	[Editor(typeof(qualelia.IoConfiguration.ComputerBrowserEditor), typeof(System.Drawing.Design.UITypeEditor))]
	[RefreshProperties(RefreshProperties.All)]
    [ValueName("OPCModule.ComputerName")]
	public string ComputerName
	{
		get { return computerName; }
		set
        {
            // "localhost" in any letter case and the empty string both become this machine's name.
            // A name equal to the current one, ignoring case, then changes nothing.
            if (string.Compare("localhost", value, true) == 0)
            {
                value = System.Environment.MachineName;
            }
            if (string.Compare("", value, true) == 0)
            {
                value = System.Environment.MachineName;
            }
            if (string.Compare(value, computerName, true) == 0) return;

            // A real change marks the minimum timebase unknown (-1, shown as "?"), drops the
            // server list and browses at once, which may also replace OPCServerName.
            computerName = value;
            minTimebase = -1;
            serverListCached = false;
            BrowseServerNames(); // refetch serverlist
        }
	}

	[Editor(typeof(qualelia.IoConfiguration.OPCServerEditor), typeof(System.Drawing.Design.UITypeEditor))]
	[ValueName("OPCModule.OPCServerName")]
	[RefreshProperties(RefreshProperties.All)]
	public string OPCServerName
	{
		get { return opcServerName; }
		set
        {
            // Null and unchanged names are ignored. A new name marks the minimum timebase unknown
            // but keeps the cached server list, which depends only on computer and account.
            if (value != null && value != opcServerName)
            {
                opcServerName = value;
                minTimebase = -1;
            }
        }
	}

	[ValueName("OPCModule.UserAccount")]
	[TypeConverterAttribute(typeof(HostAccountConverter))]
	[Editor(typeof(qualelia.IoConfiguration.OPCUserAccountEditor), typeof(System.Drawing.Design.UITypeEditor))]
	public Host UserAccount
	{
		get 
		{
			// Each read builds a new Host from the fields, with HostName taken from computerName,
			// so changing the returned object does not change the module.
			Host account = null;
            account = new Host();
			account.HostName = computerName;
			account.Domain = domainName;
			account.UserName = userName;
			account.Password = password;
			return account;
		}
		set
		{
			// The setter takes domain, user and password but ignores HostName, and it clears the
			// server list cache without browsing again.
			domainName = value.Domain;
			userName = value.UserName;
			password = value.Password;
            serverListCached = false;
        }
	}

	#region Host properties: MinTimebaseString, _Deleted, GroupName, GroupUpdateTime
	[ValueName("OPCModule.MinTimebase")]
	public string MinTimebaseString
	{
        get
        {
            // -1 marks a value not known since the last computer or server change; the initial 0
            // shows as "0".
            if (minTimebase < 0) return "?";
            return minTimebase.ToString();
        }
	}

	public qualelia.UserAccount _Deleted
	{
		get
		{
			// Returns the same three credentials, packed into the same struct that
			// BrowseServerNames passes to the shared browser.
			qualelia.UserAccount account = default(qualelia.UserAccount);
			account.Domain = domainName;
			account.UserName = userName;
			account.Password = password;
			return account;
		}
	}


	[ValueName("OPCModule.GroupName")]
	public string GroupName
	{
		get { return groupName; }
		set
		{
			// A null group name is stored as empty, so groupName never becomes null through this
			// setter.
			if (value == null)
				value = String.Empty;
			groupName = value;
		}
	} 

	[ValueName("OPCModule.GroupUpdateTime")]
	public int GroupUpdateTime
	{
		get { return groupUpdateTime; }
		// Values below 1 are raised to 1, so 0 and -5 both store 1.
		set {groupUpdateTime = Math.Max(1, value); }
	}
	#endregion

	/// <summary>
	/// The override adds only RefreshProperties, so the grid re-reads all properties when the
	/// timebase changes.
	/// </summary>
	[RefreshProperties(RefreshProperties.All)]
	public override int Timebase
	{
		get{ return base.Timebase;	}
	}

	public void ResetSignalCounts()
	{
        // Both counts go through their setters, so the resize routines run and empty link 0.
        NrAnalogSignals = 0;
        NrDigitalSignals = 0;
    }

    [ValueName("ReflMemModule.NrAnalogSignals")]
    public virtual int NrAnalogSignals
    {
        // The count is the length of the array on link 0, and the setter resizes that link.
        get { return links[0].Analog.Length; }
        set { ResizeAnalogSignals(0, value, 10000); }
    }

    [ValueName("ReflMemModule.NrDigitalSignals")]
    public virtual int NrDigitalSignals
    {
        get { return links[0].Digital.Length; }
        set { ResizeDigitalSignals(0, value, 10000); }
    }

    public override void ClearState() { }

	// overrides from ModuleBase

	public override ColumnDescriptor[] GetAnalogColumns(LinkDirection direction)
	{
		ColumnDescriptor[] desc = null;
		// The relative widths add up to 1.00 (0.28+0.28+0.08+0.10+0.10+0.06+0.10); the direction
		// argument is not used.
		desc = new ColumnDescriptor[7];
		desc[0] = new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.28f);
		desc[1] = new ColumnDescriptor("ItemTag", "ItemTag", EditorKind.OPCItemEdit, 0.28f);
		desc[2] = new ColumnDescriptor("Unit", "Unit", EditorKind.TextEdit, 0.08f);
		desc[3] = new ColumnDescriptor("ScaleGain", "Gain", EditorKind.GainOffsetEdit, 0.1f);
		desc[4] = new ColumnDescriptor("ScaleOffset", "Offset", EditorKind.GainOffsetEdit, 0.1f);
		desc[5] = new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f);
		desc[6] = new ColumnDescriptor("CurrentValue", "CurrentValue", EditorKind.ReadOnlyTextEdit, 0.10f);
		return desc;
	}

	public override ColumnDescriptor[] GetDigitalColumns(LinkDirection direction)
	{
		ColumnDescriptor[] desc = null;
		// The widths add up to 1.00 (0.43+0.43+0.06+0.08); the direction argument is not used.
		desc = new ColumnDescriptor[4];
		desc[0] = new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.43f);
		desc[1] = new ColumnDescriptor("ItemTag", "ItemTag", EditorKind.OPCItemEdit, 0.43f);
		desc[2] = new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f);
		desc[3] = new ColumnDescriptor("CurrentValue", "CurrentValue", EditorKind.ReadOnlyTextEdit, 0.08f);
		return desc;
	}

	public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
	{
		PropertyDescriptorCollection properties = null;
		properties = null;
		PropertyDescriptor pr = null;

		// get base properties 
		PropertyDescriptorCollection orgProps =
			TypeDescriptor.GetProperties(this, attributes, true);

		// get base class props
        properties = base.GetProperties(attributes);

		// remove unneeded
		properties.Remove(properties["NrAnalogSignals"]);
		properties.Remove(properties["NrDigitalSignals"]);

		// add OPC connection settings
		pr = orgProps["ComputerName"];
        // Connection settings are wrapped with bLocked, so they follow the module's lock state.
        properties.Add(new LockedPropertyDescriptor(pr, bLocked));
		pr = orgProps["OPCServerName"];
        properties.Add(new LockedPropertyDescriptor(pr, bLocked));
		pr = orgProps["UserAccount"];
        properties.Add(new LockedPropertyDescriptor(pr, bLocked));
		pr = orgProps["GroupName"];
        properties.Add(new LockedPropertyDescriptor(pr, bLocked));
		pr = orgProps["GroupUpdateTime"];
		// GroupUpdateTime is shown with the unit "ms".
		properties.Add(new UnitPropertyDescriptor(1, "ms", pr, bLocked));
		pr = orgProps["MinTimebaseString"];
		// MinTimebaseString is always locked, whatever bLocked is.
		properties.Add(new LockedPropertyDescriptor(pr, true));

		return properties;
	}

	public override object GetEditor(Type editorBaseType)
	{
		// The true flag again bypasses the custom type description, so editors come from the
		// attributes on this class.
		return TypeDescriptor.GetEditor(this, editorBaseType, true);
	}

	#region OPC specific

	// returns a list of all servers available on the computer
	public virtual string[] BrowseServerNames()
	{
		// A cached list, or a cached null after a failure, is returned without contacting any
		// server.
		if(serverListCached) return cachedServerList;

		// The flag is set before browsing, so a failure is remembered as well and later calls do
		// not browse again.
		serverListCached = true;

		Cursor.Current = Cursors.WaitCursor;

		OPC.OpcServerBrowser browser = null;

		try
		{
            if (ServerBrowser != null)
            {
                qualelia.UserAccount account = default(qualelia.UserAccount);
                account.Domain = domainName;
                account.UserName = userName;
                account.Password = password;
                cachedServerList = ServerBrowser.GetServerNames(computerName, account);
            }
            else
            {
                browser = new OPC.OpcServerBrowser(UserAccount);
                browser.GetServerList(out cachedServerList);
            }

			if(cachedServerList != null && cachedServerList.Length > 0)
			{	// check if current server name is valid
				// If the current name is not listed, the first server is taken through the
				// OPCServerName setter, which also marks minTimebase unknown. A null or empty list
				// clears the name field directly.
				if(Array.IndexOf(cachedServerList, opcServerName) < 0)
					OPCServerName = cachedServerList[0];
			}
			else
				opcServerName = string.Empty;
		}
		catch(Exception)
		{
			// Any browse error leaves no list and no server name.
			cachedServerList = null;
			opcServerName = string.Empty;
		}
		finally
		{
			Cursor.Current = Cursors.Default;
		}
		return cachedServerList;
	}

	// test whether hostname resolves to local machine
	public static bool IsLocalComputer(string host)
	{
		// Returns true when the name resolves to a host name equal to this machine's, ignoring
		// case, or to any loopback address, so "localhost" counts as local. Resolution errors
		// return false.
		IPHostEntry thisHostEntry = null;

		try
		{
			thisHostEntry = Dns.Resolve(host);
			string hostName = thisHostEntry.HostName;

            if (string.Compare(hostName, System.Environment.MachineName, true) == 0)
                return true;

			for(int i=0; i<thisHostEntry.AddressList.Length; ++i)
			{
				IPAddress ip = thisHostEntry.AddressList[i];
				if(IPAddress.IsLoopback(ip))
					return true;
			}
		}
		catch (Exception)
		{	// just return false
		}

		return false;
	}

	#endregion

	#region internal functions

	// this function is executed in a separate thread
	// because during creating a new connection to another server, 
	// AddGroup(ByRef ItemArray()) fails for a local/OPCenum server
	// when running as a service. The failure is not immediate, 
	// it requires a timeout of about 30 s :(
	protected void ConnectServer(object obj)
	{
		// obj must be a ServerConnection. This call sets either its Server or its ErrorMessage,
		// never both, and it creates a new OpcServer each time.
		ServerConnection connection = (ServerConnection) obj;
		OPCDA.NET.OpcServer myServer = null;
		myServer = null;
		try
		{
			myServer = new OPCDA.NET.OpcServer();
			int result = 0;

            // if accessing on locally connected client, ignore account info
            if (userName.Length == 0 && IsLocalComputer(computerName))
            {
                string serverName = opcServerName;
                result = myServer.Connect(serverName);
            }
            else
            {
                // Try to connect with the remote/locally connected server
                string serverName = opcServerName;
                result = myServer.Connect(UserAccount, serverName);
            }

            // A failed return code becomes message text from the HRESULT, and only on success is
            // the server handed to the connection.
            if (HRESULTS.Failed(result))
				connection.ErrorMessage = HresultMessages.HresultToMessage(result);
			else
				connection.Server = myServer;
		}
		catch (Exception e)
		{
			// Exceptions are reported through their message text, which HresultMessages unwraps.
			connection.ErrorMessage = HresultMessages.UnwrapHresultMessage(e.Message);
		}
	}


	// creates the IO definition in the current module
	// adds module element to given node 
	protected override XmlElement SaveToXml(XmlDocument trafo, bool export, bool includeSignals)
	{
        // The base element is written without signals, so the module settings below come before
        // any signals appended at the end.
        XmlElement parent = base.SaveToXml(trafo, export, false);

		// signals are appended here after the module settings
		XmlHelper.AddElement(parent, "ComputerName", computerName);
		XmlHelper.AddElement(parent, "OPCServer", opcServerName);
		XmlHelper.AddElement(parent, "Domain", domainName);
		XmlHelper.AddElement(parent, "UserName", userName);
		// The password is stored encrypted with Crypt.Encrypt, and LoadFromXml decrypts it.
		XmlHelper.AddElement(parent, "Password", Crypt.Encrypt(password));
		XmlHelper.AddElement(parent, "GroupName", groupName);
		XmlHelper.AddElement(parent, "GroupUpdateTime", groupUpdateTime);

        if (includeSignals)
            AppendSME(trafo, export, parent);

		return parent;
	}

	// read out property nodes from one XML element, append them to the given node
	protected override void LoadFromXml(XmlNode node, int version, bool loadSignals, bool onlyOnline)
	{
		// The base settings are loaded without signals, so signals are read only after this
		// module's settings.
		base.LoadFromXml(node, version, false, onlyOnline);

        // Missing elements fall back to the machine name, empty strings and timebase/10000.
        // GroupUpdateTime goes through its setter, so the loaded value is at least 1.
        computerName = XmlHelper.LoadElementString(node, "ComputerName", System.Environment.MachineName);
		opcServerName = XmlHelper.LoadElementString(node, "OPCServer", String.Empty);
		domainName = XmlHelper.LoadElementString(node, "Domain", String.Empty);
		userName = XmlHelper.LoadElementString(node, "UserName", String.Empty);
		password = Crypt.Decrypt(XmlHelper.LoadElementString(node, "Password", String.Empty));
		groupName = XmlHelper.LoadElementString(node, "GroupName", String.Empty);
		GroupUpdateTime = XmlHelper.LoadElementInt(node, "GroupUpdateTime", this.timebase/10000);

		// old version, 1 analog signals and 1 digital
		if(version < 3)
		{	// maybe there's only 1...
			// For files older than version 3, the signal arrays are sized from the count of Signal
			// elements under the first Analog and Digital descendants. This happens even when
			// loadSignals is false.
			XmlElement analogNode = node.SelectSingleNode("descendant::Analog") as XmlElement;
			XmlNodeList aSignals;
			if(analogNode != null)
			{
				aSignals = analogNode.GetElementsByTagName("Signal");
                NrAnalogSignals = aSignals.Count;
			}

			XmlElement digitalNode = node.SelectSingleNode("descendant::Digital") as XmlElement;
			XmlNodeList dSignals;
			if(digitalNode != null)
			{
				dSignals = digitalNode.GetElementsByTagName("Signal");
                NrDigitalSignals = dSignals.Count;
			}
		}


        if (loadSignals)
            ReadSME(node, version, onlyOnline);
	}

	protected override void CreateLinks()
	{
		SignalLink testLink = null;
		// Exactly one primary link, starting with empty OPC-typed arrays, which the signal count
		// properties and the signal factories rely on.
		testLink = new SignalLink(this, string.Empty, LinkDirection.Primary);
		testLink.Analog = new OpcAnalogSignal[0];
		testLink.Digital = new OpcDigitalSignal[0];
		links = new SignalLink[1];
		links[0] = testLink;
	}

    protected virtual OpcAnalogSignal CreateAnalogSignal(int i)
	{
		// Each new signal is bound to links[0]. The factories are virtual, so a derived module can
		// return its own subclasses.
		OpcAnalogSignal newAnalogSignal = new OpcAnalogSignal(links[0], i);
		return newAnalogSignal;
	}
    protected virtual OpcDigitalSignal CreateDigitalSignal(int i)
	{
		OpcDigitalSignal newDigitalSignal = new OpcDigitalSignal(links[0], i);
		return newDigitalSignal;
	}

    protected virtual OpcAnalogSignal[] CreateAnalogSignalArray(int count)
	{
		// The array factories return arrays whose entries are all null.
		OpcAnalogSignal[] newAnalogSignalArray = new OpcAnalogSignal[count];
		return newAnalogSignalArray;
	}
    protected virtual OpcDigitalSignal[] CreateDigitalSignalArray(int count)
	{
		OpcDigitalSignal[] newDigitalSignalArray = new OpcDigitalSignal[count];
		return newDigitalSignalArray;
	}

	#endregion

    #region cfg handling
    internal override void SerializeSettings(bool storing, SettingsSerializer sw)
    {
        // Base settings come first and the OPC fields follow in a fixed order. Here the password
        // is exchanged as held in memory, without Crypt.
        base.SerializeSettings(storing, sw);
        sw.Exchange(storing, 26, ref opcServerName, opcServerName, 100);
        sw.Exchange(storing, 27, ref computerName, computerName, 100);
        sw.Exchange(storing, 28, ref domainName, domainName, 100);
        sw.Exchange(storing, 29, ref userName, userName, 100);
        sw.Exchange(storing, 30, ref password, password, 100);
        sw.Exchange(storing, 45, ref groupName, groupName, 100);
        // The default of timebase/10000 matches the constructor and the XML loader.
        sw.Exchange(storing, 105, ref groupUpdateTime, timebase/10000, 1, int.MaxValue);
    }
    #endregion
}
