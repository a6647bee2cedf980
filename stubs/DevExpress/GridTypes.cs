// Stand-in for DevExpress.XtraGrid types other than the grid view itself: columns, sort infos, event
// arguments and handlers, hit info, view info (used for printing), the grid menu and enums.
// Written from the callers in 013-016; the behaviour lives in Grid.cs.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace DevExpress.XtraGrid
{
    public enum ColumnSortMode { Default, Value, DisplayText, Custom }
}

namespace DevExpress.XtraGrid.Columns
{
    public class OptionsColumn
    {
        public bool AllowEdit { get; set; } = true;
        public bool ReadOnly { get; set; }
        public bool AllowMove { get; set; } = true;
        public bool AllowSize { get; set; } = true;
        public DefaultBoolean AllowMerge { get; set; } = DefaultBoolean.Default;
        public DefaultBoolean AllowSort { get; set; } = DefaultBoolean.Default;
    }

    /// <summary>One grid column: bound to the row objects' property FieldName, or unbound (values from CustomUnboundColumnData).</summary>
    public class GridColumn : Component
    {
        /// <summary>
        /// A new column starts visible here, yet VisibleIndex still reads -1 until a number is set.
        /// In DevExpress, a column created in code starts hidden until Visible is set or
        /// VisibleIndex is given a non-negative value.
        /// </summary>
        private bool visible = true;
        private int visibleIndex = -1;
        private int width = 75;
        private string caption;
        private RepositoryItem columnEdit;

        public string Name { get; set; }
        public string FieldName { get; set; } = "";
        public string Caption { get { return string.IsNullOrEmpty(caption) ? FieldName : caption; } set { caption = value; Changed(); } }
        public RepositoryItem ColumnEdit { get { return columnEdit; } set { columnEdit = value; Changed(); } }
        public ColumnSortMode SortMode { get; set; }
        public UnboundColumnType UnboundType { get; set; }
        public bool Visible { get { return visible; } set { visible = value; Changed(); } }
        /// <summary>
        /// Setting VisibleIndex here only stores the number and shows or hides this column, so two
        /// columns can end up with the same index. In DevExpress, the column moves to that position
        /// and the other visible columns are renumbered.
        /// </summary>
        public int VisibleIndex { get { return visible ? visibleIndex : -1; } set { visibleIndex = value; if (value < 0) visible = false; else visible = true; Changed(); } }
        public int Width { get { return width; } set { width = value; Changed(); } }
        public int MinWidth { get; set; } = 20;
        public object Tag { get; set; }
        public string ToolTip { get; set; }
        public OptionsColumn OptionsColumn { get; } = new OptionsColumn();
        public AppearanceObject AppearanceCell { get; } = new AppearanceObject();
        public AppearanceObject AppearanceHeader { get; } = new AppearanceObject();
        public FormatInfo DisplayFormat { get; } = new FormatInfo();
        /// <summary>The view whose Columns holds this column.</summary>
        public GridView View { get; internal set; }
        internal int Order;

        private void Changed() { if (View != null) View.LayoutChanged(); }
        public override string ToString() { return Caption; }
    }

    public class GridColumnCollection : IEnumerable<GridColumn>
    {
        private readonly List<GridColumn> list = new List<GridColumn>();
        private readonly GridView view;
        internal GridColumnCollection(GridView view) { this.view = view; }

        public int Count { get { return list.Count; } }
        public GridColumn this[int index] { get { return list[index]; } }
        public GridColumn this[string fieldName] { get { return ColumnByFieldName(fieldName); } }

        public GridColumn ColumnByFieldName(string fieldName) { return list.Find(c => c.FieldName == fieldName); }
        public GridColumn ColumnByName(string name) { return list.Find(c => c.Name == name); }
        public int IndexOf(GridColumn column) { return list.IndexOf(column); }

        public GridColumn Add(GridColumn column)
        {
            column.View = view;
            column.Order = list.Count;
            list.Add(column);
            view.LayoutChanged();
            return column;
        }

        public void AddRange(GridColumn[] columns) { foreach (GridColumn c in columns) Add(c); }

        public void Remove(GridColumn column)
        {
            if (list.Remove(column)) { column.View = null; view.LayoutChanged(); }
        }

        public void Clear() { list.Clear(); view.LayoutChanged(); }
        public IEnumerator<GridColumn> GetEnumerator() { return list.GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return list.GetEnumerator(); }
    }

    public class GridColumnSortInfo
    {
        public GridColumnSortInfo(GridColumn column, ColumnSortOrder sortOrder) { Column = column; SortOrder = sortOrder; }
        public GridColumn Column { get; private set; }
        public ColumnSortOrder SortOrder { get; set; }
    }

