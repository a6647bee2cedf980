/*
 * Describes one channel slot and orders slots by groupRank, then priority, then sequence.
 */
using System;

class ChannelSlot : IComparable
{
    /// <summary>
    /// Variable name
    /// </summary>
    public String name;
    public int offset;
    public int groupRank;
    public int priority;
    public SignalOwner owner;
    public int sequence;
    public int length;
    public ChannelInfo kind;
    public int flags;
    public int width;
    public bool isEnabled;

    #region IComparable Members

    /// <summary>
    /// Compares by difference, so a negative result puts this slot first: ranks 2 and 2, priorities
    /// 1 and 3 give -2, and sequence decides only when both rank and priority are equal.
    /// </summary>
    public virtual int CompareTo(object obj)
    {
        ChannelSlot other = obj as ChannelSlot;
        if (obj == null)
            return -1;

        int result = groupRank - other.groupRank;
        if (result != 0)
            return result;

        result = priority - other.priority;
        if (result != 0)
            return result;

        return sequence - other.sequence;
    }

    #endregion
}
