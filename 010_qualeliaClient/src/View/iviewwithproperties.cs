/*
 * Shows a view's properties with the given window as parent.
 */
using System.Windows.Forms;

namespace qualelia.Client.View
{
    public interface IViewWithProperties
    {
        void ShowProperties(IWin32Window parent);
    }
}
