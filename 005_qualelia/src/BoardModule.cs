/*
 * Sets up a board interface node whose memory length comes from the RM_MaxLen driver key. The node
 * gets one input link group and one output link group, both fixed. Each group offers the module
 * types that may be attached to it until MaxModulesPerLink modules are on the link, and after that
 * it offers none (null).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

using qualelia.Utility;

using qualelia.IoConfiguration;

[Serializable]
public unsafe partial class BoardModule : InterfaceNode, IValueSource, IStatefulResettable
{
  public int SwapMode;
  public int OffsetMode;
  public int BoardMemorySize;
  public bool CheckBoundary;
  public bool ForceAlignment;
  public int DiagnoseOffset;
  public int DiagResetOffset;

  public virtual int BusNr
  {
    get { return busNr; }
    set
    {
      busNr = value;
    }
  }

  public override bool DmaSupported
  {
    get { return dmaSupported; }
  }
  public bool MultiMem
  {
    get { return multiMem; }
  }
  public int MemLength
  {
    get { return memLength; }
  }
  public int DeviceID
  {
    get { return deviceID; }
  }

  protected int busNr, slotNr;
  protected bool multiMem;
  protected bool dmaSupported;
  protected int memLength;
  protected int deviceID;

  /// <summary>
  /// A raw pointer is kept out of serialization, and the constructor starts it at null.
  /// </summary>
  [NonSerialized]
  protected void* SharedMemoryPointer;

  public BoardModule(ModuleHost host, IoConfig config)
    : base(host, config)
  {
    memLength = config.FindDriverKey("RM_MaxLen").value;
    CheckBoundary = true;
    DiagnoseOffset = -0x10000;
    DiagResetOffset = 0x20000;
    ForceAlignment = false;

    GetValue(false);
    // The node gets exactly one input group and one output group, both with id 0, and neither can
    // be deleted (IsDeletable).
    links = new ArrayList(1);
    links.Add(new InputLinkGroup(0, this));
    outputLinks = new ArrayList(1);
    outputLinks.Add(new OutputLinkGroup(0, this));

    SharedMemoryPointer = null;
  }
}

[Serializable]
public class InputLinkGroup : LinkBase
{
  public InputLinkGroup(int id, InterfaceNode parentObj) : base(id, parentObj, LinkDirection.Primary)
  {
    moduleLinks = new List<SignalLink>(3);
  }

  /// <summary>
  /// The left_bus argument is ignored, so every bus gets the same list.
  /// </summary>
  public override DeviceType[] GetModuleTypes(int left_bus)
  {
    return GetModuleTypes();
  }

  public override DeviceType[] GetModuleTypes()
  {
    List<DeviceType> descs = null;
    // A full link returns null rather than an empty array.
    if (moduleLinks.Count >= MaxModulesPerLink) return null;

    descs = new List<DeviceType>(3);
    descs.Add(DeviceType.RM);
    descs.Add(DeviceType.RM_Dig512);
    descs.Add(DeviceType.XPAdvLite);

    return ToDeviceTypeArray(descs);
  }
  
  public override bool IsDeletable { get { return false; } }
}

[Serializable]
public class OutputLinkGroup : LinkBase
{
  public OutputLinkGroup(int id, InterfaceNode parentObj)
    : base(id, parentObj, LinkDirection.Secondary)
  {
    moduleLinks = new List<SignalLink>(3);
  }

  public override DeviceType[] GetModuleTypes(int left_bus)
  {
    return GetModuleTypes();
  }

  public override DeviceType[] GetModuleTypes()
  {
    List<DeviceType> descs = null;
    if (moduleLinks.Count >= MaxModulesPerLink) return null;

    descs = new List<DeviceType>(3);
    // Only RMOutput modules can go on the output side.
    descs.Add(DeviceType.RMOutput);

    return ToDeviceTypeArray(descs);
  }
  
  public override bool IsDeletable { get { return false; } }
}
