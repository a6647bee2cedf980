/*
 * Signal grid shared by the flatness property pages: one row per rotor (or per polynomial
 * coefficient when PolyIds is set) with its number, the channel shown by name, and optionally the
 * rotor width and grid flag. The pages bind a list of IControlSignalsEntry to GridControl. A
 * channel is assigned by typing its id or by dropping it from the channel tree on a row; the
 * context menu clears it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.Data;
using qualelia.Client.Data;

namespace qualelia.Client.View.Plr.ViewObjects.Flatness
{
    [System.ComponentModel.ToolboxItem(false)]
    internal class ControlSignals : UserControl
    {
        Settings settings;
        /// <summary>
        /// Supplies the channel id carried by drag data on both drag over and drop.
        /// </summary>
        IViewHost host;
        /// <summary>
        /// Backing field of PolyIds, read each time the index column is filled.
        /// </summary>
        bool polyIds;

        GridControl gridControl;
        GridView gridView;
        GridColumn colIndex;
        GridColumn colChannel;
        GridColumn colWidth;
        GridColumn colGrid;

        public ControlSignals(Settings settings, IViewHost host)
        {
            this.settings = settings;
            this.host = host;

            gridControl = new GridControl();
            gridView = new GridView();
            gridControl.MainView = gridView;
            gridControl.Dock = DockStyle.Fill;

            // Unbound: the row objects have no Index value, so OnCustomUnboundColumnData supplies
            // the number from the row's list position.
            colIndex = new GridColumn { FieldName = "Index", Caption = "#", UnboundType = UnboundColumnType.Integer, Width = 40 };
            colIndex.OptionsColumn.AllowEdit = false;
            // Bound to the entry's ChannelId, but OnCustomColumnDisplayText replaces the shown
            // text with the channel name.
            colChannel = new GridColumn { FieldName = "ChannelId", Caption = Properties.Resources.Signal, Width = 200 };
            colWidth = new GridColumn { FieldName = "Width", Caption = Properties.Resources.Width, Width = 60, Visible = false };
            colGrid = new GridColumn { FieldName = "Grid", Caption = "Grid", Width = 40, Visible = false };
            gridView.Columns.Add(colIndex);
            gridView.Columns.Add(colChannel);
            gridView.Columns.Add(colWidth);
            gridView.Columns.Add(colGrid);
            gridView.OptionsView.ShowGroupPanel = false;
            gridView.CustomUnboundColumnData += OnCustomUnboundColumnData;
            gridView.CustomColumnDisplayText += OnCustomColumnDisplayText;

            ContextMenuStrip menu = new ContextMenuStrip();
            menu.Items.Add(Properties.Resources.RemoveSignal, Properties.Resources.remove_small, OnRemoveSignal);
            // The menu acts on the focused row; a right-click alone does not set the row it works
            // on.
            gridControl.ContextMenuStrip = menu;

            // Hooks the drag handlers on the grid and, recursively, on each child it has at this
            // point, so a drop on an inner part reaches the same handlers.
            EnableDrop(gridControl);
            Controls.Add(gridControl);
        }

        private void EnableDrop(Control c)
        {
            c.AllowDrop = true;
            c.DragOver += OnDragOver;
            c.DragDrop += OnDragDrop;
            foreach (Control child in c.Controls)
                EnableDrop(child);
        }

        public GridControl GridControl
        {
            get { return gridControl; }
        }

        public GridView GridView
        {
            get { return gridView; }
        }

        /// <summary>
        /// Rows stand for polynomial coefficients (numbered from 0) instead of rotors (from 1).
        /// </summary>
        public bool PolyIds
        {
            get { return polyIds; }
            // Refreshing makes the grid fetch the index column again with the new numbering.
            set { polyIds = value; gridView.RefreshData(); }
        }

        public bool ShowGridColumn
        {
            get { return colGrid.Visible; }
            set { colGrid.Visible = value; }
        }

        public bool ShowWidthColumn
        {
            get { return colWidth.Visible; }
            set { colWidth.Visible = value; }
        }

        private void OnCustomUnboundColumnData(object sender, DevExpress.XtraGrid.Views.Base.CustomColumnDataEventArgs e)
        {
            // The third source row shows 2 with PolyIds and 3 without; only reads are answered
            // because the column is not editable.
            if (e.Column == colIndex && e.IsGetData)
                e.Value = polyIds ? e.ListSourceRowIndex : e.ListSourceRowIndex + 1;
        }

        private void OnCustomColumnDisplayText(object sender, DevExpress.XtraGrid.Views.Base.CustomColumnDisplayTextEventArgs e)
        {
            if (e.Column != colChannel) return;
            IControlSignalsEntry entry = gridView.GetRow(e.RowHandle) as IControlSignalsEntry;
            if (entry == null) return;
            // A null or empty id shows the NoChannel text; otherwise the entry's name is shown
            // instead of the raw id.
            e.DisplayText = string.IsNullOrEmpty(entry.ChannelId) ? Properties.Resources.NoChannel : entry.ChannelName;
        }

        private IControlSignalsEntry EntryAt(Point screen)
        {
            // Drag events give screen coordinates, so the point is converted to grid client
            // coordinates before the hit test; a point off any row, such as the header or empty
            // area, yields null.
            GridHitInfo hit = gridView.CalcHitInfo(gridControl.PointToClient(screen));
            if (!hit.InRow) return null;
            return gridView.GetRow(hit.RowHandle) as IControlSignalsEntry;
        }

        private void OnDragOver(object sender, DragEventArgs e)
        {
            string id = host.GetChannelIdFromClipboard(e.Data);
            // Link is offered only when the data holds a channel id and the pointer is over a row,
            // so other data or positions show a refused drop.
            e.Effect = !string.IsNullOrEmpty(id) && EntryAt(new Point(e.X, e.Y)) != null ? DragDropEffects.Link : DragDropEffects.None;
        }

        private void OnDragDrop(object sender, DragEventArgs e)
        {
            // Both checks run again on drop, which carries its own data and position.
            string id = host.GetChannelIdFromClipboard(e.Data);
            IControlSignalsEntry entry = EntryAt(new Point(e.X, e.Y));
            if (string.IsNullOrEmpty(id) || entry == null) return;
            entry.ChannelId = id;
            // Refreshes so the row shows the new channel's name.
            gridView.RefreshData();
        }

        private void OnRemoveSignal(object sender, EventArgs e)
        {
            IControlSignalsEntry entry = gridView.GetFocusedRow() as IControlSignalsEntry;
            if (entry == null) return;
            // An empty id is what the display text shows as no channel.
            entry.ChannelId = "";
            gridView.RefreshData();
        }
    }
}
