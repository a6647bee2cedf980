using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace qualelia.IoConfiguration
{
    public class FM458CpuNameEditor : UITypeEditor
    {
        static public string[] Cpus = new string[0];
        protected IWindowsFormsEditorService edSvc;

        /// <summary>
        /// Indicates what type of editor this service should launch
        /// </summary>
        /// <param name="context">Description of a context.</param>
        /// <returns>Returns what type of editor this service should launch</returns>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        /// <summary>
        /// Launches an editor if one is available
        /// </summary>
        /// <param name="context">Describes a context.</param>
        /// <param name="provider">Provides a service.</param>
        /// <param name="value">Object to edit.</param>
        /// <returns>The selected CPU name</returns>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            ListBox editor = null;
            bool validItems;

            if (context != null && context.PropertyDescriptor != null && context.PropertyDescriptor.IsReadOnly)
                return value;
            if (provider != null)
            {
                edSvc = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
                if (edSvc != null)
                {
                    editor = new ListBox();
                    editor.BorderStyle = BorderStyle.None;

                    validItems = false;
                    if (Cpus != null && Cpus.Length > 0)
                    {
                        editor.Items.AddRange(Cpus);
                        validItems = true;
                    }
                    else
                        editor.Items.Add(Localizer.GetString("NoAddressbookLoaded"));

                    ListBoxHelper.AdjustHeight(editor);

                    editor.SelectedValueChanged += new EventHandler(_edguiOnClicked);
                    edSvc.DropDownControl(editor);

                    if (validItems)
                    {
                        if (editor.SelectedItem != null)
                            value = Convert.ToString(editor.SelectedItem);
                    }
                    else
                        value = string.Empty;
                    editor.Dispose();
                }
            }
            return value;
        }

        /// <summary>
        /// Indicates whether this editor supports painting a representation of an object's value.
        /// </summary>
        /// <param name="context">Describes a context.</param>
        /// <returns>true if PaintValue is implemented, false otherwise</returns>
        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            return false;
        }

        /// <summary>
        /// Handles the OnClicked event of the editor control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void _edguiOnClicked(object sender, EventArgs e)
        {
            edSvc.CloseDropDown();
        }
    }
	
}