    /// <summary>
    /// This is a plain List, so adding or removing sort infos neither re-sorts the view nor
    /// notifies it. In DevExpress, a change to a view's SortInfo re-sorts the rows.
    /// </summary>
    public class GridColumnSortInfoCollection : List<GridColumnSortInfo>
    {
        public void AddRange(GridColumnSortInfo[] infos) { base.AddRange(infos); }
    }
}

namespace DevExpress.XtraGrid.Views.Base
{
    public enum ShowFilterPanelMode { Default, ShowAlways, Never }

    [Flags]
    public enum GridRowCellState { Default = 0, Focused = 1, Selected = 2, GridFocused = 4, Pressed = 8, Hot = 16, Dirty = 32 }

    public class CustomColumnDisplayTextEventArgs : EventArgs
    {
        public CustomColumnDisplayTextEventArgs(int rowHandle, GridColumn column, object value)
        {
            RowHandle = rowHandle; Column = column; Value = value;
            // DisplayText starts as the plain ToString of the value, or empty for null, and
            // ignores the column's DisplayFormat and ColumnEdit. In DevExpress, the handler
            // receives the text already formatted for display.
            DisplayText = value == null ? "" : value.ToString();
            ListSourceRowIndex = column != null && column.View != null ? column.View.GetDataSourceRowIndex(rowHandle) : rowHandle;
        }
        public int RowHandle { get; private set; }
        public GridColumn Column { get; private set; }
        public object Value { get; private set; }
        public string DisplayText { get; set; }
        public int ListSourceRowIndex { get; private set; }
    }
    public delegate void CustomColumnDisplayTextEventHandler(object sender, CustomColumnDisplayTextEventArgs e);

    public class FocusedRowChangedEventArgs : EventArgs
    {
        public FocusedRowChangedEventArgs(int prevFocusedRowHandle, int focusedRowHandle) { PrevFocusedRowHandle = prevFocusedRowHandle; FocusedRowHandle = focusedRowHandle; }
        public int PrevFocusedRowHandle { get; private set; }
        public int FocusedRowHandle { get; private set; }
    }
    public delegate void FocusedRowChangedEventHandler(object sender, FocusedRowChangedEventArgs e);

    public class CellValueChangedEventArgs : EventArgs
    {
        public CellValueChangedEventArgs(int rowHandle, GridColumn column, object value) { RowHandle = rowHandle; Column = column; Value = value; }
        public int RowHandle { get; private set; }
        public GridColumn Column { get; private set; }
        public object Value { get; private set; }
    }
    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);

    public class ValidateRowEventArgs : EventArgs
    {
        public ValidateRowEventArgs(int rowHandle, object row) { RowHandle = rowHandle; Row = row; }
        public int RowHandle { get; private set; }
        public object Row { get; private set; }
        public bool Valid { get; set; } = true;
        public string ErrorText { get; set; } = "";
    }
    public delegate void ValidateRowEventHandler(object sender, ValidateRowEventArgs e);

    public class InvalidRowExceptionEventArgs : EventArgs
    {
        public InvalidRowExceptionEventArgs(int rowHandle, string errorText) { RowHandle = rowHandle; ErrorText = errorText; }
        public int RowHandle { get; private set; }
        public string ErrorText { get; set; }
        public ExceptionMode ExceptionMode { get; set; } = ExceptionMode.DisplayError;
    }
    public delegate void InvalidRowExceptionEventHandler(object sender, InvalidRowExceptionEventArgs e);

    public class RowFilterEventArgs : EventArgs
    {
        public RowFilterEventArgs(int listSourceRow) { ListSourceRow = listSourceRow; }
        public int ListSourceRow { get; private set; }
        public bool Visible { get; set; } = true;
        public bool Handled { get; set; }
    }
    public delegate void RowFilterEventHandler(object sender, RowFilterEventArgs e);

    public class CustomColumnDataEventArgs : EventArgs
    {
        public CustomColumnDataEventArgs(GridColumn column, int listSourceRowIndex, int rowHandle, object value, bool isGet)
        {
            Column = column; ListSourceRowIndex = listSourceRowIndex; RowHandle = rowHandle; Value = value; IsGetData = isGet;
        }
        public GridColumn Column { get; private set; }
        public int ListSourceRowIndex { get; private set; }
        public int RowHandle { get; private set; }
        public object Value { get; set; }
        public bool IsGetData { get; private set; }
        public bool IsSetData { get { return !IsGetData; } }
    }
    public delegate void CustomColumnDataEventHandler(object sender, CustomColumnDataEventArgs e);

    public class RowCellCustomDrawEventArgs : EventArgs
    {
        public RowCellCustomDrawEventArgs(GraphicsCache cache, Rectangle bounds, AppearanceObject appearance, int rowHandle, GridColumn column, object cellValue, string displayText)
        {
            Cache = cache; Bounds = bounds; Appearance = appearance; RowHandle = rowHandle; Column = column; CellValue = cellValue; DisplayText = displayText;
        }
        public GraphicsCache Cache { get; private set; }
        public Graphics Graphics { get { return Cache.Graphics; } }
        public Rectangle Bounds { get; private set; }
        public AppearanceObject Appearance { get; private set; }
        public int RowHandle { get; private set; }
        public GridColumn Column { get; private set; }
        public object CellValue { get; private set; }
        public string DisplayText { get; set; }
        public bool Handled { get; set; }
    }
    public delegate void RowCellCustomDrawEventHandler(object sender, RowCellCustomDrawEventArgs e);

    /// <summary>Base of grid views: a named component attached to a GridControl.</summary>
    public class BaseView : Component, ISupportInitialize
    {
        public string Name { get; set; }
        public virtual GridControl GridControl { get; set; }
        /// <summary>
        /// BeginInit and EndInit do nothing in this stub. In DevExpress, they bracket
        /// initialization so that layout updates wait until EndInit.
        /// </summary>
        public void BeginInit() { }
        public virtual void EndInit() { }
    }
}

