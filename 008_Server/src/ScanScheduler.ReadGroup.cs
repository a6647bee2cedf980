/*
 * Rest of ScanScheduler (ScanScheduler.cs): the owner a read group refreshes and the group's
 * expressions.
 */

/// <summary>Owner of a read group (a module): refreshes its values after they were reset.</summary>
internal interface ReadOwner
{
    void Refresh();
}

internal partial class ScanScheduler
{
    protected partial class ReadGroup
    {
        public ExpressionChannel[] expressions;
    }
}
