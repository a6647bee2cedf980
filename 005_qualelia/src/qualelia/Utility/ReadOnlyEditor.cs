/*
 * A property editor that shows no edit button and paints no value preview, so the property cannot
 * be changed through it.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Design;

namespace qualelia.Utility
{
	public class ReadOnlyEditor : System.Drawing.Design.UITypeEditor
    {
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.None;
		}

        /// <summary>
        /// Returns the incoming value unchanged, so any call leaves the property as it was.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            return value;
        }

        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            return false;
        }
	}
}
