/*
 * Builds its own archiver state from the given error sink and configuration, and keeps a second
 * archiver that callers reach through Inner.
 */
using qualelia.Server.Archiver;

internal class EntryCoilArchiverWrapper : EntryCoilArchiver
{
    protected EntryCoilArchiver InnerArchiver;

    public EntryCoilArchiverWrapper(EntryCoilArchiver inner, QdrLevel errorSink, MLConfiguration config)
        : base(errorSink, config)
    {
        InnerArchiver = inner;
    }

    public EntryCoilArchiver Inner
    {
        get { return InnerArchiver; }
    }
}
