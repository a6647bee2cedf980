namespace qualelia.View.Utility
{
    /// <summary>
    /// A page of a properties dialog: loads its values from the settings it edits, writes them
    /// back on save, and is told when the dialog is cancelled or closed.
    /// </summary>
    public interface IViewPropertyControl
    {
        void LoadProperties();
        void SaveProperties();
        void CancelProperties();
        void CloseProperties();
    }
}
