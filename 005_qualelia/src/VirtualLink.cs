using System;

[Serializable]
public class VirtualLink : LinkBase
{
  /// <summary>Create a link to a virtual PC interface</summary>
  /// <param name="ld">Index in the links arraylist</param>
  public VirtualLink(int ld, InterfaceNode parent)
    : base(ld, parent, LinkDirection.Primary)
  {
    this.moduleLinks = new System.Collections.Generic.List<SignalLink>(0);
  }

  //only bit-decoders and electric and special modules allowed for virtual pci
  public override DeviceType[] GetModuleTypes(int nFirmwareVersion)
  {
    if (moduleLinks.Count >= LinkBase.MaxModulesPerLink)
      return null;
    System.Collections.Generic.List<DeviceType> fw = new System.Collections.Generic.List<DeviceType>(2);
    fw.Add(DeviceType.Virtual);
    fw.Add(DeviceType.BitDecoder16);
    fw.Add(DeviceType.BitDecoder32);
    fw.Add(DeviceType.QPanelInput);
    fw.Add(DeviceType.TriggerMod);
    fw.Add(DeviceType.ElectricDelta);
    fw.Add(DeviceType.ElectricStar);
    fw.Add(DeviceType.ElectricSingle);
    return LinkBase.ToDeviceTypeArray(fw);
  }

  public override bool IsHardwareLink
  {
    get
    {
      return false;
    }
  }
}
