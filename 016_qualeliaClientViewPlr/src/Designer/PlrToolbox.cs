/*
 * The toolbox window of the panel designer: lists every placeable view object of the
 * ViewObjectManager as a PlrToolboxItem and serves them to the design surface as its
 * IToolboxService. A double-click places the item through the designer, a drag hands the
 * serialized item to the surface, and a selected item is created by the next click on the surface.
 * Closing the window only hides it until the designer calls ForceClose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;

namespace qualelia.Client.View.Plr.Designer
{
    internal class PlrToolbox : Form, IToolboxService
    {
        /// <summary>
        /// Its Designer receives the item picked by double-click.
        /// </summary>
        private PlrView plrView;
        private ListBox list;
        /// <summary>
        /// Set only by ForceClose, so OnFormClosing can tell a real close from a user close.
        /// </summary>
        private bool forceClose;
        /// <summary>
        /// Where the last mouse press was, for the drag threshold.
        /// </summary>
        private Point dragStart;

        public PlrToolbox(PlrView plrView)
        {
            this.plrView = plrView;

            Text = "Toolbox";
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            Size = new Size(160, 240);

            list = new ListBox();
            list.Dock = DockStyle.Fill;
            list.IntegralHeight = false;
            // Rows are owner-drawn, 20 pixels high, with room for a 16-pixel icon and its name.
            list.DrawMode = DrawMode.OwnerDrawFixed;
            list.ItemHeight = 20;
            list.DrawItem += OnDrawItem;
            list.DoubleClick += OnDoubleClick;
            list.MouseDown += OnMouseDown;
            list.MouseMove += OnMouseMove;
            Controls.Add(list);

            foreach (ViewObjectInfo info in ViewObjectManager.ViewObjects)
                list.Items.Add(new PlrToolboxItem(info));
        }

        public void ForceClose()
        {
            forceClose = true;
            // The flag must be set before Close, or OnFormClosing would only hide the window.
            Close();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Only a close by the user is turned into hiding; other reasons, such as application
            // exit, close the form.
            if (!forceClose && e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
            base.OnFormClosing(e);
        }

        private ToolboxItem SelectedItem
        {
            // Null when nothing is selected or the row is not a ToolboxItem.
            get { return list.SelectedItem as ToolboxItem; }
        }

        private void OnDrawItem(object sender, DrawItemEventArgs e)
        {
            e.DrawBackground();
            // Index is -1 for an empty list; the background is still painted.
            if (e.Index < 0) return;
            ToolboxItem item = (ToolboxItem)list.Items[e.Index];
            if (item.Bitmap != null)
                e.Graphics.DrawImage(item.Bitmap, e.Bounds.Left + 2, e.Bounds.Top + 2, 16, 16);
            using (Brush brush = new SolidBrush(e.ForeColor))
                e.Graphics.DrawString(item.DisplayName, e.Font, brush, e.Bounds.Left + 22, e.Bounds.Top + 3);
            e.DrawFocusRectangle();
        }

        private void OnDoubleClick(object sender, EventArgs e)
        {
            ToolboxItem item = SelectedItem;
            if (item == null) return;
            plrView.Designer.ToolPicked(item);
            // Clearing the selection keeps the next click on the surface from creating a second
            // object.
            list.ClearSelected();
        }

        private void OnMouseDown(object sender, MouseEventArgs e)
        {
            dragStart = e.Location;
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            ToolboxItem item = SelectedItem;
            if (item == null || e.Button != MouseButtons.Left) return;
            Size drag = SystemInformation.DragSize;
            // Dragging starts only once the pointer leaves the system drag box; with a 4×4 box, a
            // move of 3,3 stays a click and 5,0 starts a drag.
            if (Math.Abs(e.X - dragStart.X) < drag.Width && Math.Abs(e.Y - dragStart.Y) < drag.Height) return;
            // DoDragDrop blocks until the drop ends, handing the surface the same DataObject form
            // that DeserializeToolboxItem reads.
            list.DoDragDrop(SerializeToolboxItem(item), DragDropEffects.Copy);
        }

        #region IToolboxService Members

        public CategoryNameCollection CategoryNames
        {
            // There is one category, so every category argument below is ignored.
            get { return new CategoryNameCollection(new string[] { SelectedCategory }); }
        }

        public string SelectedCategory
        {
            get { return "Plr"; }
            // The category is fixed, so assignments are ignored.
            set { }
        }

        /// <summary>
        /// Creator callbacks are not kept; only ready ToolboxItem objects are served.
        /// </summary>
        public void AddCreator(ToolboxItemCreatorCallback creator, string format) { }

        public void AddCreator(ToolboxItemCreatorCallback creator, string format, IDesignerHost host) { }

        public void AddLinkedToolboxItem(ToolboxItem toolboxItem, IDesignerHost host)
        {
            // Linked and category overloads all add to the one list and ignore host and category.
            AddToolboxItem(toolboxItem);
        }

        public void AddLinkedToolboxItem(ToolboxItem toolboxItem, string category, IDesignerHost host)
        {
            AddToolboxItem(toolboxItem);
        }

        public void AddToolboxItem(ToolboxItem toolboxItem)
        {
            list.Items.Add(toolboxItem);
        }

        public void AddToolboxItem(ToolboxItem toolboxItem, string category)
        {
            AddToolboxItem(toolboxItem);
        }

        public ToolboxItem DeserializeToolboxItem(object serializedObject)
        {
            // Accepts either a bare ToolboxItem or a data object; for the latter every format is
            // tried and the first ToolboxItem found wins, and anything else yields null.
            IDataObject data = serializedObject as IDataObject;
            if (data == null)
                return serializedObject as ToolboxItem;
            foreach (string format in data.GetFormats())
            {
                ToolboxItem item = data.GetData(format) as ToolboxItem;
                if (item != null)
                    return item;
            }
            return null;
        }

        public ToolboxItem DeserializeToolboxItem(object serializedObject, IDesignerHost host)
        {
            return DeserializeToolboxItem(serializedObject);
        }

        public ToolboxItem GetSelectedToolboxItem()
        {
            return SelectedItem;
        }

        public ToolboxItem GetSelectedToolboxItem(IDesignerHost host)
        {
            return SelectedItem;
        }

        public ToolboxItemCollection GetToolboxItems()
        {
            ToolboxItem[] items = new ToolboxItem[list.Items.Count];
            list.Items.CopyTo(items, 0);
            return new ToolboxItemCollection(items);
        }

        public ToolboxItemCollection GetToolboxItems(IDesignerHost host)
        {
            return GetToolboxItems();
        }

        public ToolboxItemCollection GetToolboxItems(string category)
        {
            return GetToolboxItems();
        }

        public ToolboxItemCollection GetToolboxItems(string category, IDesignerHost host)
        {
            return GetToolboxItems();
        }

        public bool IsSupported(object serializedObject, IDesignerHost host)
        {
            // Host and filter attributes are ignored; any item that deserializes is supported.
            return IsToolboxItem(serializedObject);
        }

        public bool IsSupported(object serializedObject, ICollection filterAttributes)
        {
            return IsToolboxItem(serializedObject);
        }

        public bool IsToolboxItem(object serializedObject)
        {
            return DeserializeToolboxItem(serializedObject) != null;
        }

        public bool IsToolboxItem(object serializedObject, IDesignerHost host)
        {
            return IsToolboxItem(serializedObject);
        }

        public void RemoveCreator(string format) { }

        public void RemoveCreator(string format, IDesignerHost host) { }

        public void RemoveToolboxItem(ToolboxItem toolboxItem)
        {
            list.Items.Remove(toolboxItem);
        }

        public void RemoveToolboxItem(ToolboxItem toolboxItem, string category)
        {
            RemoveToolboxItem(toolboxItem);
        }

        public void SelectedToolboxItemUsed()
        {
            // Called by the surface after placing the selected item, so one click creates one
            // object.
            list.ClearSelected();
        }

        public object SerializeToolboxItem(ToolboxItem toolboxItem)
        {
            return new DataObject(toolboxItem);
        }

        public bool SetCursor()
        {
            // With no selected item the surface keeps its own cursor; otherwise the cross tells
            // the user the next click places an object.
            if (SelectedItem == null)
                return false;
            Cursor.Current = Cursors.Cross;
            return true;
        }

        public void SetSelectedToolboxItem(ToolboxItem toolboxItem)
        {
            // Assigning null clears the selection.
            list.SelectedItem = toolboxItem;
        }

        #endregion
    }
}
