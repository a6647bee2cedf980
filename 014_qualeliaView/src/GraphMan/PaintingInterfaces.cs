/*
 * Declares the contracts between the graph manager and the painting and data code, with no
 * implementation of its own. A painter iterator is initialised per channel and dimension and then
 * iterated, while carrying time ranges and an X reference. The XY iterators step back and forth
 * through samples, and each derived interface adds one more current value (colour, then text). The
 * segmented-axis interface maps pixels to timestamps per scale segment.
 */
using System.Collections.Generic;
using qualelia.Client.Data;
using qualelia.View.GraphMan;

namespace qualelia.View.GraphMan
{
        //Callbacks
    #region Callbacks

    public interface IGraphPainterIterator
    {
        bool Init(ChannelRef channel, int dimIndex);
        void Iterate();
        TimeRange InvalidRange { get; set; }
        TimeRange HardRange { get; set; }
        long XReference { get; set; }
        bool DrawSingleSamples { get; set; }
    }
    #endregion

    internal interface IXYDataIterator
    {
        void GotoX(float x);
        void Next();
        void Prev();
        bool IsEob();

        float CurrentX { get; }
        float CurrentY { get; }
    }

    /// <summary>
    /// Adds a colour to the X/Y position of each sample.
    /// </summary>
    internal interface IXYColorDataIterator: IXYDataIterator
    {
        int CurrentColor { get; }
    }

    /// <summary>
    /// Adds a text on top of the colour iterator's values.
    /// </summary>
    internal interface IXTextDataIterator : IXYColorDataIterator
    {
        string CurrentText { get; }
    }

    public interface IXScale
    {
        long LastPosition { get; }
    }

    //some interfaces needed by ViewManager / GraphManager
    public interface IChannelPainter
    {
        void DrawPoint(float x, float y);
        void DrawSample(float x, float y);
    }

    public interface IPixelParser
    {
        void Reset();
        void Add(float x, float y);
        bool HasData();
        void FlushToLine();
    }

    #region segmentation
    /// <summary>
    /// Interface for segmented axes
    /// </summary>
    public interface ISegmentedAxis
    {
        bool HasSegments { get; }

        List<ScaleSegment> GetScaleSegments(); //creates a copy
        /// <summary>
        /// Returns the gain and offset of the segment through out parameters.
        /// </summary>
        void GetSegmentScalingFactors(ScaleSegment segment, out double segmentGain, out double segmentOffset);
        /// <summary>
        /// bAlignLower selects the alignment used for the lower side when the pixel is converted.
        /// </summary>
        long PixelToTimestamp(double val, ScaleSegment segment, bool bAlignLower);
        List<qualelia.Client.Data.TimeRange> GetRanges(); //returns all the time ranges
    }
    #endregion
}
