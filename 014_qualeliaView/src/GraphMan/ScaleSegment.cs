using qualelia.Client.Data;

namespace qualelia.View.GraphMan
{
    /// <summary>
    /// Represents a scaled segment in a vector axis
    /// </summary>
    internal class LengthScaleSegment : ScaleSegment
    {
        /// <summary>
        /// length of the snapshot used as the begin of the segment
        /// </summary>
        public double lengthBegin;

        /// <summary>
        /// length of the snapshot used as the end of the segment
        /// </summary>
        public double lengthEnd;

        /// <summary>
        /// Time-based segment used in LengthMode
        /// </summary>
        public XLengthSegment lengthSegment
        {
            get { return (XLengthSegment)xSegment; }
        }
    }

    /// <summary>
    /// Represents a scaled segment in a time axis
    /// </summary>
    public class ScaleSegment
    {
        /// <summary>
        /// Initial time of the segment (aligned to screen pixels)
        /// </summary>
        public long xBegin;

        /// <summary>
        /// Initial pixel position that corresponds to xBegin (zero-based)
        /// </summary>
        public int pixelBegin;

        /// <summary>
        /// Final time of the segment (aligned to screen pixels)
        /// </summary>
        public long xEnd;

        /// <summary>
        /// Final pixel position that corresponds to xEnd (zero-based)
        /// </summary>
        public int pixelEnd;

        /// <summary>
        /// Time-based segment for this segment
        /// </summary>
        public XSegment xSegment;

        /// <summary>
        /// Hard range for requesting data
        /// </summary>
        public virtual TimeRange HardRange
        {
            get
            {
                if (xSegment != null)
                    return new TimeRange(xSegment.Begin, xSegment.End);
                return new TimeRange(0, long.MaxValue);
            }
        }
    }
}
