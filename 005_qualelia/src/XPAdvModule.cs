using System;
using System.Xml;
using System.ComponentModel;
using System.Collections;
using System.Runtime.InteropServices;
using qualelia.Utility;

/// <summary>
/// XPAdvModule describes the module itself
/// </summary>
[Serializable]
public class XPAdvModule : SignalModule2
{
    #region Dim

    /// <summary>
    /// refresh time of ADV messages [us]
    /// </summary>
    protected int refreshTime;

    #endregion Dim

	#region constructors
	/// <summary>
	/// Constructor
	/// </summary>
	/// <param name="parent">the parent io configuration</param>
	public XPAdvModule(IoConfig parent)
        : base(parent, DeviceType.XPAdv)
    {
		this.refreshTime = 100000;
	} // contructor

	#endregion constructors

	#region properties

    [ValueName("XPAdvModule.RefreshTime")]
	public int RefreshTime
	{
		get
		{
			return (this.refreshTime);
		}
		set
		{
            this.refreshTime = Math.Max(10000, Math.Min(10000000, value));
		}
	} // RefreshTime

	#endregion properties

	#region /// methods ///

	#region newVis

	/// <summary>
	/// GetProperties
	/// Returns the properties of this instance of XPAdv
	/// </summary>
    public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
    {
        PropertyDescriptorCollection pdChilds = null;
        PropertyDescriptorCollection pdFinal = null;
        PropertyDescriptor pdRefreshTime = null;

        /// Get all base properties
        pdChilds = TypeDescriptor.GetProperties(this, attributes, true);

        /// Get submodule base properties
        pdFinal = base.GetProperties(attributes);

        /// Create filtered list
        pdRefreshTime = pdChilds["RefreshTime"];
        pdFinal.Add(new UnitPropertyDescriptor(10000, "ms", pdRefreshTime, bLocked));
        

        return (pdFinal);
    } // GetProperties

	/// <summary>
	/// GetColumns
	/// The columns of the signal table
	/// </summary>
	/// <param name="direction"></param>
	/// <returns></returns>
    public override ColumnDescriptor[] GetAnalogColumns(LinkDirection direction)
    {
		ColumnDescriptor[] arrResult = null;

		// resulting columns (must comply with standard look)
		arrResult = new ColumnDescriptor[6];
        arrResult[0] = new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.34f);      
        arrResult[1] = new ColumnDescriptor("Unit", "Unit", EditorKind.TextEdit, 0.06f);            
        arrResult[2] = new ColumnDescriptor("ScaleGain", "Gain", EditorKind.GainOffsetEdit, 0.10f);    
        arrResult[3] = new ColumnDescriptor("ScaleOffset", "Offset", EditorKind.GainOffsetEdit, 0.10f);
        arrResult[4] = new ColumnDescriptor("Symbol", "Symbol", EditorKind.XPAdvSymbolEdit, 0.34f);          
        arrResult[5] = new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f);           

		return (arrResult);
	} // GetColumns

	/// <summary>
	/// GetCompactColumns
	/// </summary>
	/// <returns></returns>
    public override ColumnDescriptor[] GetDigitalColumns(LinkDirection direction)
    {
        ColumnDescriptor[] arrResult = null;    // resulting columns (must comply with standard look)

        arrResult = new ColumnDescriptor[3];
        arrResult[0] = new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.47f);                            
        arrResult[1] = new ColumnDescriptor("Symbol", "Symbol", EditorKind.XPAdvSymbolEdit, 0.47f);                       
        arrResult[2] = new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f);    
 
		return (arrResult);
	} // GetCompactColumns      
    #endregion newVis

    #region static method for getting error strings
    public static string GetErrorMessage(int err)
    {
        string str;
        if (err == 0)
            str = "OK";
        else if (err >= 100000)
            str = Localizer.GetString("XPAdvErrorUnexpected", (err - 100000).ToString());
        else if (err > 0 && err < 7)
            str = Localizer.GetString("XPAdvError" + err.ToString());
        else
            str = "Error " + err.ToString();
        return (str);
    }
    #endregion

    /// <summary>
    /// Duplicates
    /// </summary>
    public static Hashtable Duplicates = new Hashtable();

    #region Xml load/save helper methods
    /// <summary>
    /// WriteXmlWithRefresh
    /// Saves the module into an XmlElement
    /// </summary>
    protected override XmlElement SaveToXml(XmlDocument doc, [MarshalAs(UnmanagedType.U1)] bool copy, [MarshalAs(UnmanagedType.U1)] bool save_links)
    {
        XmlElement moduleNode = base.SaveToXml(doc, copy, false);	// save everything except links, because
        // something might have to be done before
        /// save serial values
        XmlHelper.AddElement(moduleNode, "RefreshTime", this.refreshTime);

        // and save it
        if (save_links) AppendSME(doc, copy, moduleNode);
		return (moduleNode);
	} // WriteXmlWithRefresh

	/// <summary>
	/// ReadXmlWithRefresh
	/// loads all the serial module properties from the given XmlNode
	/// </summary>
	/// <param name="moduleNode">XmlNode for loading the serial module values</param>
	/// <param name="fileVersion">the version of the io configuration file</param>
	protected override void LoadFromXml(XmlNode moduleNode, int fileVersion, [MarshalAs(UnmanagedType.U1)] bool verbose, [MarshalAs(UnmanagedType.U1)] bool copy)
	{
		/// load serial values
        int tmp = this.refreshTime;
        this.RefreshTime = XmlHelper.LoadElementInt(moduleNode, "RefreshTime", tmp);

		base.LoadFromXml(moduleNode, fileVersion, verbose, copy);
    } // ReadXmlWithRefresh		        
    #endregion

    #endregion methods

    #region IryNet
    internal override void SerializeSettings([MarshalAs(UnmanagedType.U1)] bool bGetting, SettingsSerializer writer)
    {
        writer.Exchange(bGetting, 37, ref refreshTime, refreshTime, 10000, 10000000);

        base.SerializeSettings(bGetting, writer);
    }
    #endregion
} // class XPAdvModule
