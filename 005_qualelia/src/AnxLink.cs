/*
 * Describes the single Ethernet annex link, which offers only the annex device type and lets
 * Adjust_IEannex decide whether a module fits.
 */
using System;
using System.Collections.Generic;

[Serializable()]
public class AnxLink : LinkBase
{
  public AnxLink(int lin, InterfaceNode mod) : base(lin, mod, LinkDirection.Primary)
  {
    moduleLinks = new List<SignalLink>(8);
  }

  public override bool IsDeletable
  {
    get
    {
      return false;
    }
  }

  public override DeviceType[] GetModuleTypes(int linkChannelCount)
  {
    List<DeviceType> types = null;

    // No type is offered once six modules are attached, even though the list is created with room
    // for eight.
    if (moduleLinks.Count >= 6)
      return null;
    types = new List<DeviceType>(1);
    types.Add(DeviceType.AnxDevice);
    return LinkBase.ToDeviceTypeArray(types);
  }

  public override bool AcceptsModule(SignalLink mod)
  {
    return Adjust_IEannex(mod, GetConnectionType());
  }

} // end of class AnxLink
