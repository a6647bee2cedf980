namespace qualelia.View.GraphMan
{
    public enum GraphType { YT = 0, YL = 1, T2D = 2 }
    
    //x-axis param of T-Graph
    public enum PlrXAxisMode
    {
        Time, //time4
        Length //PlR
    }

    public enum LegendStyle { Transparent, Opaque, Invisible }

    public enum LayoutType
    {
        LeftToRight,
        RightToLeft,
        TopToBottom,
        BottomToTop
    }

    public enum AxisType
    {
        Y,
        Time,
        Length,
        Frequency,
        Z,
        FixedTime,
        FixedTimeScope,
        YScope,
        Color,
        PlrTime,
        PlrLength,
        TimeLimited
    }
    public enum PlrLengthScrollMode
    { 
        Scroll, //we keep the x-scale variable, and the end is always at the right of the graph
        FixedClear, //we keep the x-scale constant and scroll to the left. At the end of the axis, we erase the previous values
        FixedIncrease, //we keep the x-scale constant and scroll to the left. At the end of the axis, we increase the range
        FixedScroll //we keep the x-scale constant and do a real scroll. At the end of the axis we move the x-scale.
    }
}
