/*
 * Makes a ColorBlend serializable by storing its positions and colors as two arrays under fixed
 * keys.
 */
using System;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization;

namespace qualelia.View.GraphMan.Utility
{
    [Serializable()]
    class SerializableColorBlend : ISerializable
    {
        public ColorBlend Blend;

        public SerializableColorBlend()
        {
            Blend = new ColorBlend();
        }

        #region ISerializable Members

        /// <summary>
        /// Called by the formatter when deserializing; it rebuilds the blend from the two arrays
        /// stored by GetObjectData.
        /// </summary>
        private SerializableColorBlend(SerializationInfo info, StreamingContext context)
        {
            float[] positions = (float[])info.GetValue("Positions", typeof(float[]));
            System.Drawing.Color[] values = (System.Drawing.Color[])info.GetValue("Colors", typeof(System.Drawing.Color[]));
            // The blend is sized from the positions array, and both arrays are then replaced with
            // the stored ones.
            Blend = new ColorBlend(positions.Length);
            Blend.Positions = positions;
            Blend.Colors = values;
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // These key names must match the ones read in the deserializing constructor.
            info.AddValue("Positions", Blend.Positions);
            info.AddValue("Colors", Blend.Colors);
        }

        #endregion
    }
}
