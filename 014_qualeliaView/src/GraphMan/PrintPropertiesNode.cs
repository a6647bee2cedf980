/*
 * Exposes print color settings as a preferences node whose editor control is created on first
 * request and whose edits are written back on save. The PrintColorControl built by
 * PreferencesControl is cached in ctrl; SaveDatasource relies on that cache, so it does nothing
 * until the control has been requested.
 */
using qualelia.View.Utility;
using System.Drawing;
using System.Windows.Forms;

namespace qualelia.View.GraphMan
{
    class PrintPropertiesNode : qualelia.View.Common.ViewPropertiesNode
    {
        public PrintPropertiesNode(string name, Image image, PrefPrint printSettings)
            : base(name, image, typeof(PrintColorControl), printSettings, "")
        {
        }

        public override Control PreferencesControl
        {
            get
            {
                // The control is built and loaded once, and every later call returns the same
                // cached instance.
                if (ctrl == null)
                {
                    // The previous cursor is restored in the finally block, even if building or
                    // loading the control throws.
                    Cursor cur = Cursor.Current;
                    Cursor.Current = Cursors.WaitCursor;
                    try
                    {
                        PrintColorControl ccp = new PrintColorControl(dataSource as PrintColorSettings);
                        ccp.LoadProperties();
                        ctrl = ccp;
                    }
                    finally
                    {
                        Cursor.Current = cur;
                    }
                }
                return ctrl;
            }
        }
        public override void SaveDatasource(bool bApplyToPreferences)
        {
            // If the control was never shown, there are no edits to save.
            if (ctrl == null)
                return;

            ((PrintColorControl)ctrl).SaveProperties();
            // Preferences.Print gets a clone of the data source, not the node's own object.
            if (bApplyToPreferences)
                Preferences.Print = ((PrefPrint) dataSource).Clone();
        }
        
    }
}
