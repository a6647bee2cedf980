/*
 * Creates a view from a type string and removes a batch of views.
 */
namespace qualelia.Client.View
{
    public interface IExternalViewManager
    {
        IView AddExternalView(string viewType);

        void RemoveExternalViews(IView[] views);

    }
}
