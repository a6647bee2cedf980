/*
 * Represents one GCOM link of the device and tells the configuration which message module types
 * may still be added to it.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class GcomLink : LinkBase {
  public GcomLink(int lin, InterfaceNode mod) : base(lin, mod, LinkDirection.Primary) {
    moduleLinks = new List<SignalLink>(4);
  }

  public override int ImageIndex {
    get {
      return 43;
    }
  }

  public override DeviceType[] GetModuleTypes(int linkChannelCount) {
    List<DeviceType> types = null;

    // Once the link holds MaxModulesPerLink modules, null is returned and no type is offered.
    // Otherwise the start, flatness, stop, diagnostic and generic types are passed through
    // ActualizedEmptyModuleArray.
    if (moduleLinks.Count >= LinkBase.MaxModulesPerLink)
      return null;
    types = new List<DeviceType>(4);
    types.Add(DeviceType.GcomStart);
    types.Add(DeviceType.GcomFlatness);
    types.Add(DeviceType.GcomStop);
    types.Add(DeviceType.GcomDiagnose);
    types.Add(DeviceType.GcomGeneric);
    return LinkBase.ToDeviceTypeArray(types);
  }


}
