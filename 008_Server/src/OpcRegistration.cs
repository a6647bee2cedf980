/*
 * Writes and removes the COM registry entries that let clients find and launch the OPC server. It
 * also passes configuration and status updates to a shared signal registry and to native memory. A
 * single instance is exposed through the static Log property. Register always clears old keys
 * through Unregister before writing, so repeated calls leave one set. Registry failures are shown
 * in a message box instead of being thrown, while UpdateOpcItems reports failures to the caller's
 * message sink and the log and returns false.
 */
using System;
using System.Text;
using System.Runtime;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using qualelia;
using qualelia.IoConfiguration;

unsafe class OpcRegistration 
{
    /// <summary>
    /// Created when the type is first used, so every caller shares this instance and its signal
    /// registry.
    /// </summary>
    static private readonly OpcRegistration Instance = new OpcRegistration();
	#region fields
	/// <summary>
	/// Native memory block handed to NativeHelpers by SetServerState and SetTimestamp.
	/// </summary>
	private NativeHeader* m_shMem;
    /// <summary>
    /// Receives the I/O configuration in UpdateOpcItems and is exposed through OpcBuilder.
    /// </summary>
    SignalRegistry m_opcBuilder = new SignalRegistry();
    /// <summary>
    /// Null until SetServerState stores the latest channel list.
    /// </summary>
    ChannelList m_driverName = null;        
	#endregion

    #region static members

    static public OpcRegistration Log
    {
        get { return Instance; }   
    }
    
    #endregion

    #region public: register - unregister - UpdateOpcItems
    /// <summary>
    /// I register the qualeliaPda OPC server
    /// </summary>
    public void Register([MarshalAs(UnmanagedType.U1)] bool service)
    {
        // first clear keys, if present
        Unregister();

        // write the new keys
        try
        {
            // Keys are written in groups under HKEY_CLASSES_ROOT: the version-independent ProgID,
            // the versioned ProgID, the CLSID, and the AppID. Both ProgIDs point at the same
            // CLSID, and every key is closed right after it is used.
            Microsoft.Win32.RegistryKey qualelia = null;
            Microsoft.Win32.RegistryKey qualelia1 = null;
            Microsoft.Win32.RegistryKey clsid = null;
            Microsoft.Win32.RegistryKey mykey1;
            Microsoft.Win32.RegistryKey mykey2, appIDKey;

            qualelia = Microsoft.Win32.Registry.ClassesRoot.CreateSubKey("qualelia.qualeliaPdaOPC");
            qualelia.SetValue(null, "qualeliaPDA OPC server");
            mykey1 = qualelia.CreateSubKey("CLSID");
            mykey1.SetValue(null, "{66122DF4-1F41-421a-BE1D-4E4466C551D4}");
            mykey1.Close();
            mykey2 = qualelia.CreateSubKey("OPC");
            mykey1 = mykey2.CreateSubKey("Vendor");
            mykey1.SetValue(null, "Northwind Systems");
            mykey1.Close();
            mykey2.Close();
            qualelia.Close();
            // 
            qualelia1 = Microsoft.Win32.Registry.ClassesRoot.CreateSubKey("qualelia.qualeliaPdaOPC.1");
            qualelia1.SetValue(null, "qualeliaPDA OPC server");
            mykey1 = qualelia1.CreateSubKey("CLSID");
            mykey1.SetValue(null, "{66122DF4-1F41-421a-BE1D-4E4466C551D4}");
            mykey1.Close();
            qualelia1.Close();

            // 
            clsid = Microsoft.Win32.Registry.ClassesRoot.CreateSubKey("CLSID\\" + "{66122DF4-1F41-421a-BE1D-4E4466C551D4}");
            clsid.SetValue(null, "qualeliaPDA OPC server");
            clsid.SetValue("AppID", "{66122DF4-1F41-421a-BE1D-4E4466C551D4}");
            mykey2 = clsid.CreateSubKey("Implemented Categories");
            mykey2.CreateSubKey("{63D5F430-CFE4-11D1-B2C8-0060083BA1FB}").Close();
            mykey2.CreateSubKey("{63D5F432-CFE4-11D1-B2C8-0060083BA1FB}").Close();
            mykey2.CreateSubKey("{CC603642-66D7-48F1-B69A-B625E73652D7}").Close();
            mykey2.Close();
            mykey1 = clsid.CreateSubKey("ProgID");
            mykey1.SetValue(null, "qualelia.qualeliaPdaOPC.1");
            mykey1.Close();
            mykey1 = clsid.CreateSubKey("VersionIndependentProgID");
            mykey1.SetValue(null, "qualelia.qualeliaPdaOPC");
            mykey1.Close();
            
            // In service mode the CLSID gets LocalService, so COM starts the named Windows
            // service. Otherwise LocalServer32 holds the path of the form executable, which COM
            // launches as a local server.
            if (service)
            {
                mykey2 = clsid.CreateSubKey("LocalService");
                mykey2.SetValue(null, "qualeliaPdaService");
                mykey2.Close();
            }
            else
            {
                mykey2 = clsid.CreateSubKey("LocalServer32");
                mykey2.SetValue(null, AppPaths.GetAppPath("qualeliaPdaServerForm.exe"));
                mykey2.Close();
            }
            clsid.Close();
            //
            appIDKey = Microsoft.Win32.Registry.ClassesRoot.CreateSubKey("AppID\\" + "{66122DF4-1F41-421a-BE1D-4E4466C551D4}");
            appIDKey.SetValue(null, "qualeliaPDA OPC server");
            // The AppID LocalService value is only written in service mode, matching the choice
            // made under the CLSID.
            if (service)
            {
                appIDKey.SetValue("LocalService", "qualeliaPdaService");
            }
            appIDKey.Close();
        }
        catch (Exception e)
        {
            // A failure stops the remaining writes, so keys written before it stay until the next
            // Unregister.
            MessageBox.Show(string.Format("Error registering qualeliaPda OPC server : {0}", e.ToString()));
        }
    }

