using System.Windows.Forms;

namespace qualelia.View.Utility
{
    public static class FormHelper
    {
        /// <summary>
        /// The window to own dialogs opened from control: its form, else its top-level control.
        /// </summary>
        public static IWin32Window FindForm(Control control)
        {
            if (control == null)
                return null;
            Form form = control.FindForm();
            if (form != null)
                return form;
            return control.TopLevelControl ?? control;
        }
    }
}
