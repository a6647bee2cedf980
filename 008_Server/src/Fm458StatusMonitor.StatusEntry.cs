// The rest of Fm458StatusMonitor's status entry: the module whose kind (FM458 status or mode, in or out)
// the entry tests.

partial class Fm458StatusMonitor
{
    private partial class StatusEntry
    {
        public ModuleBase signal;
    }
}
