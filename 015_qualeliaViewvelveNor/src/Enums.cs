/*
 * Enumerations and a delegate used by the views; apart from None, the Side values are distinct
 * powers of two, and AATreeControl maps Left and Right to Horizontal, Top and Bottom to Vertical.
 */
namespace qualelia.View.velveNor
{
    internal enum ActionMode
    {
        Live = 0,
        Offset = 1,
        Trigger = 2,
    }

    public enum Align
    {
        Horizontal = 0,
        Vertical = 1,
    }

    internal delegate void CamChangeEventHandler(CamControl sender);

    internal enum Flank
    {
        Up = 1,
        Down = 2,
        Either = 3,
    }

    internal enum HostType
    {
        Pda = 0,
        Qpanel = 1,
        Manager = 2,
    }

    public enum Side
    {
        None = 0,
        Top = 1,
        Bottom = 2,
        Left = 4,
        Right = 8,
    }
}
