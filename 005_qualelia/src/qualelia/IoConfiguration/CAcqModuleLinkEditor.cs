/*
 * A drop-down property editor base that holds the editor service, a tree view and a link for
 * derived editors. Its tree handler closes the drop-down when a selected node carries a LinkBase
 * or no tag.
 */
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.ComponentModel;

namespace qualelia.IoConfiguration
{
    public class CAcqModuleLinkEditor : System.Drawing.Design.UITypeEditor
    {
        protected IWindowsFormsEditorService edSvc;
        protected TreeView tree;
        protected global::SignalLink moduleLink;

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// edSvc must be assigned before this handler runs.
        /// </summary>
        protected void OnTreeNodeSelected(object sender, TreeViewEventArgs e)
        {
            global::LinkBase link = e.Node.Tag as global::LinkBase;
            // Nodes tagged with any other object type keep the drop-down open so browsing can
            // continue.
            if (link != null || e.Node.Tag == null)
                edSvc.CloseDropDown();
        }
    }
}
