/*
 * The missing halves of LinkComparer and ModuleComparer: order by module number (module links:
 * then by their interface position).
 */
using System.Collections.Generic;

internal partial class LinkComparer
{
  public int Compare(SignalLink x, SignalLink y)
  {
    int cmp = x.module.ModuleNr.CompareTo(y.module.ModuleNr);
    if (cmp != 0)
      return cmp;
    return x.InterfacePos.CompareTo(y.InterfacePos);
  }
}

internal partial class ModuleComparer
{
  public int Compare(ModuleBase x, ModuleBase y)
  {
    return x.ModuleNr.CompareTo(y.ModuleNr);
  }
}
