/*
 * A module for an S7 CPU with one signal link of 32 analog and 32 digital signals, a CPU name and
 * an update time. A parameter object holds either TCP or PCCP connection settings. Rack, Slot and
 * PlcNr read through whichever parameter type is held, giving 0 when there is none. Both parameter
 * kinds are saved to XML under TCP_ or PCCP_ prefixes and exchanged with the settings serializer,
 * where they share keys for common fields. GetProperties adds lock-aware and unit descriptors for
 * the CPU name and update time to the base property list.
 */
using System;
using qualelia.Utility;
using System.Xml;
using System.ComponentModel;
using System.Runtime.InteropServices;
using qualelia.IoConfiguration;

[Serializable]
public partial class S7CpuModule2 : ModuleBase, IRegistrable, ISignalModule
{
    #region private fields
    protected string cpuName;
    protected int updateTime;
    /// <summary>
    /// Every reader type-tests this with as, so any object other than the two parameter classes
    /// behaves like no parameters.
    /// </summary>
    protected object parameters;
    #endregion

    #region properties
	[ValueName("S7Module.CPUName"),
    Editor(typeof(S7CpuNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public virtual string CPUName
    {
        get { return cpuName; }
        set
        {
            // A null assignment is ignored, so cpuName keeps its previous value.
            if (value != null)
                cpuName = value;
        }
    }

    #region ISignalModule Members
    /// <summary>
    /// Only a name equal to the empty string gives false.
    /// </summary>
    public virtual bool HasCpuName
    {
        [return: MarshalAs(UnmanagedType.U1)]
		get { return ((string.Compare(cpuName, string.Empty) != 0) ? true : false); }
    }

    [ValueName("ReflMemModule.NrAnalogSignals")]
    public virtual int NrAnalogSignals
    {
		// Both counts come from link 0, and setting them resizes link 0's signal arrays.
		get { return links[0].Analog.Length; }
		set { ResizeAnalogSignals(0, value); }
    }

    [ValueName("ReflMemModule.NrDigitalSignals")]
    public virtual int NrDigitalSignals
    {
		get { return links[0].Digital.Length; }
		set { ResizeDigitalSignals(0, value); }
    }

    [ValueName("S7AnalyzerModule.UpdateTime")]
	public int UpdateTime
	{
		get { return updateTime; }
		// Clamped to at least 1, e.g. 0 or -5 become 1.
		set { updateTime = Math.Max(1, value); }
	}

	[RefreshProperties(RefreshProperties.All)]
	public override int Timebase
	{
		get { return base.Timebase; }
	}

    public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
    {
        PropertyDescriptor pd;
        PropertyDescriptorCollection basicAttributes = null;
        PropertyDescriptorCollection moreAttributes = null;
        basicAttributes = null;
        moreAttributes = null;
        pd = null;

        // Passing true bypasses any custom type descriptor, so these raw descriptors can be
        // wrapped without re-entering this override.
        basicAttributes = TypeDescriptor.GetProperties(this, attributes, true);
        moreAttributes = base.GetProperties(attributes);

		pd = basicAttributes["CPUName"];
        // The CPU name is wrapped with the module's lock flag so it honours the locked state; the
        // update time below also gets a "ms" unit with factor 1.
        moreAttributes.Add(new LockedPropertyDescriptor(pd, bLocked));
		pd = basicAttributes["UpdateTime"];
		moreAttributes.Add(new UnitPropertyDescriptor(1 /*milliseconds*/, "ms", pd, bLocked));

        return moreAttributes;
    }

    public int PlcNr
    {
        get
		{
			PccpConnectionParams pccp = (parameters as PccpConnectionParams);
			// For example, PCCP settings with ProtType 1 and PLCNr 3 give 3, while ProtType 0 or
			// TCP settings give 0.
			return (((pccp != null) && (pccp.ProtType == 1))
				    ? pccp.PLCNr
				    : 0);
		}
	}
    public int Rack
    {
        get
		{
			int rack;
			PccpConnectionParams pccp = null;
			// TCP settings are checked first, then PCCP; with neither, the result is 0. Slot below
			// follows the same order.
			TcpConnectionParams tcp = (parameters as TcpConnectionParams);
			if (tcp != null)
				rack = tcp.Rack;
			else
			{
				pccp = (parameters as PccpConnectionParams);
				if (pccp != null)
					rack = pccp.Rack;
				else
					rack = 0;
			}
			return rack;
		}
	}

	public int Slot
	{
		get
		{
			int slot;
			PccpConnectionParams pccp = null;
			TcpConnectionParams tcp = (parameters as TcpConnectionParams);
			if (tcp != null)
				slot = tcp.Slot;
			else
			{
				pccp = (parameters as PccpConnectionParams);
				if (pccp != null)
					slot = pccp.Slot;
				else
					slot = 0;
			}
			return slot;
		}
	}
    #endregion
    #endregion

    public TcpConnectionParams GetTcpParameters()
    {
        return (parameters as TcpConnectionParams);
    }

    public PccpConnectionParams GetPccpParameters()
    {
        return (parameters as PccpConnectionParams);
    }

    #region overrides

    protected override void CreateLinks()
    {
        SignalLink mem = null;
        ScaledSignal[] analog = null;
        SignalBase[] digital = null;
        int i;
        analog = null;
        digital = null;
		// Creates one primary link with S7 analog and digital signals numbered 0 to 31 each,
		// replacing whatever links existed.
		mem = new SignalLink(this, string.Empty, LinkDirection.Primary);
        analog = new S7AnalogSignal[32];
        for (i = 0; i < analog.Length; i++)
        {
            analog[i] = new S7AnalogSignal(mem, i);
        }
        mem.Analog = analog;
        digital = new S7DigitalSignal[32];
        for (i = 0; i < digital.Length; i++)
        {
            digital[i] = new S7DigitalSignal(mem, i);
        }
        mem.Digital = digital;
        this.links = new SignalLink[1];
        this.links[0] = mem;
    }

    #region hw config virtual members
    #region save

    protected override XmlElement SaveToXml(XmlDocument d, [MarshalAs(UnmanagedType.U1)] bool bDongle, [MarshalAs(UnmanagedType.U1)] bool bCopy)
    {
        XmlElement node = null;
		PccpConnectionParams pccp;
		TcpConnectionParams tcp = null;
		pccp = null;

        // The base save is always called with bCopy false. The SME part is appended here
        // afterwards only when bCopy is set.
        node = base.SaveToXml(d, bDongle, false);

        XmlHelper.AddElement(node, "CPUName", this.cpuName);
		XmlHelper.AddElement(node, "UpdateTime", this.updateTime);

		tcp = (parameters as TcpConnectionParams);
        // Only the section for the parameter type actually held is written. With neither type,
        // just the name and update time appear.
        if (tcp != null)
        {
            XmlHelper.AddElement(node, "TCP_ConnType", tcp.ConnTyp);
            XmlHelper.AddElement(node, "TCP_Timeout", tcp.Timeout);
            XmlHelper.AddElement(node, "TCP_Destination", tcp.Dest);
            XmlHelper.AddElement(node, "TCP_Rack", tcp.Rack);
            XmlHelper.AddElement(node, "TCP_Slot", tcp.Slot);
        }

		pccp = (parameters as PccpConnectionParams);
        if (pccp != null)
        {
            XmlHelper.AddElement(node, "PCCP_ConnType", pccp.ConnTyp);
            XmlHelper.AddElement(node, "PCCP_Timeout", pccp.Timeout);
            XmlHelper.AddElement(node, "PCCP_AccessPoint", pccp.AccessPoint);
            XmlHelper.AddElement(node, "PCCP_ProtType", pccp.ProtType);
            XmlHelper.AddElement(node, "PCCP_Destination", pccp.Dest);
            XmlHelper.AddElement(node, "PCCP_Rack", pccp.Rack);
            XmlHelper.AddElement(node, "PCCP_Slot", pccp.Slot);
            XmlHelper.AddElement(node, "PCCP_PLCNr", pccp.PLCNr);
        }

        if (bCopy) AppendSME(d, bDongle, node);
        return node;
    }

    #endregion

    #region load

    internal override void SerializeSettings(bool bRead, SettingsSerializer serializer)
    {
		PccpConnectionParams pccp;
		TcpConnectionParams tcp = null;
		pccp = null;
        // base class
        base.SerializeSettings(bRead, serializer);
		// TCP and PCCP use the same keys for shared fields (46 type, 32 timeout, 49 destination,
		// 50 rack, 51 slot). A stored record therefore maps onto whichever type is currently held,
		// and keys 47, 48 and 52 apply only to PCCP.
		serializer.Exchange(bRead, 33, ref cpuName, cpuName, 1000);
		
        // TCP params
		tcp = (parameters as TcpConnectionParams);
		if (tcp != null)
		{
			serializer.Exchange(bRead, 46, ref tcp.ConnTyp, tcp.ConnTyp, 0, 5);
			serializer.Exchange(bRead, 32, ref tcp.Timeout, tcp.Timeout, 0, 100000);
			serializer.Exchange(bRead, 49, ref tcp.Dest, tcp.Dest, 256);
			serializer.Exchange(bRead, 50, ref tcp.Rack, tcp.Rack, 0, 100000);
			serializer.Exchange(bRead, 51, ref tcp.Slot, tcp.Slot, 0, 100000);
        }

        // PCCP params
		pccp = (parameters as PccpConnectionParams);
		if (pccp != null)
		{
			serializer.Exchange(bRead, 46, ref pccp.ConnTyp, pccp.ConnTyp, 0, 5);
			serializer.Exchange(bRead, 32, ref pccp.Timeout, pccp.Timeout, 0, 100000);
			serializer.Exchange(bRead, 47, ref pccp.AccessPoint, pccp.AccessPoint, 1024);
			serializer.Exchange(bRead, 48, ref pccp.ProtType, pccp.ProtType, 0, 100000);
			serializer.Exchange(bRead, 49, ref pccp.Dest, pccp.Dest, 256);
			serializer.Exchange(bRead, 50, ref pccp.Rack, pccp.Rack, 0, 100000);
			serializer.Exchange(bRead, 51, ref pccp.Slot, pccp.Slot, 0, 100000);
			serializer.Exchange(bRead, 52, ref pccp.PLCNr, pccp.PLCNr, 0, 100000);
        }

		// Key 105 passes timebase / 10000 where the other exchanges pass the current value,
		// bounded 1..int.MaxValue. Integer division means a timebase of 25000 gives 2.
		serializer.Exchange(bRead, 105, ref updateTime, timebase / 10000, 1, int.MaxValue);
    }
    #endregion
    #endregion

    #endregion
}
