/*
 * Holds the metadata of one expression function or operator: precedence, name, allowed argument
 * count, kind and result type, with localized prototype and description text. The text is read
 * once from resources at construction, while the help image is only loaded on the first read of
 * HelpImage and then cached.
 */
using System;
using System.Text;
using System.Resources;
using qualelia.Expressions.Plugin;

using qualelia.Utility;

namespace qualelia.Expressions.Functions
{
  public class FunctionInfo
  {
    public int Precedence;
    public string Name;
    public string LowerName;
    public int MinArguments;
    public int MaxArguments;
    public FunctionType type;

		public qualelia.Expressions.Plugin.ResultTypeEnum ResultType;
    
    public string Prototype;
    public string Description;
    private string helpImageName;
    private System.Drawing.Image helpImage;

    /// <summary>
    /// Fixes both argument bounds at 2, so MinArguments and MaxArguments are both 2.
    /// </summary>
    public FunctionInfo(int pr, string n, FunctionType fType, qualelia.Expressions.Plugin.ResultTypeEnum resType, string resId)
      : this(pr, n, 2, 2, fType, resType, resId)
    {
    }

    /// <summary>
    /// Uses the default precedence of 8.
    /// </summary>
    public FunctionInfo(string n, int minA, int maxA, FunctionType fType, qualelia.Expressions.Plugin.ResultTypeEnum resType, string resId)
      : this(8, n, minA, maxA, fType, resType, resId)
    {
    }

    public FunctionInfo(int pr, string n, int minA, int maxA, FunctionType fType, qualelia.Expressions.Plugin.ResultTypeEnum resType, string resId)
    {
      Precedence = pr;
      Name = n;
      LowerName = n.ToLower();
      MinArguments = minA;
      MaxArguments = maxA;
      type = fType;
      ResultType = resType;
      helpImage = null;
      helpImageName = null;
			// An empty resource id leaves Prototype and Description empty and no help image name.
			if (resId != "")
      {
        Prototype = Localizer.GetString(resId + ".Prototype");
        Description = Localizer.GetString(resId + ".Description");
        if (Localizer.IsBitmapAvailable(resId + ".png"))
          helpImageName = resId + ".png";
      }
      else
      {
        Prototype = "";
        Description = "";
      }
    }

    public System.Drawing.Image HelpImage
    {
      get
      {
        // A null name means no bitmap was found at construction, so no load is tried.
        if (helpImageName == null)
          return null;
        if (helpImage == null)
          helpImage = Localizer.GetBitmap(helpImageName);
        return helpImage;
      }
    }
  }
}
