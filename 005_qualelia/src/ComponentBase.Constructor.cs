/*
 * The missing half of ComponentBase (the PCI/bus boards among the interfaces): constructor,
 * the link bitmask of IValueSource and the reset of IStatefulResettable.
 */
using System;
using System.Collections;

public abstract partial class ComponentBase
{
  protected ComponentBase(ModuleHost host, IoConfig config, string namePrefix, int nLinks)
    : base(host, config)
  {
    this.namePrefix = namePrefix + host.Instance.ToString();
    this.busNr = -1;
    this.slotNr = -1;
    this.intMode = InterruptModeType.Interrupt;
    this.links = new ArrayList(Math.Max(0, nLinks));
    this.outputLinks = new ArrayList(Math.Max(0, nLinks));
  }

  /// <summary>name of the XML element holding the board's mode</summary>
  protected virtual string ModeNodeName
  {
    get { return "Mode"; }
  }
}
