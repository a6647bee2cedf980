/*
 * Models one FOB link with eight module-link slots, an eight-entry BitMask and three enum
 * settings: link mode, protocol and processor mode. The bitmask answers IsBitmaskSet and
 * GetBitmaskValue. Together with direction and processor mode it also selects
 * DeviceOutputModuleCode. The three settings are written to and read from XML only when forStorage
 * is set. Subclasses override these virtual members, so code should query them rather than the
 * fields.
 */
using System;
using System.Xml;
using System.Collections.Generic;

using qualelia.Utility;
using qualelia.IoConfiguration;

/// <summary>
/// representation of 1 FOB link
/// </summary>
[Serializable]
public partial class FobLink : LinkBase 
{
    protected BitMask bitmask = null;

    protected FobLinkModeEnum linkMode;
    protected FobLinkProtocolEnum linkProtocol;
    protected FobProcessorMode procMode;

    #region constructors/destructor
    public FobLink(int nLink, InterfaceNode node, LinkDirection direction)
        : base(nLink, node, direction)
    {
        // The capacity of 8 is also the bound of the loop below, so changing it changes how many
        // slots are created.
        this.moduleLinks = new List<SignalLink>(8);
        this.bitmask = new BitMask(8);
        this.procMode = FobProcessorMode.FOBF_Mode;
        this.linkMode = FobLinkModeEnum.Integer;
        // Each slot comes from a new ModuleLinkEntry2; only its first link is kept, attached to
        // this link under slot index i. linkProtocol is not assigned here and keeps its enum
        // default.
        int i;
        for (i = 0; i < moduleLinks.Capacity; i++)
        {
            ModuleLinkEntry2 lbBase = new ModuleLinkEntry2(i, direction);
            lbBase.Links[0].Attach(this, i);
            this.moduleLinks.Add(lbBase.Links[0]);
        }
    }
    #endregion

    #region Property
    public override bool IsBitmaskSet()
    {
        return this.bitmask.IsKonst(); 
    }

    /// <summary>
    /// On the primary side a set mask gives 4. Without a set mask it gives 6 in FOBM_Mode and 7 in
    /// every other processor mode. The secondary side gives 34 or 35.
    /// </summary>
    public override int DeviceOutputModuleCode 
    {
        get
        {
            int nReturn;
            if( IsBitmaskSet())
            {
                if(this.dir == LinkDirection.Primary)
                {
                    nReturn = 4;
                }
                else
                {
                    nReturn = 34;
                }   
            }
            else
            {
                if(this.dir == LinkDirection.Primary)
                {
                    switch( procMode)
                    {
                        case FobProcessorMode.FOBM_Mode:
                            nReturn = 6;
                            break;
                        default:
                            nReturn = 7;
                            break;
                    };
                }
                else
                {
                    nReturn = 35;
                }
            }
            return nReturn;
        }
    }

    public FobLinkModeEnum Mode
    {
        get
        {
            return this.linkMode;
        }
    }

    public FobLinkProtocolEnum Protocol
    {
        get
        {
            return this.linkProtocol;
        }
    }

    public FobProcessorMode ProcessorMode
    {
        get
        {
            return this.procMode;
        }
    }

    #endregion // Properties

    #region XML laden/speichern
    protected override XmlElement SaveToXml(XmlDocument doc, bool forStorage)
    {
        XmlElement node = null;

        node = base.SaveToXml(doc, forStorage);

        // The three settings are written as integers only for storage output; other XML omits
        // them.
        if (forStorage)
        {
            XmlHelper.AddElement(node, "LinkMode", (int)this.linkMode);
            XmlHelper.AddElement(node, "LinkProtocol", (int)this.linkProtocol);
            XmlHelper.AddElement(node, "ProcessorMode", (int)this.procMode);
        }

        return node;
    }

    protected override void LoadFromXml(XmlNode node, int nVersion, bool forStorage)
    {
        base.LoadFromXml(node, nVersion, forStorage);

        // Read only in the storage case, under the same element names SaveToXml writes. Each call
        // passes the field's current value along with the element name.
        if (forStorage)
        {
            this.linkMode = (FobLinkModeEnum)XmlHelper.LoadElementInt(node, "LinkMode", (int)this.linkMode);
            this.linkProtocol = (FobLinkProtocolEnum)XmlHelper.LoadElementInt(node, "LinkProtocol", (int)this.linkProtocol);
            this.procMode = (FobProcessorMode)XmlHelper.LoadElementInt(node, "ProcessorMode", (int)this.procMode);
        }
    }

    protected override int GetBitmaskValue()
    {
        return this.bitmask.IntKonst();
    }

    #endregion
}
