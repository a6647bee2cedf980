/*
 * A primary link whose free slots accept three DGM card types, and which can never be deleted.
 * Both GetModuleTypes overloads give the same list, or null once the link already holds
 * MaxModulesPerLink modules.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design.Serialization;
using qualelia.Utility;

[Serializable()]
public class DgmModuleList : LinkBase
{
	public DgmModuleList(int linkNr, InterfaceNode interfaces)
        : base(linkNr, interfaces, LinkDirection.Primary)
	{
        moduleLinks = new List<SignalLink>(3);
	}

    /// <summary>
    /// The slot number is ignored, so every slot gets the same answer.
    /// </summary>
    public override DeviceType[] GetModuleTypes(int nr)
	{
        return GetModuleTypes();
	}

    public override DeviceType[] GetModuleTypes()
	{
        if (moduleLinks.Count >= LinkBase.MaxModulesPerLink)
            return null;

        List<DeviceType> cards = new List<DeviceType>(2);

        cards.Add(DeviceType.DGM200P);
        cards.Add(DeviceType.DGM200P_Dig512);
        cards.Add(DeviceType.HPCiLiteDGM);

        return ToDeviceTypeArray(cards);
    }

    public override bool IsDeletable
    {
        get
        {
            return false;
        }
    }
}
