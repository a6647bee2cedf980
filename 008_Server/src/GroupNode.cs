/// <summary>
/// Cursor node that yields nested group nodes at or beyond the base threshold
/// and replicated sample cursors below it.
/// </summary>
/// <seealso cref="BitCursor" />
internal class GroupNode : BitCursor
{
    /// <summary>
    /// Initializes a new instance of the <see cref="GroupNode"/> class.
    /// </summary>
    /// <param name="parent">The parent node.</param>
    /// <param name="index">The index.</param>
    protected GroupNode(GroupNode parent, int index)
        : base(parent, index)
    {
    }

    /// <summary>
    /// Gets the iterator at the given index.
    /// </summary>
    /// <param name="index">The index.</param>
    /// <returns>A nested group node or a replicated sample cursor.</returns>
    public override IChannelIterator AtIndex(int index)
    {
        // The bound is inclusive: with xBase at 4, index 4 or more nests, and index 3 gets a
        // sample cursor.
        if (index >= this.Source.xBase)
        {
            // Each call builds a new node with this one as its parent, and nothing is cached.
            return new GroupNode(this, index);
        }
        // Every index below xBase, negative ones included, lands here with the index passed on
        // unchanged.
        return new ReplicatedSampleCursor(this, index);
    }
}
