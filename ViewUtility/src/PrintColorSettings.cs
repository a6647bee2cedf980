using System.Collections.Generic;
using qualelia.Client.View;

namespace qualelia.View.Utility
{
    /// <summary>
    /// Base of a view's print colours. defaults is true when the settings are the plug-in's
    /// defaults (kept in the registry) rather than a view instance's.
    /// </summary>
    public class PrintColorSettings
    {
        protected List<PrintColor> printColors;
        protected bool defaults;
        protected bool allowTransparent;

        public PrintColorSettings()
        {
            printColors = new List<PrintColor>();
        }

        public List<PrintColor> PrintColors
        {
            get { return printColors; }
        }

        public bool Defaults
        {
            get { return defaults; }
        }

        public bool AllowTransparent
        {
            get { return allowTransparent; }
            set { allowTransparent = value; }
        }

        public virtual bool SupportTransparency
        {
            get { return false; }
        }

        public virtual void SaveToRegistry()
        {
        }
    }
}
