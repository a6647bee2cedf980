/*
 * Declares the parameterless constructor of the partial comparer that orders SignalLink objects.
 */
using System.Collections.Generic;

internal partial class LinkComparer : IComparer<SignalLink>
{
  public LinkComparer()
  {
  }
}
