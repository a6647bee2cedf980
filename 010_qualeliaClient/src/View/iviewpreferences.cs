using System.Collections.Generic;
using System.Windows.Forms;

namespace qualelia.Client.View
{
    /// <summary>
    /// A class implementing IViewPreferences allows to istatiate some View Preferences.
    /// The Preferences Dialog is split in several nodes at the left (TabPage) (see IViewPreferencesNode).
    /// <remarks>
    /// This is built as a Tree Structure so you can add child Preferences Nodes to IViewPreferencesNode.
    /// </remarks>
    /// </summary>
    public interface IViewPreferences
    {
        /// <summary>
        /// The top-level nodes of the preferences tree; each node may hold child nodes.
        /// </summary>
        List<IViewPreferencesNode> Nodes { get; }
        /// <summary>
        /// LoadPreferences is called once when the Preferences are shown.
        /// Use this to Load all your preferences from the registry (using Microsoft.Win32.RegistryKey).
        /// <seealso cref="qualelia.Client.Data.HistoryRegistry"/> provides some basic utility functions.
        /// </summary>
        void LoadPreferences();

        /// <summary>
        /// This is called to save stuff. What happens here depends on the UI.
        /// All preferences should be saved to the resitry.
        /// <seealso cref="qualelia.Client.Data.HistoryRegistry"/> provides some basic utility functions.
        /// </summary>
        void SavePreferences();
        /// <summary>
        /// Cleans up everything
        /// </summary>
        void Dispose();

    }
    /// <summary>
    /// Adds hooks for when the preferences dialog is cancelled and when it is closed.
    /// </summary>
    public interface IViewPreferences2 : IViewPreferences
    {
        /// <summary>
        /// Called when the user discards changes, so values loaded by LoadPreferences should be
        /// left as they were.
        /// </summary>
        void CancelPreferences();
        /// <summary>
        /// Called when the dialog closes, whether or not the changes were saved.
        /// </summary>
        void ClosePreferences();
    }
}