namespace DevExpress.XtraGrid.Views.Base.ViewInfo
{
    public class BaseViewInfo
    {
    }
}

namespace DevExpress.XtraGrid.Drawing
{
    /// <summary>Header cell of one column as laid out on screen.</summary>
    public class GridColumnInfoArgs
    {
        public GridColumnInfoArgs(GridColumn column, Rectangle bounds, string caption, AppearanceObject appearance)
        {
            Column = column; Bounds = bounds; Caption = caption; Appearance = appearance;
        }
        public GridColumn Column { get; private set; }
        public Rectangle Bounds { get; private set; }
        public string Caption { get; private set; }
        public AppearanceObject Appearance { get; private set; }
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public enum NewItemRowPosition { None, Top, Bottom }
    public enum DrawFocusRectStyle { None, CellFocus, RowFocus, RowFullFocus }

    public class InitNewRowEventArgs : EventArgs
    {
        public InitNewRowEventArgs(int rowHandle) { RowHandle = rowHandle; }
        public int RowHandle { get; private set; }
    }
    public delegate void InitNewRowEventHandler(object sender, InitNewRowEventArgs e);

    public class GridMenuEventArgs : EventArgs
    {
        public GridMenuEventArgs(GridHitInfo hitInfo) { HitInfo = hitInfo; }
        public GridHitInfo HitInfo { get; private set; }
        public DevExpress.XtraGrid.Menu.GridViewMenu Menu { get; set; }
        public bool Allow { get; set; } = true;
    }
    public delegate void GridMenuEventHandler(object sender, GridMenuEventArgs e);

    public class RowStyleEventArgs : EventArgs
    {
        public RowStyleEventArgs(int rowHandle, GridRowCellState state, AppearanceObject appearance) { RowHandle = rowHandle; State = state; Appearance = appearance; }
        public int RowHandle { get; private set; }
        public GridRowCellState State { get; private set; }
        public AppearanceObject Appearance { get; private set; }
    }
    public delegate void RowStyleEventHandler(object sender, RowStyleEventArgs e);

    public class CustomRowCellEditEventArgs : EventArgs
    {
        public CustomRowCellEditEventArgs(int rowHandle, GridColumn column, RepositoryItem item) { RowHandle = rowHandle; Column = column; RepositoryItem = item; }
        public int RowHandle { get; private set; }
        public GridColumn Column { get; private set; }
        public RepositoryItem RepositoryItem { get; set; }
    }
    public delegate void CustomRowCellEditEventHandler(object sender, CustomRowCellEditEventArgs e);

    public class GridViewAppearances
    {
        public AppearanceObject Row { get; } = new AppearanceObject();
        public AppearanceObject FocusedRow { get; } = new AppearanceObject();
        public AppearanceObject SelectedRow { get; } = new AppearanceObject();
        public AppearanceObject HeaderPanel { get; } = new AppearanceObject();
        public AppearanceObject Empty { get; } = new AppearanceObject();
        public AppearanceObject EvenRow { get; } = new AppearanceObject();
        public AppearanceObject OddRow { get; } = new AppearanceObject();
    }

