/*
 * Lets a control receive mouse-wheel delta values routed to it, as AxisControl does.
 */
namespace qualelia.View.FFT
{
    interface IMouseWheelHandler
    {
        void HandleMouseWheel(int delta);
    }
}
