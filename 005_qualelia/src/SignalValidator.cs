/*
 * Keeps a variable-length list of computed analog and digital signals on one primary link, and
 * lets the editor add and remove them one at a time. InitializeLinks creates that link with empty
 * arrays, and every other member reads or replaces links[0].Analog and links[0].Digital. Each
 * change builds a new array, and the signals are numbered 0 to n-1 by position. GetProperties
 * hides the two count properties, so counts change only through AddSignal, RemoveSignal or
 * loading. ReadXml sets those counts from saved configurations with version below 3.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Xml;

[Serializable]
public partial class SignalValidator : ModuleBase, ISignalModule
{
    public SignalValidator(IoConfig cf, DeviceType mc) : base(cf, mc)
    {
    }

    /// <summary>
    /// Uses DeviceType.Virtual when no device type is given.
    /// </summary>
    public SignalValidator(IoConfig cf) : this(cf, DeviceType.Virtual)
    {
    }

    /// <summary>
    /// The four widths add up to 1.0. The layout ignores the link direction.
    /// </summary>
    public override ColumnDescriptor[] GetAnalogColumns(LinkDirection type)
    {
        ColumnDescriptor[] result = null;
        result = new ColumnDescriptor[4];
        result[0] = new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.3f);
        result[1] = new ColumnDescriptor("Info", "Expression", EditorKind.ExpressionEdit, 0.54f);
        result[2] = new ColumnDescriptor("Unit", "Unit", EditorKind.TextEdit, 0.1f);
        result[3] = new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f);
        return result;
    }

    /// <summary>
    /// The unit column is dropped and its 0.1 goes to the expression column, so the widths still
    /// add up to 1.0.
    /// </summary>
    public override ColumnDescriptor[] GetDigitalColumns(LinkDirection type)
    {
        ColumnDescriptor[] result = null;
        result = new ColumnDescriptor[3];
        result[0] = new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.3f);
        result[1] = new ColumnDescriptor("Info", "Expression", EditorKind.ExpressionEdit, 0.64f);
        result[2] = new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f);
        return result;
    }

    /// <summary>
    /// Adds a new signal at the end of the chosen kind's array on the primary link and returns it.
    /// The signal number passed to the new point is the old count, so the 0 to n-1 numbering holds
    /// without renumbering. For example, with three digital signals numbered 0 to 2, the new one
    /// gets 3 and the array grows to four.
    /// </summary>
    public virtual IExpressionSignal AddSignal([MarshalAs(UnmanagedType.U1)] bool bAnalog)
    {
        ScaledSignal[] analogs;
        SignalBase[] digitals = null;
        LinkAnalogPoint[] newAnalogs;
        LinkDigitalPointOut[] newDigitals;
        LinkAnalogPoint newAnalogSignal;
        LinkDigitalPointOut newDigitalSignal = null;
        newDigitals = null;
        analogs = null;
        newAnalogSignal = null;
        newAnalogs = null;
        IExpressionSignal result;
        if (bAnalog == false)
        {
            digitals = this.DigitalSignals(LinkDirection.Primary, true);
            // Made with the current length, before the array is replaced.
            newDigitalSignal = new LinkDigitalPointOut(links[0], digitals.Length);
            newDigitals = new LinkDigitalPointOut[digitals.Length + 1];
            if (digitals.Length > 0)
            {
                // The copy is skipped for an empty array. The new slot is then the only element.
                digitals.CopyTo(newDigitals, 0);
            }
            newDigitals[newDigitals.Length - 1] = newDigitalSignal;
            // Assigning a new array replaces the link's list. The old array is left as it was.
            links[0].Digital = newDigitals;
            result = newDigitalSignal;
        }
        else
        {
            analogs = this.AnalogSignals(LinkDirection.Primary, true);
            newAnalogSignal = new LinkAnalogPoint(links[0], analogs.Length);
            newAnalogs = new LinkAnalogPoint[analogs.Length + 1];
            if (analogs.Length > 0)
            {
                analogs.CopyTo(newAnalogs, 0);
            }
            newAnalogs[newAnalogs.Length - 1] = newAnalogSignal;
            links[0].Analog = newAnalogs;
            result = newAnalogSignal;
        }
        return result;
    }

    /// <summary>
    /// Removes a signal from the module and renumbers the remaining signals.
    /// </summary>
    public void RemoveSignal(SignalBase value)
    {
        SignalBase[] digitalSignals;
        ScaledSignal[] analogSignals = null;
        LinkDigitalPointOut[] existingSignals;
        LinkAnalogPoint[] newAnalogSignals = null;

        int index;
        int i;
        digitalSignals = null;
        existingSignals = null;
        // value must be a signal on this module's primary link, because its position is found by
        // IndexOf on that array.
        if (value.Digital == false)
        {
            analogSignals = this.AnalogSignals(LinkDirection.Primary, true);
            index = System.Array.IndexOf(analogSignals, value);
            foreach (SignalGroup group in config.Groups)
                group.RemoveSignal(value);
            // Removing the last remaining signal leaves an empty array. It is never null, so the
            // Length reads elsewhere keep working.
            if (analogSignals.Length == 1)
            {
                // now, empty is empty is empty, just delete array
                links[0].Analog = new LinkAnalogPoint[0];
                return;
            }
            // The two copies skip the slot at index. Example: with four signals and index 1, the
            // first copy moves element 0, and the second moves elements 2 and 3 into slots 1 and 2
            // (length 4 - 1 - 1 = 2).
            newAnalogSignals = new LinkAnalogPoint[analogSignals.Length - 1];
            // generate new array
            System.Array.Copy(analogSignals, 0, newAnalogSignals, 0, index); // copy to new array	
            System.Array.Copy(analogSignals, (index + 1), newAnalogSignals, index, analogSignals.Length - index - 1); // copy to new array	
            analogSignals = newAnalogSignals;
            i = 0;
            // Renumbers by position so the numbers close the gap left by the removed signal.
            while (i < analogSignals.Length)
            {
                analogSignals[i].signalId.SignalNr = ((uint)(i));
                ++i;
            }
            links[0].Analog = analogSignals;
        }
        else
        {
            digitalSignals = this.DigitalSignals(LinkDirection.Primary, true);
            index = System.Array.IndexOf(digitalSignals, value);
            foreach (SignalGroup group in config.Groups)
                group.RemoveSignal(value);
            if (digitalSignals.Length == 1)
            {
                // now, empty is empty is empty, just delete array
                links[0].Digital = new LinkDigitalPointOut[0];
                return;
            }
            existingSignals = new LinkDigitalPointOut[digitalSignals.Length - 1];
            // generate new array
            System.Array.Copy(digitalSignals, 0, existingSignals, 0, index); // copy to new array	
            System.Array.Copy(digitalSignals, (index + 1), existingSignals, index, digitalSignals.Length - index - 1); // copy to new array	
            digitalSignals = existingSignals;
            for (i = 0; i < digitalSignals.Length; ++i)
            {
                digitalSignals[i].signalId.SignalNr = (uint)i;
            }
            links[0].Digital = digitalSignals;
        }
    }

    /// <summary>
    /// Gets count of analog signals
    /// </summary>
    [ValueNameAttribute("ReflMemModule.NrAnalogSignals")]
    public virtual int NrAnalogSignals
    {
        get
        {
            // Counts the signals in the primary link's array.
            return links[0].Analog.Length;
        }
        set
        {
            // Resizing is passed to SetNumAnalogSignals with 0 and the requested count. ReadXml
            // uses this setter for older files.
            ResizeAnalogSignals(0, value);
        }
    }

    /// <summary>
    /// Gets count of digital Signals
    /// </summary>
    [ValueNameAttribute("ReflMemModule.NrDigitalSignals")]
    public virtual int NrDigitalSignals
    {
        get
        {
            return this.links[0].Digital.Length;
        }
        set
        {
            // Passes 0 and the requested count to SetNumDigitalSignals, like the analog setter.
            this.ResizeDigitalSignals(0, value);
        }
    }

    /// <summary>
    /// Read-only override that returns the base value unchanged.
    /// </summary>
    public override int Timebase
    {
        get
        {
            int result;
            result = base.Timebase;
            return result;
        }
    }

    /// <summary>
    /// Gets the property collection of ReflMemModules
    /// </summary>
    public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
    {
        PropertyDescriptorCollection result;
        result = null;
        result = base.GetProperties(attributes);
        // remove not needed props
        result.Remove(result["NrAnalogSignals"]);
        result.Remove(result["NrDigitalSignals"]);
        return result;
    }

    /// <summary>
    /// Load the config from XmlNode
    /// </summary>
    protected override void LoadFromXml(XmlNode defaults, int version, [MarshalAs(UnmanagedType.U1)] bool bVerify, [MarshalAs(UnmanagedType.U1)] bool skipSignals)
    {
        XmlElement node = null;
        XmlElement node1 = null;
        XmlNodeList nodeList;
        XmlNodeList nodeList1 = null;
        node = null;
        nodeList = null;
        // Verification is turned off in the base call. It runs once at the end, after the signal
        // counts have been fixed up.
        base.LoadFromXml(defaults, version, false, skipSignals);
        // Files below version 3 only supply the counts. The count is the number of Signal elements
        // anywhere under the first Analog or Digital element. For example, five Signal elements
        // under Analog set NrAnalogSignals to 5. A missing element leaves that count unchanged.
        if (version < 3)
        {
            node1 = defaults.SelectSingleNode("descendant::Analog") as XmlElement;
            if (node1 != null)
            {
                nodeList1 = node1.GetElementsByTagName("Signal");
                NrAnalogSignals = nodeList1.Count;
            }
            node = defaults.SelectSingleNode("descendant::Digital") as XmlElement;
            if (node != null)
            {
                nodeList = node.GetElementsByTagName("Signal");
                NrDigitalSignals = nodeList.Count;
            }
        } // end if v < 3
        // Runs last, so it sees the signal arrays after they have been resized.
        if (bVerify)
        {
            this.ReadSME(defaults, version, skipSignals);
        }

    } // end method

    /// <summary>
    /// Sets up exactly one primary link with empty, non-null arrays. The other members use links[0]
    /// and its array lengths with no null or bounds checks.
    /// </summary>
    protected override void CreateLinks()
    {
        SignalLink signal = null;
        signal = new SignalLink(this, string.Empty, LinkDirection.Primary);
        signal.Analog = new LinkAnalogPoint[0];
        signal.Digital = new LinkDigitalPointOut[0];
        this.links = new SignalLink[1];
        this.links[0] = signal;
    }
}
