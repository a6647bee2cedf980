/*
 * Extends FobLink with a selectable message cycle time held in fastMode, which starts as FobFMode
 * and changes how the link reports its bitmask, module types and output code. In FobFMode,
 * IsBitmaskSet and GetBitmaskValue use the base BitMask. In any other mode the link counts as
 * bitmask-set exactly when it has no module links. ApplyPowerState and ApplyLinkState drive the
 * link through SetFob, switching back to FobFMode before clearing. When clearing events,
 * ApplyLinkState probes up to three fast modes until CheckBoxForData succeeds, and otherwise
 * settles on FobFMode.
 */
using System;
using System.Xml;
using System.Collections.Generic;

/// <summary>
/// FOB link that can run in fast mode
/// </summary>
[Serializable]
public partial class FobFastLink : FobLink 
{
    /// <summary>
    /// Current cycle time. In FobFMode, IsBitmaskSet and GetBitmaskValue defer to FobLink; any
    /// other value bases them on whether moduleLinks is empty.
    /// </summary>
    protected MessageCycleTime fastMode;

    #region constructors/destructor
    public FobFastLink(int nLink, InterfaceNode node, LinkDirection direction)
        : base(nLink, node, direction)
    {
        this.fastMode = MessageCycleTime.FobFMode;
    }
    #endregion

    #region Property

    /// <summary>
    /// While the bitmask is set, this returns the base types plus six fixed device types. Otherwise
    /// the first module link decides: a LinkContainer supplies its compatible modules, else the
    /// base types are used in FobFMode and null in fast modes.
    /// </summary>
    public override DeviceType[] GetModuleTypes(int index)
    {
        DeviceType[] allTypes = null;
        List<DeviceType> adzDataTypes = null;

        if( IsBitmaskSet())
        {
            adzDataTypes = new List<DeviceType>();

            // A null base result is tolerated, and the list then holds only the six fixed types
            // added below.
            allTypes = base.GetModuleTypes(index);
            if (allTypes != null)
            {
                for (int i = 0; i < allTypes.Length; i++ )
                {
                    adzDataTypes.Add(allTypes[i]);
                }
            }

            adzDataTypes.Add(DeviceType.FobFast);

            adzDataTypes.Add(DeviceType.OldDPMS);
            adzDataTypes.Add(DeviceType.DpmsDevice);

            adzDataTypes.Add(DeviceType.Fox32);
            adzDataTypes.Add(DeviceType.PaduSit);
            adzDataTypes.Add(DeviceType.CanDevice);

            allTypes = LinkBase.ToDeviceTypeArray(adzDataTypes);
            
        }
        else
        {
            // Outside FobFMode this branch runs only with at least one module link, because
            // IsBitmaskSet is true there for an empty list.
            LinkContainer lbLink = moduleLinks[0] as LinkContainer;
            if (lbLink != null)
            {
                allTypes = lbLink.GetCompatibleModules(index);
            }
            else if (fastMode == MessageCycleTime.FobFMode)
                allTypes = base.GetModuleTypes(index);
            else
                allTypes = null;
        }

        return allTypes;
        
    }

    /// <summary>
    /// Example: with fastMode set to Msg06_100usec and three module links, the result is false
    /// whatever the base BitMask holds.
    /// </summary>
    public override bool IsBitmaskSet()
    {
        if (fastMode == MessageCycleTime.FobFMode)
            return base.IsBitmaskSet();
        
        return moduleLinks.Count == 0;
    }

    /// <summary>
    /// Only the primary, non-bitmask case depends on fastMode: 7 in FobFMode and 67 otherwise. A
    /// set mask on the primary side gives 66, where FobLink gives 4.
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
                    nReturn = 66;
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
                    if (fastMode == MessageCycleTime.FobFMode)
                        nReturn = 7;
                    else
                        nReturn = 67;
                }
                else
                {
                    nReturn = 35;
                }
            }
            return nReturn;
        }
    }

    public MessageCycleTime FastMode
    {
        get
        {
            return this.fastMode;
        }
        set
        {
            this.fastMode = value;
        }
    }


    /// <summary>
    /// overridden to switch back to fob fast mode first
    /// </summary>
    public override unsafe void ApplyPowerState(bool clearMask, bool* result)
    {
        // Clearing first forces FobFMode and pauses, so the base class applies the power state
        // while the link is in the non-fast mode.
        if (clearMask)
        {
            this.SetFob(MessageCycleTime.FobFMode, true);
            Module1.Sleep(100u);
        }

        base.ApplyPowerState(clearMask, result);
    }

    /// <summary>
    /// overridden to take into account fast mode settings
    /// </summary>
    public override void ApplyLinkState(bool clearEvents)
    {
        // Without a set bitmask the current mode is tried first: ResetMask in FobFMode,
        // CheckBoxForData in a fast mode. Success in either case ends the method.
        if (!IsBitmaskSet())
        {
            if (fastMode == MessageCycleTime.FobFMode)
            {
                if (base.ResetMask(clearEvents))
                    return;
            }
            else if (CheckBoxForData())
            {
                SetFob(fastMode);
                return;
            }
        }

        if (clearEvents)
        {
            SetFob(MessageCycleTime.FobFMode, true);
            Module1.Sleep(200u);
        }

        // In FobFMode this is a second ResetMask attempt after the first one failed. Without
        // clearEvents, a failure here ends the method without probing.
        if (base.ResetMask(clearEvents))
            return;

        if (!clearEvents)
            return;

        // Now try all the fast Modes That return valid events if none is usable return the default (non fast) mask value.
        MessageCycleTime[] modesToTry = new MessageCycleTime[3];
        modesToTry[0] = MessageCycleTime.Msg05_50usec;
        modesToTry[1] = MessageCycleTime.Msg06_100usec;
        modesToTry[2] = MessageCycleTime.Msg18_800usec;

        // Each candidate is set with false first and set again without that argument only after
        // CheckBoxForData succeeds. After the first candidate the loop stops unless HaveToFobFast
        // is true. Example: no data at Msg05_50usec with HaveToFobFast false ends in FobFMode.
        for (int i = 0; i < modesToTry.Length; i++)
        {
            SetFob(modesToTry[i], false);
            if (CheckBoxForData())
            {
                SetFob(modesToTry[i]);
                return;
            }

            if (i == 0 && !HaveToFobFast())
                break;
        }

        // no valid mask found => use fobf mode
        SetFob(MessageCycleTime.FobFMode, true);
    }

    protected override XmlElement SaveToXml(XmlDocument doc, bool forStorage)
    {
        XmlElement node = null;

        node = base.SaveToXml(doc, forStorage);
        // Marks the element with a constant FastMode attribute, independent of the current
        // fastMode value.
        node.SetAttribute("FastMode", "1");

        return node;
    }

    protected override void LoadFromXml(XmlNode node, int nVersion, bool forStorage)
    {
        // Only FobLink's fields are read; fastMode is not taken from the node.
        base.LoadFromXml(node, nVersion, forStorage);
    }

    #endregion // Properties

    /// <summary>
    /// Example: in Msg18_800usec mode with no module links the value is 0, and with any link it is
    /// -1.
    /// </summary>
    protected override int GetBitmaskValue()
    {
        int nReturn;
        if (fastMode == MessageCycleTime.FobFMode)
            nReturn = base.GetBitmaskValue();
        else
        {
            if (moduleLinks.Count == 0)
                nReturn = 0;
            else
                nReturn = -1;
        }
        return nReturn;
    }
}
