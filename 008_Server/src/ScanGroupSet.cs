/*
 * Holds five separate lists of channel iterators, each created empty by the constructor;
 * groupFlags stays null and activeGroup stays 0 after construction.
 */
using System.Collections.Generic;

internal class ScanGroupSet
{
    private List<IChannelIterator> iteratorGroup0;
    private List<IChannelIterator> iteratorGroup1;
    private List<IChannelIterator> iteratorGroup2;
    private List<IChannelIterator> iteratorGroup3;
    private List<IChannelIterator> iteratorGroup4;
    private bool[] groupFlags;
    private int activeGroup;

    public ScanGroupSet()
    {
        this.iteratorGroup0 = new List<IChannelIterator>();
        this.iteratorGroup1 = new List<IChannelIterator>();
        this.iteratorGroup2 = new List<IChannelIterator>();
        this.iteratorGroup3 = new List<IChannelIterator>();
        this.iteratorGroup4 = new List<IChannelIterator>();
    }
}
