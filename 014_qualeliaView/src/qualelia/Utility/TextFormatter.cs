/*
 * Formats floats compactly: very large or very small values use exponent notation with trailing
 * mantissa zeros removed, and other values use fixed notation rounded by magnitude, with trailing
 * zeros and a trailing separator removed.
 */
using System;
using System.Globalization;
using System.Threading;

namespace qualelia.Utility
{
  class TextFormatter
  {
    /// <summary>
    /// Captured once when the type is first used, so later changes to the thread culture are not
    /// seen.
    /// </summary>
    private static NumberFormatInfo ni =
      Thread.CurrentThread.CurrentCulture.NumberFormat;

    public static string AutoFormat(float val)
    {
      float absval = Math.Abs(val);
      // Zero and values below 1e-35 fall through to fixed notation, which yields "0".
      if ((absval < 0.0001 && absval >= 1e-35) || absval >= 100000)
      {
        //for special big and small numbers use either E notation or a precomputed number
        string ret = val.ToString("e5");
        int ee = ret.IndexOf("e");
        int ecopy = ee;
        if (ecopy >= 0)
        {
          //get rid of silly zeros
          for (; ecopy > 0 && ret[ecopy - 1] == '0'; --ecopy) { }
          // Example: 200000 gives "2.00000e+005", then "2.", then "2e+005".
          if (ecopy > 0 && ret[ecopy - 1] == ni.NumberDecimalSeparator[0]) --ecopy;
          if (ecopy > 0)
            ret = ret.Substring(0, ecopy) + ret.Substring(ee, ret.Length - ee);
          else 
            ret = ret.Substring(ee, ret.Length - ee);
        }
        return ret;
      }
      else
      { //for "normal" numbers use smart rounding - round to [8,2] digits. depending on the magnitude of the val
        // Example: 12.3456789 has Log10 of about 1.09, so 7 decimals are kept; 1000 gets 5
        // decimals, "1000.00000" is trimmed to "1000".
        int digits = absval <1? 8 : Math.Max(0, 8 - (int)Math.Log10(absval)); //Log10(1)=0  Log10(10)=1  Log10(100)=2 Log10(101)!=2
        //Log10(99)=2, Log10(0.99)=-1 etc. => backwards compability with abs(val)<1 rounding!!! 
        string ret = val.ToString("f" + digits.ToString());
        //remove trailing '0' or '.'
        int nonZEnd = ret.Length;
        for (; nonZEnd > 0 && ret[nonZEnd - 1] == '0'; --nonZEnd) { }
        if (nonZEnd > 0 && ret[nonZEnd - 1] == ni.NumberDecimalSeparator[0]) --nonZEnd;
        if (nonZEnd > 0)
          ret = ret.Substring(0, nonZEnd);
        return ret;
      }
    }

    public static string RemoveZeros(string str)
    {
      int ee = str.IndexOf("e");
      if (ee >= 0)
      {
        int lastNonZer = ee+1;
        // Assumes a sign follows 'e'. Example: "1.5e+005" stops before '5', so two zeros are
        // removed, giving "1.5e+5"; "2e+000" is all zeros and returns "2".
        for (; lastNonZer < str.Length - 1 && str[lastNonZer+1] == '0'; ++lastNonZer) { }
        if (lastNonZer == str.Length - 1)
          return str.Substring(0,ee);
        else if (lastNonZer > ee + 1)
          return str.Remove(ee+2, lastNonZer - ee-1);
      }
      return str;
    }


  }
}