    /// <summary>
    /// I unregister the qualeliaPda OPC server
    /// </summary>
    public void Unregister()
    {
        // Each key is opened read-only just to test whether it exists. It is closed before
        // DeleteSubKeyTree removes it with all its subkeys, so missing keys are skipped without an
        // error.
        Microsoft.Win32.RegistryKey key = null;
        string path = null;

        try
        {
            // 
            key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey("qualelia.qualeliaPdaOPC", false);
            if (null != key)
            {
                key.Close();
                Microsoft.Win32.Registry.ClassesRoot.DeleteSubKeyTree("qualelia.qualeliaPdaOPC");
            }
            // 
            key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey("qualelia.qualeliaPdaOPC.1", false);
            if (null != key)
            {
                key.Close();
                Microsoft.Win32.Registry.ClassesRoot.DeleteSubKeyTree("qualelia.qualeliaPdaOPC.1");
            }

            //
            path = "CLSID\\" + "{66122DF4-1F41-421a-BE1D-4E4466C551D4}";
            key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(path, false);
            if (null != key)
            {
                key.Close();
                Microsoft.Win32.Registry.ClassesRoot.DeleteSubKeyTree(path);
            }

            // 
            path = "AppID\\" + "{66122DF4-1F41-421a-BE1D-4E4466C551D4}";
            key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(path, false);
            if (null != key)
            {
                key.Close();
                Microsoft.Win32.Registry.ClassesRoot.DeleteSubKeyTree(path);
            }
        }
        catch (Exception e)
        {
            // A failure on one key skips deletion of every key after it.
            MessageBox.Show(string.Format("Error unregistering qualeliaPda OPC server : {0}", e.ToString()));
        }
    }

    /// <summary>
    /// I change the opcitems of the station linked by channel id
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool UpdateOpcItems(CIoConfig info, IMessageSink reason, [MarshalAs(UnmanagedType.U1)] bool onlyActivate)
    {
        // Create progress bar object
        ProgressScope progresBarObject = new ProgressScope(reason, true, ResourceText.GetString("UpdatingOPCItems"), 54);
        // The progress scope is created before the try and disposed in finally, so it closes
        // whether loading succeeds, fails or throws.
        try        // log and display errors
        {
            // Returns the registry's own result; only an exception reaches the false at the end.
            return m_opcBuilder.LoadConfiguration(info, reason, onlyActivate);
        }
        catch (Exception e)
        {
            // The caller's sink gets only the exception message, while the full exception text
            // goes to the debug log.
            reason.AddMessage(qualelia.qualeliaMessageType.Error, e.Message);
            qualelia.Logging.qualeliaLogger.DebugFormat("Error updating OPC items : {0}", e.ToString());
        }
        finally
        {
            progresBarObject.Dispose();
        }
        return false;
    }

    #endregion

    #region non public functions

    public void SetServerState(ChannelList driverName)
    {
        m_driverName = driverName;
        // Keeps the list for the DriverName property and also copies it into native memory through
        // the helper.
        NativeHelpers.UpdateQualeliaLinkInfo(m_shMem, driverName);                       // save driver version, count and serial numbers
    }

    public void SetTimestamp(DateTime time, Int64 milliseconds)
    {
        // Writes the time and the millisecond count into the same native memory block.
        NativeHelpers.UpdateFobTimeInfo(m_shMem, time, milliseconds);               // save diag message time.
    }

    public SignalRegistry OpcBuilder
    {
        get { return m_opcBuilder; }
    }
    public ChannelList DriverName
    {
        get { return m_driverName; }
    }

    #endregion
}
