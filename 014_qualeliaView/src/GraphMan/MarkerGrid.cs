/*
 * Shows a table with one row per channel that supports value lookup, taken from every y-axis of
 * every graph. For each row it shows the x position at two markers, the channel's value at each
 * position, and the differences between them. UpdateSignals rebuilds the row list, and the
 * Update*Data methods fill the shared x strings and each row's Y strings. The columns are unbound,
 * so the grid gets all its text from CustomColumnDisplayText, which picks a column by its
 * MarkerGridColType Tag. Focus changes made by the user are passed to manager.SetSelectedChannel,
 * while focus changes made by code are muted through bIgnoreRowChange.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Drawing.Drawing2D;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base.ViewInfo;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraGrid.Drawing;
using qualelia.View;
using qualelia.View.Utility;
using qualelia.Client.View;

namespace qualelia.View.GraphMan
{
    public class MarkerGrid : UserControl, IPrintable
    {
        /// <summary>
        /// Owns the toolTip, which is created on this container, so Dispose releases it.
        /// </summary>
        private System.ComponentModel.IContainer components;
        protected DevExpress.XtraEditors.Repository.RepositoryItemTextEdit repositoryItemTextEdit1;
        private DevExpress.XtraGrid.Columns.GridColumn colName;
        private DevExpress.XtraGrid.Columns.GridColumn colX1;
        private DevExpress.XtraGrid.Columns.GridColumn colX2;
        private DevExpress.XtraGrid.Columns.GridColumn colX2X1;
        private DevExpress.XtraGrid.Columns.GridColumn colY1;
        private DevExpress.XtraGrid.Columns.GridColumn colY2;
        private DevExpress.XtraGrid.Columns.GridColumn colY2Y1;
        private DevExpress.XtraGrid.Views.Grid.GridView gridView;
        private DevExpress.XtraGrid.GridControl grid;
        private ToolTip toolTip;
        private GraphManager manager;

        /// <summary>
        /// Scale positions of marker 0 and marker 1, used only to compute the X difference; both
        /// entries start at 0.
        /// </summary>
        double[] x = new double[2];
        /// <summary>
        /// Formatted X text for each marker slot, shared by every row, and "-" until that slot has
        /// been filled.
        /// </summary>
        string[] xStr = new string[] { "-", "-" };
        string DeltaXStr = "-";

        /// <summary>
        /// Bound as the grid's data source and replaced as a whole in UpdateSignals, so a list
        /// source row index is always an index into this list.
        /// </summary>
        List<MarkerGridRow> rows = new List<MarkerGridRow>();
        /// <summary>
        /// Set around focus changes made by code, so gridView_FocusedRowChanged does not send them
        /// back to the manager as user selections.
        /// </summary>
        bool bIgnoreRowChange = false;

        /// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.grid = new DevExpress.XtraGrid.GridControl();
			this.gridView = new DevExpress.XtraGrid.Views.Grid.GridView();
			this.colName = new DevExpress.XtraGrid.Columns.GridColumn();
			this.repositoryItemTextEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
			this.colX1 = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colX2 = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colX2X1 = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colY1 = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colY2 = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colY2Y1 = new DevExpress.XtraGrid.Columns.GridColumn();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			((System.ComponentModel.ISupportInitialize)(this.grid)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gridView)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).BeginInit();
			this.SuspendLayout();
			// 
			// grid
			// 
			this.grid.Dock = System.Windows.Forms.DockStyle.Fill;
			// 
			// grid.EmbeddedNavigator
			// 
			this.grid.EmbeddedNavigator.Name = Properties.Resources.strName;
			this.grid.Location = new System.Drawing.Point(0, 0);
			this.grid.MainView = this.gridView;
			this.grid.Name = "grid";
			this.grid.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemTextEdit1});
			this.grid.Size = new System.Drawing.Size(626, 248);
			this.grid.TabIndex = 3;
			this.grid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView});
			// 
			// gridView
			// 
			this.gridView.Appearance.FocusedRow.BackColor = System.Drawing.Color.FromArgb(((byte)(225)), ((byte)(225)), ((byte)(225)));
			this.gridView.Appearance.FocusedRow.Options.UseBackColor = true;
			this.gridView.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.gridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colName,
            this.colX1,
            this.colX2,
            this.colX2X1,
            this.colY1,
            this.colY2,
            this.colY2Y1});
			this.gridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.None;
			this.gridView.GridControl = this.grid;
			this.gridView.GroupFormat = "{0}: {1}";
			this.gridView.Name = "gridView";
			this.gridView.OptionsBehavior.AutoPopulateColumns = false;
			this.gridView.OptionsBehavior.AutoUpdateTotalSummary = false;
			this.gridView.OptionsBehavior.Editable = false;
			this.gridView.OptionsBehavior.KeepGroupExpandedOnSorting = false;
			this.gridView.OptionsCustomization.AllowFilter = false;
			this.gridView.OptionsCustomization.AllowSort = false;
			this.gridView.OptionsMenu.EnableColumnMenu = false;
			this.gridView.OptionsMenu.EnableFooterMenu = false;
			this.gridView.OptionsMenu.EnableGroupPanelMenu = false;
			this.gridView.OptionsSelection.EnableAppearanceFocusedCell = false;
			this.gridView.OptionsSelection.EnableAppearanceFocusedRow = false;
			this.gridView.OptionsSelection.EnableAppearanceHideSelection = false;
			this.gridView.OptionsView.ShowFilterPanelMode = DevExpress.XtraGrid.Views.Base.ShowFilterPanelMode.Never;
			this.gridView.OptionsView.ShowGroupPanel = false;
			this.gridView.CustomColumnDisplayText += new DevExpress.XtraGrid.Views.Base.CustomColumnDisplayTextEventHandler(this.gridView_CustomColumnDisplayText);
			this.gridView.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.gridView_FocusedRowChanged);
			this.gridView.RowStyle += new DevExpress.XtraGrid.Views.Grid.RowStyleEventHandler(this.gridView_RowStyle);
			this.gridView.MouseMove += new System.Windows.Forms.MouseEventHandler(this.gridView_MouseMove);
			// 
			// colName
			// 
			this.colName.Caption = "Name";
			this.colName.ColumnEdit = this.repositoryItemTextEdit1;
			this.colName.FieldName = "colName";
			this.colName.Name = "colName";
			this.colName.OptionsColumn.AllowEdit = false;
			this.colName.OptionsColumn.ReadOnly = true;
			this.colName.ToolTip = null;
			this.colName.UnboundType = DevExpress.Data.UnboundColumnType.String;
			this.colName.Visible = true;
			this.colName.VisibleIndex = 0;
			this.colName.Width = 175;
			// 
			// repositoryItemTextEdit1
			// 
			this.repositoryItemTextEdit1.AutoHeight = false;
			this.repositoryItemTextEdit1.Name = "repositoryItemTextEdit1";
			this.repositoryItemTextEdit1.ReadOnly = true;
			// 
			// colX1
			// 
			this.colX1.AppearanceCell.Options.UseTextOptions = true;
			this.colX1.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
			this.colX1.AppearanceHeader.Options.UseTextOptions = true;
			this.colX1.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
			this.colX1.Caption = "X1";
			this.colX1.Name = "colX1";
			this.colX1.OptionsColumn.AllowEdit = false;
			this.colX1.OptionsColumn.ReadOnly = true;
			this.colX1.Visible = true;
			this.colX1.VisibleIndex = 1;
			this.colX1.Width = 71;
			// 
			// colX2
			// 
			this.colX2.AppearanceCell.Options.UseTextOptions = true;
			this.colX2.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
			this.colX2.AppearanceHeader.Options.UseTextOptions = true;
			this.colX2.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
			this.colX2.Caption = "X2";
			this.colX2.Name = "colX2";
			this.colX2.OptionsColumn.AllowEdit = false;
			this.colX2.OptionsColumn.ReadOnly = true;
			this.colX2.Visible = true;
			this.colX2.VisibleIndex = 2;
			this.colX2.Width = 71;
			// 
			// colX2X1
			// 
			this.colX2X1.AppearanceCell.Options.UseTextOptions = true;
			this.colX2X1.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
			this.colX2X1.AppearanceHeader.Options.UseTextOptions = true;
			this.colX2X1.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
			this.colX2X1.Caption = "X2-X1";
			this.colX2X1.Name = "colX2X1";
			this.colX2X1.OptionsColumn.AllowEdit = false;
			this.colX2X1.OptionsColumn.ReadOnly = true;
			this.colX2X1.Visible = true;
			this.colX2X1.VisibleIndex = 3;
			this.colX2X1.Width = 71;
			// 
			// colY1
			// 
			this.colY1.AppearanceCell.Options.UseTextOptions = true;
			this.colY1.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
			this.colY1.AppearanceHeader.Options.UseTextOptions = true;
			this.colY1.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
			this.colY1.Caption = "Y1";
			this.colY1.Name = "colY1";
			this.colY1.OptionsColumn.AllowEdit = false;
			this.colY1.OptionsColumn.ReadOnly = true;
			this.colY1.Visible = true;
			this.colY1.VisibleIndex = 4;
			this.colY1.Width = 71;
			// 
			// colY2
			// 
			this.colY2.AppearanceCell.Options.UseTextOptions = true;
			this.colY2.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
			this.colY2.AppearanceHeader.Options.UseTextOptions = true;
			this.colY2.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
			this.colY2.Caption = "Y2";
			this.colY2.Name = "colY2";
			this.colY2.OptionsColumn.AllowEdit = false;
			this.colY2.OptionsColumn.ReadOnly = true;
			this.colY2.Visible = true;
			this.colY2.VisibleIndex = 5;
			this.colY2.Width = 71;
			// 
			// colY2Y1
			// 
			this.colY2Y1.AppearanceCell.Options.UseTextOptions = true;
			this.colY2Y1.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
			this.colY2Y1.AppearanceHeader.Options.UseTextOptions = true;
			this.colY2Y1.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
			this.colY2Y1.Caption = "Y2-Y1";
			this.colY2Y1.Name = "colY2Y1";
			this.colY2Y1.OptionsColumn.AllowEdit = false;
			this.colY2Y1.OptionsColumn.ReadOnly = true;
			this.colY2Y1.Visible = true;
			this.colY2Y1.VisibleIndex = 6;
			this.colY2Y1.Width = 79;
			// 
			// toolTip
			// 
			this.toolTip.AutoPopDelay = 0;
			this.toolTip.InitialDelay = 0;
			this.toolTip.ReshowDelay = 100;
			this.toolTip.UseAnimation = false;
			this.toolTip.UseFading = false;
			// 
			// MarkerGrid
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.grid);
			this.Name = "MarkerGrid";
			this.Size = new System.Drawing.Size(626, 248);
			((System.ComponentModel.ISupportInitialize)(this.grid)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gridView)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

        /// <summary>
        /// Mouse position at the last tooltip update; gridView_MouseMove compares against it.
        /// </summary>
        Point toolTipPoint = new Point();


        public MarkerGrid(GraphManager manager)
        {
            this.manager = manager;

            // Columns exist only after this call, so the tags are assigned afterwards;
            // CustomColumnDisplayText and InvalidateColumn depend on every column having one.
            InitializeComponent();

            colName.Caption = Properties.Resources.strName;
            colName.Tag = MarkerGridColType.Name;
            colX1.Tag = MarkerGridColType.X1;
            colX2.Tag = MarkerGridColType.X2;
            colX2X1.Tag = MarkerGridColType.DeltaX;
            colY1.Tag = MarkerGridColType.Y1;
            colY2.Tag = MarkerGridColType.Y2;
            colY2Y1.Tag = MarkerGridColType.DeltaY;

            grid.DataSource = rows;
        }

        /// <summary>
        /// Existing row objects are kept for channels that are still present, so their computed
        /// values survive; only new channels get fresh rows. If one ChannelRef appears on two axes
        /// and already had a row, that same row object is added twice.
        /// </summary>
        public void UpdateSignals()
        {
            bool bAdded = false;
            List<MarkerGridRow> newRows = new List<MarkerGridRow>();
            foreach (Graph g in manager.Graphs)
            {
                foreach (YAxis ya in g.yAxises)
                {
                    foreach (ChannelRef ch in ya.channelRefs)
                    {
                        if (ch.GetValueIsSupported)
                        {
                            MarkerGridRow mgr = rows.Find(m => m.Channel == ch);
                            if (mgr != null)
                            {
                                newRows.Add(mgr);
                            }
                            else
                            {
                                newRows.Add(new MarkerGridRow(ch));
                                bAdded = true;
                            }
                        }
                    }
                }
            }

            // can I find this channel also in the newly created grid?
            int focusedRow = gridView.FocusedRowHandle;
            // The focused handle indexes the old list, so the focused channel must be read before
            // rows is replaced.
            ChannelRef focusedChannel = focusedRow >= 0 && focusedRow < rows.Count ? rows[focusedRow].Channel : null;
            rows = newRows;

            // UpdateAllData walks the current rows, so it has to run after the assignment above so
            // that the new rows receive values.
            if (bAdded)
            {
                UpdateAllData();
            }

            gridView.Appearance.Empty.BackColor = manager.Config.BackgroundColor;
            // Rebinding can move the focus, and this flag keeps that move from being reported as a
            // user selection.
            bIgnoreRowChange = true;
            grid.DataSource = rows;
            gridView.LayoutChanged();
            bIgnoreRowChange = false;
            // Focus is restored by channel rather than by index. If the channel is gone, the old
            // index is clamped to the last row; for example, focus 5 with 3 rows left becomes 2.
            // This final assignment is not guarded, so it can reach SetSelectedChannel.
            int newFocusedRow = rows.FindIndex(m => m.Channel == focusedChannel);
            if (newFocusedRow >= 0)
                gridView.FocusedRowHandle = newFocusedRow;
            else
                gridView.FocusedRowHandle = Math.Min(gridView.DataRowCount - 1, focusedRow);
        }

        /// <summary>
        /// In live mode only the first slot is filled from the current position. Otherwise each
        /// grid marker is applied in turn, its array index serving as the slot index. A null marker
        /// is skipped, so its slot keeps its previous values.
        /// </summary>
        public void UpdateAllData()
        {
            if (manager.Realtime)
            {
                UpdateRealtimeData();
            }
            else
            {
                for (int i = 0; i < manager.gridMarkers.Length; ++i)
                {
                    Marker m = manager.gridMarkers[i];
                    if (m == null)
                        continue;
                    x[i] = m.ScalePosition;
                    xStr[i] = FormatXValue(m.Timestamp, m.ScalePosition);
                    UpdateMarkerData(i, m.Timestamp, m.ScalePosition);
                }
            }
            gridView.Invalidate();
        }

        /// <summary>
        /// Fills only slot 0, from the x axis position at pixel -2, and resets slot 1 and both
        /// differences to "-". Nothing changes when there is no x axis.
        /// </summary>
        public void UpdateRealtimeData()
        {
            if (manager.XAxis == null)
                return;

            long ts;
            double pos;
            manager.XAxis.PixelToScalePosition(-2, out ts, out pos);
            x[0] = pos;
            xStr[0] = FormatXValue(ts, pos);
            DeltaXStr = "-";
            xStr[1] = "-";

            foreach (MarkerGridRow mgr in rows)
            {
                // GetValue is called with false here and with true in UpdateMarkerData; a NaN
                // result is shown as "-".
                float v = mgr.Channel.GetValue(ts, pos, false);
                mgr.Y[0] = v;
                if (float.IsNaN(v))
                    mgr.YStr[0] = "-";
                else
                    mgr.YStr[0] = mgr.Channel.FormatValue(v);
                mgr.YStr[1] = "-";
                mgr.DeltaY = "-";
            }

            InvalidateColumn(MarkerGridColType.X1);
            InvalidateColumn(MarkerGridColType.Y1);
        }

        /// <summary>
        /// Stores one marker's position and values, then recomputes both differences from the two
        /// slots. Requires markerIndex to be 0 or 1.
        /// </summary>
        public void UpdateMarkerData(int markerIndex, long timestamp, double scalePos)
        {
            if (manager.XAxis == null)
                return;

            x[markerIndex] = scalePos;
            xStr[markerIndex] = FormatXValue(timestamp, scalePos);

            // Uses the positions stored in both slots. Example: x[0]=2.5 and x[1]=4.0 give 1.5. A
            // slot that has never been set still holds 0 and enters the difference as 0.
            DeltaXStr = manager.XAxis.ZoomedScale.FormatValue(x[1] - x[0], 2);
            
            foreach (MarkerGridRow mgr in rows)
            {
                float v = mgr.Channel.GetValue(timestamp, scalePos, true);
                mgr.Y[markerIndex] = v;
                if (float.IsNaN(v))
                    mgr.YStr[markerIndex] = "-";
                else
                    mgr.YStr[markerIndex] = mgr.Channel.FormatValue(v);

                // Float arithmetic makes this NaN whenever either side is NaN, and that case is
                // shown as "-". Example: 1.2 and 3.0 give 1.8.
                float deltaY = mgr.Y[1] - mgr.Y[0];
                if (float.IsNaN(deltaY))
                    mgr.DeltaY = "-";
                else
                    mgr.DeltaY = mgr.Channel.FormatValue(deltaY);
            }

            // Only the cells for the changed slot and the two difference columns are redrawn.
            InvalidateColumn(markerIndex == 0 ? MarkerGridColType.X1 : MarkerGridColType.X2);
            InvalidateColumn(markerIndex == 0 ? MarkerGridColType.Y1 : MarkerGridColType.Y2);
            InvalidateColumn(MarkerGridColType.DeltaX);
            InvalidateColumn(MarkerGridColType.DeltaY);
        }

        /// <summary>
        /// Called when the selection changes elsewhere. The focus change is muted so it is not
        /// echoed back to the manager. A channel that is not in the table clears the focus.
        /// </summary>
        public void SelectChannel(ChannelRef channel)
        {
            for (int i = 0; i < rows.Count; ++i)
            {
                if (rows[i].Channel == channel)
                {
                    bIgnoreRowChange = true;
                    gridView.FocusedRowHandle = i;
                    bIgnoreRowChange = false;
                    return;
                }
            }
            bIgnoreRowChange = true;
            gridView.FocusedRowHandle = GridControl.InvalidRowHandle;
            bIgnoreRowChange = false;
        }

        /// <summary>
        /// A layout change repaints the rows, which makes gridView_RowStyle read the signal colors
        /// again from manager.Config.
        /// </summary>
        public void UpdateColors()
        {
            gridView.LayoutChanged();
        }

        /// <summary>
        /// Time scales format the timestamp, and other scales format the scale position. Requires
        /// manager.XAxis to be non-null.
        /// </summary>
        private string FormatXValue(long timestamp, double scalePos)
        {
            ITimeScale timeScale = manager.XAxis.ZoomedScale as ITimeScale;
            if (timeScale != null)
                return timeScale.FormatValue(manager, timestamp, 2);
            return manager.XAxis.ZoomedScale.FormatValue(scalePos, 2);
        }


        /// <summary>
        /// Finds the column by its Tag, then redraws that column's cell in each visible row. The
        /// walk starts at TopRowIndex and stops when GetNextVisibleRow returns InvalidRowHandle. An
        /// unknown type redraws nothing.
        /// </summary>
        private void InvalidateColumn(MarkerGridColType colType)
        {
            // find its column
            DevExpress.XtraGrid.Columns.GridColumn column = null;
            foreach (GridColumn gc in gridView.Columns)
            {
                if (gc.Tag is MarkerGridColType && (MarkerGridColType)gc.Tag == colType)
                {
                    column = gc;
                    break;
                }
            }
            if (column == null)
                return;

            for (int index = gridView.TopRowIndex; index != GridControl.InvalidRowHandle; index = gridView.GetNextVisibleRow(index))
                gridView.InvalidateRowCell(gridView.GetVisibleRowHandle(index), column);
        }

        private void gridView_CustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
        {
            // Skips indexes beyond the current row list, which can occur while the grid is still
            // showing a longer, replaced list.
            if (e.ListSourceRowIndex >= rows.Count)
                return;

            // Any exception, such as a column whose Tag is null or not a MarkerGridColType, leaves
            // the default text unchanged.
            try
            {
                MarkerGridColType ct = (MarkerGridColType)e.Column.Tag;
                switch (ct)
                {
                    case MarkerGridColType.Name:
                        e.DisplayText = rows[e.ListSourceRowIndex].Name;
                        break;
                    // X columns and DeltaX show the same shared text on every row; only Name and
                    // the Y columns read per-row data.
                    case MarkerGridColType.X1:
                        e.DisplayText = xStr[0];
                        break;
                    case MarkerGridColType.X2:
                        e.DisplayText = xStr[1];
                        break;
                    case MarkerGridColType.DeltaX:
                        e.DisplayText = DeltaXStr;
                        break;
                    case MarkerGridColType.Y1:
                        e.DisplayText = rows[e.ListSourceRowIndex].YStr[0];
                        break;
                    case MarkerGridColType.Y2:
                        e.DisplayText = rows[e.ListSourceRowIndex].YStr[1];
                        break;
                    case MarkerGridColType.DeltaY:
                        e.DisplayText = rows[e.ListSourceRowIndex].DeltaY;
                        break;
                }
            }
            catch (Exception)
            {
            }
        }

        private void gridView_RowStyle(object sender, RowStyleEventArgs e)
        {
            MarkerGridRow row = gridView.GetRow(e.RowHandle) as MarkerGridRow;
            if (row == null || row.Channel == null)
                return;

            // Selected rows use the same gray as the FocusedRow appearance set at design time, and
            // all other rows are white.
            if ((e.State & GridRowCellState.Selected) == GridRowCellState.Selected)
                e.Appearance.BackColor = Color.FromArgb(225, 225, 225);
            else
                e.Appearance.BackColor = Color.White;

            // The text color comes from the configured signal color table, indexed by the
            // channel's ColorIndex.
            e.Appearance.ForeColor = manager.Config.SignalColors[row.Channel.ColorIndex];
        }

        private void gridView_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            if (bIgnoreRowChange)
                return; // because this handler is also triggered by external calls...

            // Negative handles and handles past the end, such as an invalid handle after focus is
            // cleared, are not forwarded.
            if (e.FocusedRowHandle >= 0 && e.FocusedRowHandle < rows.Count)
                manager.SetSelectedChannel(rows[e.FocusedRowHandle].Channel, this);
        }

        #region IPrintable Members

        /// <summary>
        /// The on-screen client size that print layout is based on.
        /// </summary>
        public Size PixelSize
        {
            get
            {
                return ClientSize;
            }
        }

        /// <summary>
        /// Redraws the grid from its current view info onto the printer. Each on-screen rectangle
        /// is scaled into printRect by ProportionalPrintLayout. Only rows the view currently lays
        /// out are printed.
        /// </summary>
        public void Print(Graphics printGfx, Rectangle printRect)
        {
            ProportionalPrintLayout layout = new ProportionalPrintLayout(ClientRectangle, printRect);
            // Colors are adjusted against each other, so text stays readable on the print
            // background.
            Color backColor = PrintHelper.EnsureVisibility(SystemColors.Control, manager.PrintConfig.BackColor);
            Color textColor = PrintHelper.EnsureVisibility(Color.Black, backColor);

            Brush backBrush = new SolidBrush(backColor);
            Brush textBrush = new SolidBrush(textColor);
            Pen gridPen = new Pen(manager.PrintConfig.GridLinesColor, 1);

            StringFormat sfLeft = new StringFormat();
            sfLeft.Alignment = StringAlignment.Near;
            sfLeft.LineAlignment = StringAlignment.Center;

            StringFormat sfCenter = new StringFormat();
            sfCenter.Alignment = StringAlignment.Center;
            sfCenter.LineAlignment = StringAlignment.Center;

            try
            {
            GridViewInfo viewInfo = gridView.GetViewInfo();

            Rectangle headerRect = viewInfo.ViewRects.ColumnPanel;
            Rectangle scaledHeader = layout.GetRectangle(headerRect);

            // Covers the column panel plus the whole rows area, and is used as the height of the
            // column outlines drawn below.
            int headerHeight = layout.GetHeight(headerRect.Height + viewInfo.ViewRects.Rows.Height, true);


            printGfx.FillRectangle(backBrush, scaledHeader);

            // draw header
            List<Rectangle> columnRects = new List<Rectangle>();
            for (int i = 0; i < viewInfo.ColumnsInfo.Count; i++)
            {
                GridColumnInfoArgs col = viewInfo.ColumnsInfo[i];
                Rectangle scaledRect = layout.GetRectangle(col.Bounds);
                // draw column header
                if (!string.IsNullOrEmpty(col.Caption))
                    printGfx.DrawString(col.Caption, col.Appearance.Font, textBrush, scaledRect, i == 1 ? sfLeft : sfCenter);

                columnRects.Add(scaledRect);
            }

            // Fills the leading column's area across the header and rows height.
            printGfx.FillRectangle(backBrush, new Rectangle(scaledHeader.X, scaledHeader.Y, columnRects[0].Width, headerHeight));


            // draw cells
            Font cellFont = gridView.Appearance.Row.Font;
            foreach (GridRowInfo rowInfo in viewInfo.RowsInfo)
            {
                Rectangle scaledRect = layout.GetRectangle(rowInfo.Bounds);
                Rectangle oneCell = new Rectangle(0, scaledRect.Top, 0, scaledRect.Height);
                // skip first column, so first real data column is 1
                for (int col = 1; col < columnRects.Count; ++col)
                {
                    // columnRects has one extra leading entry, so gridView.Columns is indexed with
                    // col - 1. The screen display-text handler fills DisplayText, so printed text
                    // matches the screen.
                    CustomColumnDisplayTextEventArgs args =
                        new CustomColumnDisplayTextEventArgs(rowInfo.RowHandle, gridView.Columns[col - 1], null);
                    gridView_CustomColumnDisplayText(gridView, args);

                    Rectangle colRect = columnRects[col];
                    oneCell.X = colRect.X;
                    oneCell.Width = columnRects[col].Width;

                    // Black is used unless the row maps to a channel, which is then printed in its
                    // signal brush.
                    Brush b = Brushes.Black;
                    if (args.ListSourceRowIndex < rows.Count)
                    {
                        ChannelRef channel = rows[args.ListSourceRowIndex].Channel;
                        if (channel != null)
                            b = manager.Gdi.brushChannel[channel.ColorIndex];
                    }
                    printGfx.DrawString(args.DisplayText, cellFont, b, oneCell, col == 1 ? sfLeft : sfCenter);
                }

                // Each row is outlined, then each column, then the outer frame.
                printGfx.DrawRectangle(gridPen, scaledRect);
            }

            // draw grid lines
            for (int col = 0; col < columnRects.Count; ++col)
            {
                Rectangle brect = columnRects[col];
                brect.Height = headerHeight;
                printGfx.DrawRectangle(gridPen, brect);
            }

            Rectangle headerPart = scaledHeader;
            headerPart.Height = headerHeight;
            printGfx.DrawRectangle(gridPen, headerPart);

            }
            finally
            {
                // Only the objects created here are disposed; Brushes.Black and the channel brushes
                // are not.
                gridPen.Dispose();
                backBrush.Dispose();
                textBrush.Dispose();
                sfLeft.Dispose();
                sfCenter.Dispose();
            }
        }





        #endregion

        /// <summary>
        /// Only cells of the Name column show a tooltip, and its text is the row's Comment.
        /// </summary>
        private void gridView_MouseMove(object sender, MouseEventArgs e)
        {
            string tip = null;
            Point currMousePos = new Point(e.X, e.Y);
            GridHitInfo rtInfo = gridView.CalcHitInfo(currMousePos);
            if (rtInfo.InRowCell)
            {
                if (rtInfo.Column == colName)
                {
                    MarkerGridRow mgRow = gridView.GetRow(rtInfo.RowHandle) as MarkerGridRow;
                    if (mgRow != null)
                    {
                        tip = mgRow.Comment;
                    }

                }
            }
            // When the pointer has moved but the wanted text is already set, nothing is done. Only
            // a change of text, or a repeated event at the same point, updates or hides the
            // tooltip.
            if (toolTipPoint != currMousePos && toolTip.GetToolTip(grid) == tip)
                return;

            toolTipPoint = currMousePos;
            if (String.IsNullOrEmpty(tip))
                toolTip.Hide(grid);
            else
                toolTip.SetToolTip(grid, tip);
        }

    }
}
