/*
 * Collects axis-aligned rectangles grouped by color and, after FinishAdd, exposes them per color
 * as native RECT arrays for GDI and, when needed, as Rectangle arrays for Graphics. Add normalizes
 * corner order and swaps axes for vertical layout, so painters pass base and value pixels in
 * either order. FinishAdd must run once before Count or any getter.
 */
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using qualelia.FFT.Managed;

namespace qualelia.View.FFT
{
    internal class ColorRectSet
    {
        private int capacity;
        private bool horAlign;
        private Dictionary<Color, List<RECT>> calcDict;

        private Color[] colors;
        private RECT[][] gdiRects;
        private Rectangle[][] plusRects;

        public ColorRectSet(int capacity, Alignment align)
        {
            this.capacity = capacity;
            this.horAlign = align == Alignment.Horizontal;
            this.calcDict = new Dictionary<Color, List<RECT>>();
        }

        /// <summary>
        /// Sorts the corners so that x1 &lt;= x2 and y1 &lt;= y2, then maps the base axis to y for
        /// vertical alignment. Example: Add(10, 80, 12, 20) gives RECT(10,20,12,80) horizontally
        /// and RECT(20,10,80,12) vertically.
        /// </summary>
        public void Add(int x1, int y1, int x2, int y2, Color color)
        {
            int swap;
            if (x1 > x2)
            {
                swap = x1;
                x1 = x2;
                x2 = swap;
            }
            if (y1 > y2)
            {
                swap = y1;
                y1 = y2;
                y2 = swap;
            }

            RECT rect = horAlign ? new RECT(x1, y1, x2, y2) : new RECT(y1, x1, y2, x2);

            if (calcDict.ContainsKey(color))
            {
                calcDict[color].Add(rect);
            }
            else
            {
                // capacity is only the initial size of each new per-color list.
                List<RECT> list = new List<RECT>(capacity);
                calcDict.Add(color, list);
                list.Add(rect);
            }
        }

        /// <summary>
        /// Rectangle copies are made only when transparent or printing; otherwise each color gets
        /// an empty array, so GetRectangles returns nothing. While printing, any copy with zero
        /// width or height is raised to 1; LinePainter passes x1 equal to x2 for each of its lines.
        /// </summary>
        public void FinishAdd(bool transparant, bool printing)
        {
            colors = new Color[calcDict.Keys.Count];
            gdiRects = new RECT[colors.Length][];
            plusRects = new Rectangle[colors.Length][];

            int i = 0;
            foreach (KeyValuePair<Color, List<RECT>> pair in this.calcDict)
            {
                colors[i] = pair.Key;
                gdiRects[i] = pair.Value.ToArray();
                if (transparant || printing)
                    plusRects[i] = RECT.CopyFrom(gdiRects[i]);
                else
                    plusRects[i] = new Rectangle[0];

                if (printing)
                {
                    Rectangle actThin;
                    for (int index = 0; index < plusRects[i].Length; index++)
                    {
                        actThin = plusRects[i][index];
                        if (actThin.Width == 0)
                            actThin.Width = 1;
                        if (actThin.Height == 0)
                            actThin.Height = 1;
                        plusRects[i][index] = actThin;
                    }
                }
                i++;
            }
            this.calcDict.Clear();
        }

        /// <summary>
        /// Valid only after FinishAdd; before that, colors is null.
        /// </summary>
        public int Count
        {
            get { return colors.Length; }
        }

        public Color GetColor(int index)
        {
            return colors[index];
        }

        public RECT[] GetRects(int index)
        {
            return gdiRects[index];
        }

        public Rectangle[] GetRectangles(int index)
        {
            return plusRects[index];
        }

        /// <summary>
        /// Lists the Rectangle copies as [x,y,width,height], one per line; the result is empty when
        /// no copies were built.
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            foreach (Rectangle[] rects in plusRects)
                foreach (Rectangle rect in rects)
                {
                    builder.Append("[" + rect.X);
                    builder.Append("," + rect.Y);
                    builder.Append("," + rect.Width);
                    builder.AppendLine("," + rect.Height + "]");
                }
            return builder.ToString();
        }
    }
}
