namespace qualelia.View.selleTro
{
    class ScaleTick
    {
        public int pos;
        public string text;

        public ScaleTick(int p, string t)
        {
            pos = p;
            text = t;
        }
    }

    abstract class AxisScale
    {

        public const float FCT_CENTER_ZOOM = 0.9f;

        public abstract void UpdatePixelRatio(int pixMin, int pixMax);
        /// <summary>
        /// Calculate ticks and their positions - must give index of first tick and percentage of the tick
        /// space between this tick and the next tick (if this one is not on scale - returns negative tickpercentage)
        /// </summary>
        public abstract ScaleTick[] CalculateTicks(Axis axis, out int iStart, out double tickPercentage);
        public abstract bool Zoom(double fctZoomCenter, double fctZoom);
        public abstract void Zoom(int pixFrom, int pixTo);
        public abstract bool Pan(int pixFrom, int pixTo);
        public abstract AxisScale Clone();
    }
}
