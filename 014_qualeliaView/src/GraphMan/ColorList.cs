/*
 * Maps a value onto a color gradient of ARGB integers, either as equal-width bands, as evenly
 * spaced stops blended linearly, or as stops at explicit positions. Colors and Positions are
 * parallel lists that the position path of GetColor indexes alike, so loading keeps their counts
 * equal. SaveToStrings and LoadFromStrings round-trip both lists as semicolon-separated text,
 * falling back to the ten default colors on empty or unparsable input.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Globalization;

using qualelia.Utility;

namespace qualelia.View.GraphMan
{
    [Serializable]
    public class ColorList
    {   
        //using negative to get right alpha value (0xffrrggbb is negative)
        public List<int> Colors;
        public List<float> Positions;
        public bool UseIntermediateColors;
        public bool UsePositions;
        public ColorList()
        {
            Colors = new List<int>(10);
            Positions = new List<float>(10);
            SetDefaults();
        }

        public ColorList(ColorList org)
        {
            Colors = new List<int>(org.Colors);
            Positions = new List<float>(org.Positions);
            UseIntermediateColors = org.UseIntermediateColors;
            UsePositions = org.UsePositions;
        }

        public void SetDefaults()
        {
            Colors.Clear();
            Colors.AddRange(new int[] {
                ColorTranslator.FromHtml("#000000").ToArgb(),
				ColorTranslator.FromHtml("#C000C0").ToArgb(),
                ColorTranslator.FromHtml("#000080").ToArgb(),
				ColorTranslator.FromHtml("#0000FF").ToArgb(),
				ColorTranslator.FromHtml("#00C000").ToArgb(),
				ColorTranslator.FromHtml("#FF0000").ToArgb(),
                ColorTranslator.FromHtml("#FF5C00").ToArgb(),
				ColorTranslator.FromHtml("#FFC000").ToArgb(),
				ColorTranslator.FromHtml("#FFFF00").ToArgb(),
				ColorTranslator.FromHtml("#FFFFC0").ToArgb()
            });

            // Ten colors over 0 to 100 give stops at 0, 11.11, 22.22 and so on up to 100.
            CreateDefaultPositions(0, 100);
        }

        void CreateDefaultPositions(double min, double max)
        {
            this.Positions.Clear();
            // There are Count - 1 gaps between Count stops; LoadFromStrings pads to two colors
            // before calling this so the divisor is nonzero.
            double step = (max - min) / (Colors.Count - 1);
            for ( int i = 0; i < Colors.Count; i++)
            {
                this.Positions.Add( (float)(min + i * step));
            }
        }

        /// <summary>
        /// Returns the color for the specified percentage.
        /// </summary>
        /// <param name="percentage">A number between 0 and 1, indicating the percentage
        /// of the channel value range on which the retrieved color is based on.</param>
        /// <returns></returns>
        public int GetColor(double percentage)
        {
            if (!UsePositions)
            {
                if (UseIntermediateColors) //intermediate colors
                {
                    if (percentage >= 1)
                        return Colors[Colors.Count - 1];
                    else if (percentage <= 0)
                        return Colors[0];

                    //intermediate colors
                    double floatindex = (percentage * (Colors.Count - 1));
                    // Example with the defaults and percentage 0.5: floatindex 4.5, index 4,
                    // fraction 128, so #00C000 and #FF0000 blend halfway to green 0x6000 and red
                    // 0x7F0000, giving 0xFF7F6000.
                    int index = (int)(floatindex);
                    int c1 = Colors[index];
                    int c2 = Colors[index + 1];
                    int fraction = (int)((floatindex - index) * 256);
                    int c1_blue = c1 & 0x000000FF;
                    int c2_blue = c2 & 0x000000FF;
                    int blue = c1_blue + (((c2_blue - c1_blue) * fraction) / 256);
                    // Each channel is blended inside its own bit field; the mask drops low bits
                    // the division leaves below the field, such as red 0x7F8000 becoming 0x7F0000.
                    blue &= 0x000000FF;
                    int c1_green = c1 & 0x0000FF00;
                    int c2_green = c2 & 0x0000FF00;
                    int green = c1_green + (((c2_green - c1_green) * fraction) / 256);
                    green &= 0x0000FF00;
                    int c1_red = c1 & 0x00FF0000;
                    int c2_red = c2 & 0x00FF0000;
                    int red = c1_red + (((c2_red - c1_red) * fraction) / 256);
                    red &= 0x00FF0000;
                    return unchecked((int)0xff000000) | red | green | blue;
                }
                else
                {
                    // Each color owns a band of width 1/Count, so 0.5 with ten colors selects
                    // Colors[5]; the clamp covers values outside 0 to 1.
                    int index = (int)(percentage * Colors.Count);
                    if (index < 0) index = 0;
                    else if (index >= Colors.Count) index = Colors.Count - 1;
                    return Colors[index];
                }
            }
            else
            {
                // Percentage is compared in the units of Positions, 0 to 100 after SetDefaults;
                // values at or past either end take the end colors.
                if (percentage <= Positions[0])
                    return Colors[0];
                else if (percentage >= Positions[Positions.Count - 1])
                    return Colors[Colors.Count - 1];

                //intermediate colors 
                int index = Positions.FindIndex(p => percentage < p) -1;

                // FindIndex gives the first stop above percentage, so index is the stop below it,
                // and the end checks guarantee a match; with the default stops, 50 finds 55.56 at
                // 5, so index is 4.
                if (!UseIntermediateColors)
                    return Colors[index];
                

                // Here (50 - 44.44) / 11.11 = 0.5, scaled to 128, then blended as in the evenly
                // spaced path.
                float fraction = (float)((percentage - Positions[index]) / (Positions[index + 1] - Positions[index]));
                int c1 = Colors[index];
                int c2 = Colors[index + 1];
                int fracC = (int)(fraction * 256);
                int c1_blue = c1 & 0x000000FF;
                int c2_blue = c2 & 0x000000FF;
                int blue = c1_blue + (((c2_blue - c1_blue) * fracC) / 256);
                blue &= 0x000000FF;
                int c1_green = c1 & 0x0000FF00;
                int c2_green = c2 & 0x0000FF00;
                int green = c1_green + (((c2_green - c1_green) * fracC) / 256);
                green &= 0x0000FF00;
                int c1_red = c1 & 0x00FF0000;
                int c2_red = c2 & 0x00FF0000;
                int red = c1_red + (((c2_red - c1_red) * fracC) / 256);
                red &= 0x00FF0000;
                return unchecked((int)0xff000000) | red | green | blue;
            }
        }

        /// <summary>
        /// Colors are written as eight hex digits, so opaque black appears as FF000000; positions
        /// use the invariant culture. Both lists must be non-empty.
        /// </summary>
        public void SaveToStrings(out string colorString, out string posString)
        {
            StringBuilder builder = new StringBuilder();
            
            //color string
            builder.Append(Colors[0].ToString("X8"));

            for (int i = 1; i < Colors.Count; i++)
                builder.Append(";" + Colors[i].ToString("X8"));
            colorString = builder.ToString();

            //position string
            IFormatProvider provider = System.Globalization.CultureInfo.InvariantCulture;
            builder = new StringBuilder();
            builder.Append(Positions[0].ToString(provider));
            for (int i = 1; i < Positions.Count; i++)
                builder.Append(";" + Positions[i].ToString(provider));
            posString = builder.ToString();
        }

        public void LoadFromStrings(string colorString, string posString, double min, double max)
        {
            Colors.Clear();
            Positions.Clear();
            try
            {
                if (string.IsNullOrEmpty(colorString))
                {
                    SetDefaults();
                    return;
                }
                
                //color string
                string[] array = colorString.Split(new char[] { ';' });
                // HexNumber parsing of eight digits returns the same negative int that was
                // written, keeping alpha.
                foreach (string s in array)
                    Colors.Add(int.Parse(s, NumberStyles.HexNumber));

                while (Colors.Count < 2)
                    Colors.Add(Color.Black.ToArgb());

                if (!string.IsNullOrEmpty(posString))
                {
                    IFormatProvider provider = System.Globalization.CultureInfo.InvariantCulture;
                    //positions string
                    array = posString.Split(new char[] { ';' });
                    foreach (string s in array)
                        Positions.Add(float.Parse(s, provider));
                }
                // Missing or mismatched positions are replaced by even spacing over min to max,
                // since GetColor indexes both lists alike.
                if (Positions.Count != Colors.Count)
                {
                    CreateDefaultPositions(min, max);
                }
            }
            catch (Exception)
            {
                // Any parse failure discards partly loaded entries and restores the defaults over
                // 0 to 100, ignoring min and max.
                SetDefaults();
            }
        }

        public ColorList Clone()
        {
            return (ColorList)CloneHelper.Clone(this);
        }

        /// <summary>
        /// Max and Min are the range ends only while Positions is ascending.
        /// </summary>
        public float Max
        {
            get
            {
                return Positions[Positions.Count - 1];
            }
        }

        public float Min
        {
            get
            {
                return Positions[0];
            }
        }


        public void UpdateRange(float min, float max)
        {
            // newStep and shift are computed before the loop because the loop overwrites the stops
            // that Min and Max read; moving 0..100 to 10..20 gives newStep 0.1 and shift 10, so 50
            // becomes 15.
            double newStep = (max - min) / (this.Max - this.Min);
            double shift = min - this.Min * newStep;

            for (int i = 0; i < Positions.Count; i++)
            {
                Positions[i] = (float)(Positions[i] * newStep + shift);
            }
        }
    }
}
