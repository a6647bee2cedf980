/*
 * Holds a gauge visual style as an index plus a print background color. ApplyTo loads the built-in
 * template for the index into a gauge container, and Clone copies both fields so that an edited
 * style stays separate from the view's own.
 */
using System;
using System.Drawing;
using System.IO;
using Dundas.Gauges.WinControl;

namespace qualelia.Views.Gauges
{
    class GaugeStyle
    {
        /// <summary>
        /// 0 by default; ApplyTo maps 2 to 9 to named templates and any other value to the Modern
        /// one.
        /// </summary>
        private int index;

        /// <summary>
        /// White by default; GaugePanel.Print paints the background with it.
        /// </summary>
        public Color PrintBack;

        public GaugeStyle()
        {
            this.index = 0;
            this.PrintBack = Color.White;
        }

        public int Index
        {
            get
            {
                return index;
            }
            set
            {
                index = value;
            }
        }

        public GaugeStyle Clone()
        {
            GaugeStyle newStyle = new GaugeStyle();

            newStyle.PrintBack = this.PrintBack;
            newStyle.index = this.index;

            return newStyle;
        }

        /// <summary>
        /// Loads template-only XML into the container, so gauge values are not part of what is
        /// loaded.
        /// </summary>
        public void ApplyTo(GaugeContainer gc)
        {
            GaugeSerializer ser = gc.Serializer;
            ser.Format = SerializationFormat.Xml;
            ser.Content = SerializationContent.Template;
            ser.TemplateMode = true;

            string buffer = "";
            // Index 0, 1 and anything outside 2 to 9 fall through to StyleModern; for example,
            // index 5 loads StylePaleBlue.
            if (index == 2)
                buffer = Properties.Resources.StyleGray;
            else if (index == 3)
                buffer = Properties.Resources.StyleGolden;
            else if (index == 4)
                buffer = Properties.Resources.StyleBlue;
            else if (index == 5)
                buffer = Properties.Resources.StylePaleBlue;
            else if (index == 6)
                buffer = Properties.Resources.StyleSteelBlue;
            else if (index == 7)
                buffer = Properties.Resources.StyleDark;
            else if (index == 8)
                buffer = Properties.Resources.StyleBlackOnWhite;
            else if (index == 9)
                buffer = Properties.Resources.StyleWhiteOnBlack;
            else
                buffer = Properties.Resources.StyleModern;

            ser.Load(new StringReader(buffer));
        }
    }
}
