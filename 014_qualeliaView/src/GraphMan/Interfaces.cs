/*
 * Declares a time-advance callback, a contract for formatting timestamps for a graph manager, and
 * enumerations for marker grid visibility and marker grid columns.
 */
using System;
using qualelia.Client.Data;
using qualelia.Utility;

#pragma warning disable 108

namespace qualelia.View.GraphMan
{
    //GraphManagerInterface Interfaces needed in overlay windows

    public delegate void MarkerPositionChanged(Marker marker, int xPixel, long timestamp, double scalePos, bool bInteractive);
    internal delegate void OnTimeAdvance(TimeSpan delta);

    public interface ITimeScale
    {
        string FormatValue(GraphManager manager, long timestamp, int extraPrecision);
    }

    /// <summary>
    /// The explicit values keep stored or cast integers mapped to the same member.
    /// </summary>
    public enum MarkerGridVisibility { Never = 0, WhenPaused = 1, Always = 2 }

    internal enum MarkerGridColType { Name = 0, X1 = 1, X2 = 2, DeltaX = 3, Y1 = 4, Y2 = 5, DeltaY = 6 }
}
