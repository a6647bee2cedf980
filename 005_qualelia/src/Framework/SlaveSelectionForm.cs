/*
 * SlaveSelectionForm: the dialog that edits the list of active Profibus slaves of a DPMS module
 * (ActiveSlavesEditor); the configuration editor that has one sets ActiveSlavesEditor.SlavesForm.
 */
namespace qualelia.IoConfiguration
{
    public abstract class SlaveSelectionForm
    {
        /// <summary>shows the slave list (e.g. "3,5-7") for editing and returns the edited list</summary>
        public abstract string EditSlaveList(string slaves);
    }
}
