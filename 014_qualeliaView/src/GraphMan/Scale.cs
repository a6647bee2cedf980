using System;
using System.Xml;
using qualelia.Client.Data;
using M=System.Math;

namespace qualelia.View.GraphMan
{
    /// <summary>
    /// Provides scale divisions for an axis
    /// </summary>
    [Serializable]
    public abstract class Scale
    {
        /// <summary>
        /// Reversed scale
        /// </summary>
        public bool bReverse = false;

        /// <summary>
        /// Check whether current scale is equal to a scale
        /// </summary>
        /// <param name="scale"></param>
        /// <returns></returns>
        public abstract bool IsEqualRange(Scale scale);

        /// <summary>
        /// Create divisions
        /// </summary>
        /// <param name="axis"></param>
        /// <param name="pixelRange"></param>
        /// <param name="iStart">Start 'logical value' to use in displaying the first scale text</param>
        /// <param name="tickPercentage"></param>
        /// <returns></returns>
        public abstract Division[] CreateDivisions(Axis axis, int pixelRange, out int iStart, out double tickPercentage);

        /// <summary>
        /// Drag a scale over a delta [-pixelRange, pixelRange]
        /// Returns true if range is still valid after drag operation, false otherwise
        /// </summary>
        /// <param name="delta"></param>
        /// <param name="pixelRange"></param>
        public abstract bool Drag(int delta, int pixelRange);

        /// <summary>
        /// Zoom a scale with a delta [-1,1] (sign used ONLY)
        /// </summary>
        /// <param name="delta"></param>
        public abstract void Zoom(double delta);

        /// <summary>
        /// Zoom a scale from a value to a value
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns>Child of Scale: either a IntScale or a DoubleScale</returns>
        public abstract Scale Zoom(double from, double to);

        /// <summary>
        /// Clone a scale
        /// </summary>
        /// <returns></returns>
        public abstract Scale Clone();

        /// <summary>
        /// Gets the first value (scaled)
        /// </summary>
        public abstract double X { get; }

        /// <summary>
        /// Gets the last value (scaled)
        /// </summary>
        public abstract double Y { get; }

        /// <summary>
        /// Save this scale to xml
        /// </summary>
        /// <param name="xmlOut"></param>
        public abstract void SaveToXml(XmlTextWriter xmlOut);

        /// <summary>
        /// Format a scaled number
        /// </summary>
        /// <param name="value">Value</param>
        /// <param name="extraPrecision">Extra precision to display next to minimum precision (=Y - X)</param>
        /// <returns></returns>
        public virtual string FormatValue(double value, int extraPrecision)
        {
            return value.ToString("f" + extraPrecision.ToString());
        }

        /// <summary>
        /// Represents a division used in scaling
        /// </summary>
        public class Division
        {
            /// <summary>
            /// position: absolute pixel position relative to bStart+0 (NOT zero-based pixel position)
            /// </summary>
            public int Pos;

            /// <summary>
            /// Text to print
            /// </summary>
            public string Text;

            /// <summary>
            /// Is this a Minor division
            /// (so no text, but a smaller line)
            /// </summary>
            public bool Minor;

            /// <summary>
            /// Create division
            /// </summary>
            /// <param name="pos"></param>
            /// <param name="text"></param>
            public Division(int pos, string text)
            {
                Pos = pos; Text = text; Minor = false;
            }

            /// <summary>
            /// Create division
            /// </summary>
            /// <param name="pos"></param>
            /// <param name="text"></param>
            /// <param name="minor">Minor tick</param>
            public Division(int pos, string text, bool minor)
            {
                Pos = pos; Text = text; Minor = minor;
            }
        }
    }
}
