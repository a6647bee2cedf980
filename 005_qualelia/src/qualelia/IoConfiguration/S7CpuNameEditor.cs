/*
 * Drop-down property editor that lists the CPU names held in the static Cpus array and returns the
 * one the user picks. EditValue opens a list box through the editor service and waits until a
 * selection closes it. When no names are loaded, it shows a message entry instead and returns an
 * empty string.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace qualelia.IoConfiguration
{
    /// <summary>
    /// Drop-down editor for selecting an S7 CPU name.
    /// </summary>
    public class S7CpuNameEditor : UITypeEditor
    {
        /// <summary>
        /// The service is kept in a field because the selection handler needs it to close the
        /// drop-down.
        /// </summary>
        protected IWindowsFormsEditorService edSvc;

        /// <summary>
        /// Shared by every editor instance; this is empty until it is assigned.
        /// </summary>
        public static string[] Cpus = new string[0];

        public S7CpuNameEditor()
        {
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            ListBox listBox = null;
            bool hasCpus;

            // A read-only property, or a missing provider or editor service, returns the value
            // unchanged.
            if (context != null && context.PropertyDescriptor != null && context.PropertyDescriptor.IsReadOnly)
                return value;

            if (provider != null)
            {
                edSvc = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
                if (edSvc != null)
                {
                    listBox = new ListBox();
                    listBox.BorderStyle = BorderStyle.None;
                    hasCpus = false;
                    if (Cpus != null && Cpus.Length > 0)
                    {
                        listBox.Items.AddRange(Cpus);
                        hasCpus = true;
                    }
                    else
                    {
                        listBox.Items.Add(Localizer.GetString("NoS7AddressbookLoaded"));
                    }
                    ListBoxHelper.AdjustHeight(listBox);
                    listBox.SelectedValueChanged += new EventHandler(this.HandleSelectedValueChanged);
                    // This blocks until the drop-down closes, which HandleSelectedValueChanged
                    // triggers on the first selection.
                    edSvc.DropDownControl(listBox);
                    // Closing without a selection keeps the old value. With no CPUs loaded, the
                    // value becomes empty so the message entry is never stored.
                    if (hasCpus)
                    {
                        if (listBox.SelectedItem != null)
                            value = listBox.SelectedItem;
                    }
                    else
                        value = string.Empty;
                    listBox.Dispose();
                }
            }
            return value;
        }

        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            return false;
        }

        protected void HandleSelectedValueChanged(object sender, EventArgs e)
        {
            edSvc.CloseDropDown();
        }
    }
}
