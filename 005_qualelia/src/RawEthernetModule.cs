/*
 * An interface node with four raw-Ethernet links, one per adapter index 0 to 3. Each adapter's
 * active flag, multicast address and NDIS adapter name live in the config table under keys built
 * as "RE" + index + "_" + setting. After creating the links, the constructor asks the shared map
 * to check free masks for each adapter whose version-record offset is non-zero. ToXml and
 * LoadFromXml carry the same settings as numbered elements.
 */
using System;
using System.Collections;
using System.Xml;
using qualelia.Utility;
using System.Runtime.InteropServices;

[Serializable]
public class RawEthernetModule : InterfaceNode
{
    #region constructors

    public RawEthernetModule(ModuleHost host, IoConfig ioConfig)
        : base(host, ioConfig)
    {
        links = new ArrayList(4);
        for (int i = 0; i < 4; i++)
            links.Add(new RawEthernetLink(i, this));
        EnableActiveAdapters();
    }

	public void EnableActiveAdapters()
	{
        IoMap hw = IoConfig.SharedKeyProvider;
        // The shared map or its version record may be absent; in either case no adapter is
        // checked.
        if (hw == null)return;
        DeviceRecord licLink = hw.GetVersionInfo();
        if (licLink == null)return;
        for (int i = 0; i < 4; i++)
            if (licLink.Offset[i] != 0)
                hw.CheckFreeMask(ConnectionType.RawEthernet, i);
        
    }

    #region Properties
    [return: MarshalAs(UnmanagedType.U1)]
    public bool GetActive(int index)
    {
        // Index 2 reads key "RE2_Active", and any non-zero stored value counts as active.
        return (config.Find("RE" + index.ToString() + "_Active").value != 0) ? true : false;
    }

    public void SetActive(int index, [MarshalAs(UnmanagedType.U1)] bool value)
    {
        int tempValue = value ? 1 : 0;
        config.Find("RE" + index.ToString() + "_Active").value = tempValue;
    }

    public string GetMulticastAddress(int index)
    {
        return config.Find("RE" + index.ToString() + "_MulticastAddress").str;
    }

    public void SetMulticastAddress(int index, string value)
    {
        // Null is stored as an empty string, so later reads and the XML text get "" rather than
        // null.
        if (value == null) value = string.Empty;
        config.Find("RE" + index.ToString() + "_MulticastAddress").str = value;
    }
    #endregion
    #endregion

    #region hw config virtual members
    #region save
 
    public override XmlElement ToXml(XmlDocument d, [MarshalAs(UnmanagedType.U1)] bool bCopy)
    {
        XmlElement node = base.ToXml(d, bCopy);
        XmlElement elem = null;
        XmlNode list = node.SelectSingleNode("child::Links");
        for (int i = 0; i < 4; i++)
        {
            // XML element names put the index last, as in RE_Active2, while the config keys put it
            // in the middle, as in RE2_Active.
            elem = d.CreateElement("RE_Active" + i);
            elem.InnerText = GetActive(i) ? "1" : "0";
            // Each element is inserted before the Links child, so all adapter settings come ahead
            // of the link list.
            node.InsertBefore(elem, list);

            elem = d.CreateElement("RE_MulticastAddress" + i);
            elem.InnerText = GetMulticastAddress(i);
            node.InsertBefore(elem, list);

            elem = d.CreateElement("RE_NdisAdapter" + i);
            elem.InnerText = config.Find("RE" + i.ToString() + "_NdisAdapter").str;
            node.InsertBefore(elem, list);
        }
        return node;
    }
    #endregion
    #region load

    public override void LoadFromXml(XmlNode node, int version, [MarshalAs(UnmanagedType.U1)] bool bCopy)
    {
        // read module settings
        base.LoadFromXml(node, version, bCopy);

        for (int i = 0; i < 4; ++i)
        {
            // Each setting's current value is passed as the fallback argument when its element is
            // read.
            SetActive(i, XmlHelper.LoadElementBool(node, "RE_Active" + i, GetActive(i)));
            SetMulticastAddress(i, XmlHelper.LoadElementString(node, "RE_MulticastAddress" + i, GetMulticastAddress(i)));
            config.Find("RE" + i.ToString() + "_NdisAdapter").str = XmlHelper.LoadElementString(node, "RE_NdisAdapter" + i, config.Find("RE" + i.ToString() + "_NdisAdapter").str);
        }

    }
    #endregion
    #endregion
}
