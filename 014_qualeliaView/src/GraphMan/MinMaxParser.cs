/*
 * Reduces a stream of points to at most four per pixel column or row before adding them to a
 * PolyLine. Add groups consecutive points whose x falls on the same integer: the base class
 * truncates x, while the Rounding variants use Math.Round. When x moves on, FlushToLine emits the
 * group's first, minimum, maximum and last y, dropping values that repeat a neighbour, through
 * AddX in the horizontal classes or AddY in the vertical ones. The final group is held until
 * FlushToLine is called again, so the caller must call it after the last Add.
 */
using System;
using qualelia.View.Common;

namespace qualelia.View.GraphMan
{
    class HorizontalMinMaxParser : IPixelParser
    {
        protected float minY;
        protected float maxY;
        protected float beginY;
        protected float lastY;

        protected float xVal;
        protected PolyLine line;

        public HorizontalMinMaxParser(PolyLine line)
        {
            this.line = line;
            Reset();
        }

        public virtual void Reset()
        {
            // minY at float.MaxValue marks "no data", which is what HasData tests. xVal at
            // float.MinValue marks that no column is open yet.
            minY = beginY = lastY = float.MaxValue;
            maxY = float.MinValue;
            xVal = float.MinValue;
        }

        public virtual void Add(float x, float y)
        {
            // Truncation groups by integer part, so x values 3.2 and 3.9 share a group and 4.0
            // starts a new one.
            if ((int)x != (int)xVal)
            {
                FlushToLine();
                xVal = x;
                // xVal keeps the first point's unrounded x, and that x is what gets flushed.
                beginY = minY = maxY = lastY = y;
            }
            else
            {
                if (y > maxY) maxY = y;
                if (y < minY) minY = y;
                lastY = y;
            }
        }

        public bool HasData()
        {
            return minY != float.MaxValue;
        }

        public virtual void FlushToLine()
        {
            if (HasData())
            {
                // The values are always passed as begin, min, max, last, whatever order they
                // arrived in. For example, y values 5,2,8,8 give begin 5, min 2, max 8, last 8,
                // and AddX(x, 5, 2, 8) is called because last equals max.
                if (minY != maxY)
                {
                    if (beginY != minY)
                    {
                        if (lastY != maxY)
                            line.AddX(xVal, beginY, minY, maxY, lastY);
                        else
                            line.AddX(xVal, beginY, minY, maxY);
                    }
                    else
                    {
                        if (lastY != maxY)
                            line.AddX(xVal, minY, maxY, lastY);
                        else
                            line.AddX(xVal, minY, maxY);
                    }
                }
                else
                    line.AddX(xVal, minY);
            }

        }
    }

    class HorizontalRoundingMinMaxParser : HorizontalMinMaxParser
    {
        public HorizontalRoundingMinMaxParser(PolyLine line) : base(line) {}

        public override void Add(float x, float y)
        {
            // Math.Round uses banker's rounding here, so 2.5 maps to 2 and 3.5 to 4. xVal holds
            // the rounded value.
            float newX = (float)Math.Round(x);
            if (newX != xVal)
            {
                FlushToLine();
                xVal = newX;
                beginY = minY = maxY = lastY = y;
            }
            else
            {
                if (y > maxY) maxY = y;
                if (y < minY) minY = y;
                lastY = y;
            }
        }
    }

    class VerticalMinMaxParser : HorizontalMinMaxParser
    {
        public VerticalMinMaxParser(PolyLine line) : base(line) { }
        /// <summary>
        /// Uses the same selection of begin, min, max and last as the horizontal flush, but sends
        /// the values to AddY.
        /// </summary>
        public override void FlushToLine()
        {
            if (HasData())
            {
                if (minY != maxY)
                {
                    if (beginY != minY)
                    {
                        if (lastY != maxY)
                            line.AddY(xVal, beginY, minY, maxY, lastY);
                        else
                            line.AddY(xVal, beginY, minY, maxY);
                    }
                    else
                    {
                        if (lastY != maxY)
                            line.AddY(xVal, minY, maxY, lastY);
                        else
                            line.AddY(xVal, minY, maxY);
                    }
                }
                else
                    line.AddY(xVal, minY);
            }

        }
    }
    class VerticalRoundingMinMaxParser : VerticalMinMaxParser
    {
        public VerticalRoundingMinMaxParser(PolyLine line) : base(line) {}

        public override void Add(float x, float y)
        {
            // Same grouping as the horizontal rounding parser, combined with the vertical flush
            // inherited from VerticalMinMaxParser.
            float newX = (float)Math.Round(x);
            if (newX != xVal)
            {
                FlushToLine();
                xVal = newX;
                beginY = minY = maxY = lastY = y;
            }
            else
            {
                if (y > maxY) maxY = y;
                if (y < minY) minY = y;
                lastY = y;
            }
        }
    }
}
