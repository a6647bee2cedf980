/*
 * Declares two callback contracts: one receives a drop with its target, position and point, the
 * other handles mouse-wheel events.
 */
using System.Drawing;
using qualelia.Client.Data;
using System.Windows.Forms;

namespace qualelia.View.Common
{
    public interface IDragDropObject
    {
        void OnDrop(object dropOver, int position, Point dropPoint);
    }

    public interface IMouseWheelHandler
    {
        void HandleMouseWheel(MouseEventArgs e);
    }
}
