// Stand-in for Crownwood.DotNetMagic.Common: VisualStyle and ColorDetails (the base colours of a visual style),
// as used by 014 CustomSplitContainer.
using System.Drawing;

namespace Crownwood.DotNetMagic.Common
{
    public enum VisualStyle { Plain, IDE2005, Office2003, Office2007Blue, Office2007Silver, Office2007Black }

    /// <summary>Base colours derived from the system colours for the chosen style.</summary>
    public class ColorDetails
    {
        public VisualStyle Style { get; set; } = VisualStyle.Plain;

        public Color BaseColor
        {
            get { return Style == VisualStyle.Plain ? SystemColors.Control : ControlPaint.Light(SystemColors.Control); }
        }

        public Color DarkBaseColor
        {
            get
            {
                switch (Style)
                {
                    case VisualStyle.IDE2005: return ControlPaint.Dark(SystemColors.Control, 0.1f);
                    case VisualStyle.Office2003: return SystemColors.ControlDark;
                    default: return ControlPaint.Dark(SystemColors.Control);
                }
            }
        }

        private static class ControlPaint
        {
            public static Color Light(Color c) { return System.Windows.Forms.ControlPaint.Light(c); }
            public static Color Dark(Color c) { return System.Windows.Forms.ControlPaint.Dark(c); }
            public static Color Dark(Color c, float f) { return System.Windows.Forms.ControlPaint.Dark(c, f); }
        }
    }
}
