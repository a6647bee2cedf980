/*
 * Declares the properties of IC21TrackerDisplayVb6, each tagged with the DispId that
 * C21TrackerDisplayVb6Class repeats on its extern property, so that early- and late-bound access
 * resolve to the same member. Properties with only get are read-only through this interface.
 */
using System.Runtime.InteropServices;

namespace ZenriTec
{
    // The properties of the compatibility interface (DispIds as the ActiveX wrapper AxC21TrackerDisplayVb6 uses them).
    public partial interface IC21TrackerDisplayVb6
    {
        /// <summary>
        /// Ids 1 to 5 run in order, then the sequence jumps to 91 for CurrentTimeCode32 and back to
        /// 7. A new property must take an id not already used here, since DispIds are unique within
        /// an interface.
        /// </summary>
        [DispId(1)]
        string ControlAddress { get; set; }
        [DispId(2)]
        bool NetworkFailure { get; }
        [DispId(3)]
        string SourceName { get; set; }
        [DispId(4)]
        int LostFrames { get; set; }
        [DispId(5)]
        string Command { get; set; }
        [DispId(91)]
        double CurrentTimeCode32 { get; }
        [DispId(7)]
        bool videoLost { get; }
        [DispId(92)]
        double FirstImageTimeCode32 { get; }
        [DispId(93)]
        double LastImageTimeCode32 { get; }
        [DispId(12)]
        int ImageSize { get; }
        [DispId(13)]
        int ImageWidth { get; }
        [DispId(14)]
        int ImageHeight { get; }
        [DispId(15)]
        int ImagePitch { get; }
        [DispId(16)]
        System.Guid ImageFormat { get; set; }
        [DispId(17)]
        double ImageRate { get; }
        [DispId(29)]
        double SourceBitrate { get; }
        [DispId(30)]
        bool KeyFrameOnly { get; set; }
        /// <summary>
        /// GotoTimeCode32 is both settable and readable, unlike CurrentTimeCode32, which can only
        /// be read.
        /// </summary>
        [DispId(107)]
        double GotoTimeCode32 { get; set; }
        [DispId(32)]
        double FreeSpaceRing1 { get; }
        [DispId(94)]
        double MaxTimeCodeRing0_32 { get; }
        [DispId(95)]
        double MinTimeCodeRing0_32 { get; }
        [DispId(96)]
        double MaxTimeCodeCurrent32 { get; }
        [DispId(97)]
        double MinTimeCodeCurrent32 { get; }
        [DispId(39)]
        double ReplaySpeed { get; set; }
        [DispId(40)]
        string SequenceName { get; set; }
        [DispId(49)]
        bool ReversePlay { get; set; }
        [DispId(60)]
        ANNOTATIONTYPE Annotations { get; set; }
        [DispId(61)]
        double Zoom { get; set; }
        [DispId(64)]
        string BroadcastAddress { get; set; }
        /// <summary>
        /// The ushort type limits BroadcastPort to 0 through 65535, the range of a port number.
        /// </summary>
        [DispId(65)]
        ushort BroadcastPort { get; set; }
        [DispId(70)]
        double Brightness { get; set; }
        [DispId(71)]
        double Contrast { get; set; }
    }
}
