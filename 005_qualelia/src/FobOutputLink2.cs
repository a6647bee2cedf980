using System;
using System.Diagnostics;
using System.Collections.Generic;

/// <summary>
/// link for "FOB alarms"
/// </summary>
[Serializable]
public class FobOutputLink2 : FobLink
{
    /// <summary>
    /// constructor; output
    /// </summary>
    /// <param name="nLink"></param>
    /// <param name="node"></param>
    public FobOutputLink2(int nLink, InterfaceNode node)
        : base(nLink, node, LinkDirection.Secondary)
    {
        this.moduleLinks.Clear();
    }

    /// <summary>
    /// overridden; the alarmlink allows only 1 module, no matter what nr is asigned to it here
    /// </summary>
    /// <param name="link"></param>
    /// <param name="nr"></param>
    /// <returns></returns>
    public override bool TryAddModule(SignalLink link, int nr)
    {
        string returntext;
        returntext = string.Empty;
        bool bReturn = this.IsAllowToAddModule(link, nr, ref returntext);
        link.Error = returntext;
        if (!bReturn)
            return false;
        else
        {
            this.moduleLinks.Add(link);
            link.Attach(this, 0);
            this.GetLink().CheckConnections();
            return true;
        }
    }

    /// <summary>
    /// overridden; we only have 1 link module => so always removable
    /// </summary>
    /// <param name="link"></param>
    /// <returns></returns>
    public override bool RemoveModule(SignalLink link)
    {
        int n = this.moduleLinks.IndexOf(link);
        if (n >= 0)
        {
            Debug.Assert(n == 0);
            this.moduleLinks.Remove(link);
            link.Attach(null, 0);
            this.GetLink().CheckConnections();
            return true;
        }
        else
            return false;
    }

    
    /// <summary>
    /// overridden; array with all possible kinds of data types
    /// </summary>
    /// <returns></returns>
	public override DeviceType[] GetModuleTypes()
    {
        return GetModuleTypes(0);
    }


    /// <summary>
    /// overridden; array with all possible kinds of data types
    /// </summary>
    /// <param name="i"></param>
    /// <returns></returns>
    public override DeviceType[] GetModuleTypes(int i)
    {
        FobLink fobLink = null;
        DeviceType[] adzRet = null;
        List<DeviceType> alPossible = null;
        if (this.IsBitmaskSet())
        {
            fobLink = this.GetLink();
            if (fobLink != null && (fobLink.ProcessorMode == FobProcessorMode.FOBFAST_Mode || fobLink.ProcessorMode == FobProcessorMode.FOBM_Mode))
                adzRet = null;
            else
            {
                alPossible = new List<DeviceType>();
                alPossible.Add(DeviceType.FobAlarm);
                adzRet = LinkBase.ToDeviceTypeArray(alPossible);
            }

        }
        else
        {
            adzRet = null;
        }
        return adzRet;
    }

    #region properties
    /// <summary>
    /// overridden; true while no module is assigned
    /// </summary>
    public override bool IsBitmaskSet()
    {
        if (moduleLinks.Count == 0)
            return true;
        else
            return false;
    }

    /// <summary>
    /// overridden; 130 for an M link, else<br/>
    /// 34 Konst<br/>
    /// 35 Output Invalid
    /// </summary>
    public override int DeviceOutputModuleCode
    {
        get
        {
            FobLink fobLink = this.GetLink();
            if (fobLink != null && fobLink.ProcessorMode == FobProcessorMode.FOBM_Mode)
                return 130;

            if (this.IsBitmaskSet())
                return 34;
            else
                return 35;
        }
    }

    protected override int GetBitmaskValue()
    {
        if (this.IsBitmaskSet())
            return 0;
        else
            return -1;
    }
    #endregion
}
