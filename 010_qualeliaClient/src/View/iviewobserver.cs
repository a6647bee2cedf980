using System.Windows.Forms;

namespace qualelia.Client.View
{
    /// <summary>
    /// An IViewObserver is a view which use the IContainedViews of another View to show stuff.
    /// This might be a list of all current channels which are shown in that view.
    /// This interface is currently not used. So it might change.
    /// </summary>
    public interface IViewObserver
    {
        /// <summary>
        /// The views being observed, each reached through its ContainedView.
        /// </summary>
        System.Collections.Generic.List<ContainedView> ObservedViews { get; }
        /// <summary>
        /// Reloads the observed views after their content has changed.
        /// </summary>
        void UpdateObservedViews();
        /// <summary>
        /// Stops observing the given view.
        /// </summary>
        void RemoveObservedView(ContainedView cView);
    }
}
