/*
 * Converts a ColorBlend to a flat "position;colour;" string and parses such strings back, with
 * invariant-culture numbers and colours as eight hex digits.
 */
using System;
using System.Globalization;
using System.Text;
using System.Drawing;
using System.Drawing.Drawing2D;
using qualelia.Logging;

namespace qualelia.Utility
{
  class ColorBlendConverter
  {
    private static NumberFormatInfo ni = CultureInfo.InvariantCulture.NumberFormat;

    public static string ConvertToString(ColorBlend blend)
    {
      StringBuilder sb = new StringBuilder();
      for(int i = 0; i < blend.Positions.Length; ++i)
      {
        Color curColor = blend.Colors[i];

        // Example: positions 0 and 1 with red and blue give "0;FFFF0000;1;FF0000FF;", including a
        // trailing semicolon.
        sb.AppendFormat("{0};{1};",
          blend.Positions[i].ToString(ni),
          curColor.ToArgb().ToString("X8")); //create hex strings of colors
      }
      
      return sb.ToString();
    }

    public static ColorBlend ConvertFromString(string s)
    {
      //if no convert possible, return empty ColorBlend, same karma as in Resources.Designer.cs
      if(s == string.Empty)
        return new ColorBlend();
      string[] values = s.Split(';');
      // The trailing semicolon produces one extra empty element, which integer division drops: 5
      // parts give 2 entries.
      int resultCount = values.Length / 2;
      ColorBlend result = new ColorBlend(resultCount);
      for(int i = 0; i < resultCount; ++i)
      {
        float pos = float.Parse(values[i * 2], ni);
        // Positions above 1 are read as thousandths, so "500" becomes 0.5.
        if (pos>1.0f)
        {
          pos = pos/1000;
        }

        // Eight hex digits can exceed int.MaxValue; HexNumber parsing maps "FFFF0000" to a
        // negative int, which FromArgb accepts.
        int colVal = int.Parse(values[i * 2 + 1], NumberStyles.HexNumber);
        Color col = Color.FromArgb(colVal);

        result.Positions[i] = pos;
        result.Colors[i] = col;
      }

      return result;
    }
  }
}
