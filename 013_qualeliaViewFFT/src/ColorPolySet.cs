/*
 * Builds polygons point by point, groups them by color, and after FinishAdd exposes each color's
 * polygons as native POINT arrays and, if requested, as System.Drawing Point arrays. Each polygon
 * needs StartPoly, any number of Add calls and then ClosePoly; curColor and curPoly carry the
 * polygon under construction between those calls. FinishAdd must run once before Count or any
 * getter. With vertical alignment, every point has its x and y swapped.
 */
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using qualelia.FFT.Managed;

namespace qualelia.View.FFT
{
    internal class ColorPolySet
    {
        private int capacity;
        private bool horAlign;
        /// <summary>
        /// Staging map from color to closed polygons; FinishAdd empties it.
        /// </summary>
        private Dictionary<Color, List<POINT[]>> calcDict;
        private Color curColor;
        private List<POINT> curPoly;

        private Color[] colors;
        private POINT[][][] gdiPolys;
        private Point[][][] plusPolys;

        public ColorPolySet(int capacity, Alignment align)
        {
            this.capacity = capacity;
            this.horAlign = align == Alignment.Horizontal;
            this.calcDict = new Dictionary<Color, List<POINT[]>>();
        }

        public void StartPoly(int pxX, int pxY, Color color)
        {
            this.curColor = color;
            // Starting a polygon replaces curPoly, so a polygon that was never closed is
            // discarded.
            this.curPoly = new List<POINT>(capacity);
            this.curPoly.Add(horAlign ? new POINT(pxX, pxY) : new POINT(pxY, pxX));
        }

        public void Add(int pxX, int pxY)
        {
            this.curPoly.Add(horAlign ? new POINT(pxX, pxY) : new POINT(pxY, pxX));
        }

        public void ClosePoly(int pxX, int pxY)
        {
            this.curPoly.Add(horAlign ? new POINT(pxX, pxY) : new POINT(pxY, pxX));

            // A polygon is stored only when ClosePoly runs, as an array copy of the points
            // collected so far.
            if (calcDict.ContainsKey(curColor))
            {
                calcDict[curColor].Add(curPoly.ToArray());
            }
            else
            {
                List<POINT[]> list = new List<POINT[]>();
                calcDict.Add(curColor, list);
                list.Add(curPoly.ToArray());
            }
        }

        /// <summary>
        /// Color order follows the dictionary's enumeration order. Point copies are made only when
        /// calcPlus is set; otherwise each color gets an empty array, so GetPolygons and ToString
        /// see no points.
        /// </summary>
        public void FinishAdd(bool calcPlus)
        {
            colors = new Color[calcDict.Keys.Count];
            gdiPolys = new POINT[colors.Length][][];
            plusPolys = new Point[colors.Length][][];

            int i = 0;
            foreach (KeyValuePair<Color, List<POINT[]>> pair in this.calcDict)
            {
                colors[i] = pair.Key;
                gdiPolys[i] = pair.Value.ToArray();
                if (calcPlus)
                {
                    plusPolys[i] = new Point[gdiPolys[i].Length][];
                    for (int j = 0; j < gdiPolys[i].Length; j++)
                        plusPolys[i][j] = POINT.CopyFrom(gdiPolys[i][j]);
                }
                else
                    plusPolys[i] = new Point[0][];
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

        public POINT[][] GetPolys(int index)
        {
            return gdiPolys[index];
        }

        public Point[][] GetPolygons(int index)
        {
            return plusPolys[index];
        }

        /// <summary>
        /// Prints the Point copies: one "[poly]" header per color group and one line of [x,y] pairs
        /// per polygon.
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            foreach (Point[][] polys in plusPolys)
            {
                builder.AppendLine("[poly]");
                foreach (Point[] poly in polys)
                {
                    foreach (Point point in poly)
                    {
                        builder.Append("[" + point.X);
                        builder.Append("," + point.Y + "]");
                    }
                    builder.AppendLine();
                }
            }
            return builder.ToString();
        }
    }
}
