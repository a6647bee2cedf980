/*
 * Drop-down editor for the time class that paints no preview. CloseEditor, shaped as an event
 * handler, closes the drop-down through the stored editor service. The paired converter adds
 * nothing to the TypeConverter base.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace qualelia.IoConfiguration
{
    public class CHPCiTimeClassEditor : UITypeEditor
    {
        protected IWindowsFormsEditorService edSvc;

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            return false;
        }

        #region CloseEditor Handler

        protected void CloseEditor(object send, EventArgs ea)
        {
            edSvc.CloseDropDown();
        }

        #endregion
    }
}

public class HPCiTimeClassConverter : TypeConverter
{
    public HPCiTimeClassConverter()
    {
    }
}