    public class GridOptionsBehavior
    {
        public bool AutoPopulateColumns { get; set; } = true;
        public bool AutoUpdateTotalSummary { get; set; } = true;
        public bool Editable { get; set; } = true;
        public bool ReadOnly { get; set; }
        public bool KeepGroupExpandedOnSorting { get; set; } = true;
    }
    public class GridOptionsCustomization
    {
        public bool AllowColumnMoving { get; set; } = true;
        public bool AllowColumnResizing { get; set; } = true;
        public bool AllowFilter { get; set; } = true;
        public bool AllowGroup { get; set; } = true;
        public bool AllowSort { get; set; } = true;
    }
    public class GridOptionsDetail
    {
        public bool AllowZoomDetail { get; set; } = true;
        public bool EnableMasterViewMode { get; set; } = true;
        public bool ShowDetailTabs { get; set; } = true;
        public bool SmartDetailExpand { get; set; } = true;
    }
    public class GridOptionsFilter
    {
        public bool AllowColumnMRUFilterList { get; set; } = true;
        public bool AllowFilterEditor { get; set; } = true;
        public bool AllowMRUFilterList { get; set; } = true;
    }
    public class GridOptionsHint
    {
        public bool ShowCellHints { get; set; } = true;
        public bool ShowColumnHeaderHints { get; set; } = true;
    }
    public class GridOptionsMenu
    {
        public bool EnableColumnMenu { get; set; } = true;
        public bool EnableFooterMenu { get; set; } = true;
        public bool EnableGroupPanelMenu { get; set; } = true;
    }
    public class GridOptionsNavigation
    {
        public bool AutoMoveRowFocus { get; set; } = true;
    }
    public class GridOptionsSelection
    {
        public bool EnableAppearanceFocusedCell { get; set; } = true;
        public bool EnableAppearanceFocusedRow { get; set; } = true;
        public bool EnableAppearanceHideSelection { get; set; } = true;
        public bool MultiSelect { get; set; }
    }
    public class GridOptionsView
    {
        public NewItemRowPosition NewItemRowPosition { get; set; }
        public bool ShowGroupPanel { get; set; } = true;
        public bool ShowIndicator { get; set; } = true;
        public bool ShowPreviewLines { get; set; } = true;
        public bool ShowColumnHeaders { get; set; } = true;
        public ShowFilterPanelMode ShowFilterPanelMode { get; set; }
    }
}

namespace DevExpress.XtraGrid.Views.Grid.ViewInfo
{
    public enum GridHitTest { None, Column, ColumnButton, ColumnEdge, ColumnPanel, RowCell, RowIndicator, Row, EmptyRow, VScrollBar, HScrollBar }

    public class GridHitInfo
    {
        public GridHitTest HitTest { get; internal set; }
        public int RowHandle { get; internal set; } = GridControl.InvalidRowHandle;
        public GridColumn Column { get; internal set; }
        public bool InRow { get { return HitTest == GridHitTest.RowCell || HitTest == GridHitTest.RowIndicator || HitTest == GridHitTest.Row; } }
        public bool InRowCell { get { return HitTest == GridHitTest.RowCell; } }
        public bool InColumn { get { return HitTest == GridHitTest.Column || HitTest == GridHitTest.ColumnButton; } }
    }

    public class GridRowInfo
    {
        public GridRowInfo(int rowHandle, Rectangle bounds) { RowHandle = rowHandle; Bounds = bounds; }
        public int RowHandle { get; private set; }
        public Rectangle Bounds { get; private set; }
    }

    public class GridViewRects
    {
        public Rectangle ColumnPanel { get; internal set; }
        public Rectangle Rows { get; internal set; }
        public Rectangle Client { get; internal set; }
    }

    /// <summary>Screen layout of a grid view: header panel, rows area, header cells (first one the row indicator) and shown rows.</summary>
    public class GridViewInfo : DevExpress.XtraGrid.Views.Base.ViewInfo.BaseViewInfo
    {
        public GridViewRects ViewRects { get; } = new GridViewRects();
        public List<DevExpress.XtraGrid.Drawing.GridColumnInfoArgs> ColumnsInfo { get; } = new List<DevExpress.XtraGrid.Drawing.GridColumnInfoArgs>();
        public List<GridRowInfo> RowsInfo { get; } = new List<GridRowInfo>();
    }
}

namespace DevExpress.XtraGrid.Menu
{
    /// <summary>Context menu of a grid view, filled by ShowGridMenu handlers.</summary>
    public class GridViewMenu : DXPopupMenu
    {
        public GridViewMenu(GridView view) { View = view; }
        public GridView View { get; private set; }
    }
}

namespace DevExpress.XtraGrid.Views.BandedGrid
{
    /// <summary>Banded view; only its namespace is imported by callers.</summary>
    public class BandedGridView : GridView { }
}

namespace DevExpress.XtraGrid.Views.Layout
{
    /// <summary>Layout view; only its namespace is imported by callers.</summary>
    public class LayoutView : GridView { }
}
