using System.Collections.Generic;

/// <summary>
/// Compares signals: negative if s1 &lt; s2, 0 if equal, positive if s1 &gt; s2;
/// sorted first on offset then on mask
/// </summary>
internal class TagSlotComparer : IComparer<SignalBase>
{
  #region IComparer<SignalBase> Members
  /// <summary>
  /// For example, offsets 130 and 128 give 2, so s1 sorts after s2. With equal offsets the mask
  /// difference decides, and identical offset and mask give 0.
  /// </summary>
  public virtual int Compare(SignalBase s1, SignalBase s2)
  {
    int comp;
    if (s1.offset != s2.offset)
    {
      comp = (s1.offset - s2.offset);
    }
    else
    {
      comp = s1.mask - s2.mask;
    }
    return comp;
  }
  #endregion
} // end of class TagSlotComparer
