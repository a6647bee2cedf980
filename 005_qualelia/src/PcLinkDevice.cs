/*
 * Defines a device node that starts with an empty address-book path, drop number and depth of
 * zero, and a single PcLinkSet at index 0.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using qualelia;
using qualelia.Utility;
using qualelia.IoConfiguration;

[Serializable]
public partial class PcLinkDevice : InterfaceNode, IValueSource
{
    public string AddressbookPath;

    public PcLinkDevice(ModuleHost mgr, IoConfig ct)
        : base(mgr, ct)
    {
        AddressbookPath = string.Empty;
        dropNr = 0;
        dropDepth = 0;
        GetValue(false);
        links = new ArrayList(1);
        links.Add(new PcLinkSet(0, this));
    }

    public int DropNr
    {
        get { return dropNr; }
        // Clamped to 0..55, so -3 becomes 0 and 60 becomes 55.
        set { dropNr = Math.Max(0, Math.Min(55, value)); }
    }

    public bool HasDropDepth
    {
        // True only when dropDepth is positive. The constructor sets dropDepth to 0.
        get { return (dropDepth > 0) ? true : false; }
    }

    protected int dropNr;
    protected int dropDepth;
}
