/*
 * Provides a drop-down property-grid editor that shows a TreeView of links and paints a small icon
 * beside the value. The picked LinkBase is written back both as the returned value and into the
 * edited SignalModule's DataLink. EditValue and the AfterSelect handler share edSvc and tree, and
 * the handler closes the drop-down once a usable node is chosen.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.Drawing;

namespace qualelia.IoConfiguration
{
	/// <summary>
	/// allows editing of data link symbol
	/// </summary>
	public class CXPactDataLinkEditor : System.Drawing.Design.UITypeEditor
	{
		protected System.Windows.Forms.Design.IWindowsFormsEditorService edSvc;
		protected System.Windows.Forms.TreeView tree;
		protected LinkBase itfLink;
		protected SignalModule module;

		public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
		{
			return System.Drawing.Design.UITypeEditorEditStyle.DropDown;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			LinkBase signal = null;

			// Read-only properties return the current value unchanged without opening the
			// drop-down.
			if ( ( context != null ) && 
				( context.PropertyDescriptor != null ) && 
				( context.PropertyDescriptor.IsReadOnly ) )
				return value;

			if (provider != null) 
			{
				edSvc = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;

				if (edSvc != null) 
				{
					tree = new TreeView();
					tree.BorderStyle = BorderStyle.None;
					tree.Size = new Size(200, 300);

					tree.ImageList = SignalTreeImageList.List;
				
					itfLink = value as LinkBase;
					module = context.Instance as SignalModule;
					tree.AfterSelect += new TreeViewEventHandler(OnTreeGotFocus);
					// DropDownControl blocks until the drop-down closes, so the selected node is
					// read afterwards. With no selection, the current link is kept.
					edSvc.DropDownControl(tree);
					signal = tree.SelectedNode != null ? tree.SelectedNode.Tag as LinkBase : itfLink;

					// A selected node whose Tag is null yields null here. That differs from a
					// non-null current link, so both the value and DataLink are cleared.
					if (!object.ReferenceEquals(signal, itfLink))
					{
						value = signal;
						module.DataLink = signal;
					}

					// Removing a newly created delegate works because delegates compare equal by
					// target and method.
					tree.AfterSelect -= new TreeViewEventHandler(OnTreeGotFocus);
					tree.ImageList = null;
					tree.Dispose();
					tree = null;
				}
			}
			
			return value;
		}

		public override bool GetPaintValueSupported(ITypeDescriptorContext context)
		{ 
			return true; 
		} 

		public override void PaintValue(PaintValueEventArgs e)
		{
			int imageIndex = (int)SignalTreeImages.Unused;
			LinkBase signal = null;

			Rectangle rect = e.Bounds; 

			e.Graphics.FillRectangle(System.Drawing.SystemBrushes.Window, rect);

			signal = e.Value as LinkBase;
			if (signal != null)
				imageIndex = (int)SignalTreeImages.SymVar;

			e.Graphics.DrawImageUnscaled(SignalTreeImageList.List.Images[imageIndex], e.Bounds.X + 2, e.Bounds.Y + 1 );
		}

		protected void OnTreeGotFocus(object sender, TreeViewEventArgs e)
		{
			LinkBase signal = null;

			signal = e.Node.Tag as LinkBase;
			// Nodes with a LinkBase Tag or no Tag close the drop-down, while nodes tagged with
			// anything else keep it open.
			if (signal != null || e.Node.Tag == null)
				edSvc.CloseDropDown();
		}
	}
}
