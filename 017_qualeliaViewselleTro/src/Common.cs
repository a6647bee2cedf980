/*
 * Shared enumerations and a mouse-wheel callback interface for the scope view, covering
 * orientation, side placement, trigger slope, mode, type and state, and axis value and base modes.
 */
using System;
using System.Windows.Forms;


using qualelia.Client.View;
using qualelia.Client;
using qualelia.Client.Data;

namespace qualelia.View.selleTro
{
    public enum Alignment
    {
        Horizontal,
        Vertical
    };
    public enum Position
    {
        /// <summary>
        /// AvCManager places any axis whose position isn't TopLeft in its bottom-right list.
        /// </summary>
        TopLeft,
        BottomRight
    };
    public interface IMouseWheelHandler
    {
        void HandleMouseWheel(int delta);
    };
    enum TriggerSlope
    {
        Rising,
        Falling,
        Alternating,
        Either
    };
    enum FixedTriggerMode
    {
        Normal,
        Single,
        Auto,
        AutoLevel
    };
    enum TriggerType
    {
        Fixed,
        Delayed
    };
    enum TriggerState
    {
        Scanning,
        Triggered,
        AutoTriggered,
        Disabled
    };

    enum AxisValueMode { Manual, DynAuto, DynAutoInc };
    enum AxisBaseMode { Time, Value };
}
