/*
 * Enumerates channel kinds as explicit integer codes from 0 to 21, so reordering the members
 * changes no code.
 */
namespace qualelia.Client.Data
{
    public enum ChannelType
    {
        /// <summary>
        /// InvalidId is zero, so a default-initialized ChannelType field reads as InvalidId.
        /// </summary>
        InvalidId = 0,
        Analog = 1,
        Digital = 2,
        Text = 3,
        Vector = 4,
        Camera = 5,
        Rvalue = 6,
        Rvector = 7,
        VECTOR2D = 8,
        AnimationChannel = 9,
        InputEventChannel = 10,
        Unknown = 11,
        Cam_Techno = 12,
        Array = 13,
        Matrix = 14,
        Curve = 15,
        Numeric = 16,
        Bool = 17,
        Normal = 18,
        DigitalGroup = 19,
        Integer = 20,
        Binary = 21,
    }
}
