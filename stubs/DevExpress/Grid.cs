// Stand-in for DevExpress.XtraGrid.GridControl and DevExpress.XtraGrid.Views.Grid.GridView, over a
// Windows Forms DataGridView in virtual mode. The view maps row handles (shown order after the
// CustomRowFilter event and SortInfo) to indices of the bound list, reads bound columns through the
// row objects' properties and unbound ones through CustomUnboundColumnData, shows texts through the
// repository items and CustomColumnDisplayText, edits cells (text, check, combo, colour dialog,
// popup container, button click), adds rows (InitNewRow), validates rows, and raises the mouse,
// focus, style, draw and menu events the callers handle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Drawing;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace DevExpress.XtraGrid
{
    /// <summary>
    /// Imitates GridControl and GridView over a DataGridView in virtual mode, with no grouping,
    /// master-detail or filter panel. Setting DataSource or attaching the view calls SetList, which
    /// hooks ListChanged and calls RefreshData. RefreshData rebuilds the handles list (filtered
    /// list indices, then sorted) and sets the DataGridView row count. SyncColumns mirrors the
    /// visible GridColumns into the shown list and into DataGridView columns at the same indices,
    /// so a DataGridView row or column index is used directly as a row handle or shown-column
    /// index. Cell reads, pushes, formatting, parsing, painting and edit starts all go through
    /// repository items and the view's events.
    /// </summary>
    public class EmbeddedNavigator
    {
        public string Name { get; set; }
    }

    /// <summary>The grid control: hosts the DataGridView that its MainView drives.</summary>
    public class GridControl : UserControl, ISupportInitialize
    {
        public const int InvalidRowHandle = int.MinValue;
        public const int NewItemRowHandle = int.MinValue + 1;

        private GridView mainView;
        private object dataSource;
        internal readonly DataGridView Grid;

        public GridControl()
        {
            Grid = new DataGridView();
            Grid.Dock = DockStyle.Fill;
            Grid.VirtualMode = true;
            Grid.AutoGenerateColumns = false;
            Grid.AllowUserToAddRows = false;
            Grid.AllowUserToDeleteRows = false;
            Grid.AllowUserToResizeRows = false;
            Grid.RowHeadersWidth = 20;
            Grid.BackgroundColor = SystemColors.Window;
            Grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            Grid.MultiSelect = false;
            Grid.EditMode = DataGridViewEditMode.EditOnKeystrokeOrF2;
            Controls.Add(Grid);
        }

        public EmbeddedNavigator EmbeddedNavigator { get; } = new EmbeddedNavigator();
        public RepositoryItemCollection RepositoryItems { get; } = new RepositoryItemCollection();
        public ViewCollection ViewCollection { get; } = new ViewCollection();

        public GridView MainView
        {
            get { return mainView; }
            set
            {
                mainView = value;
                if (value != null && value.GridControl != this)
                    value.GridControl = this;
            }
        }

        /// <summary>The bound list (IList, IListSource or BindingSource); returned as it was set.</summary>
        public object DataSource
        {
            get { return dataSource; }
            set
            {
                dataSource = value;
                if (mainView != null) mainView.SetList(value);
            }
        }

        public override void Refresh()
        {
            if (mainView != null) mainView.RefreshData();
            base.Refresh();
        }

        public void BeginInit() { }
        public void EndInit() { if (mainView != null) mainView.LayoutChanged(); }
    }

    public class ViewCollection : List<DevExpress.XtraGrid.Views.Base.BaseView>
    {
        public void AddRange(DevExpress.XtraGrid.Views.Base.BaseView[] views) { base.AddRange(views); }
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public class GridView : BaseView
    {
        private GridControl grid;
        private DataGridView dgv;
        private IList list;
        private PropertyDescriptorCollection props;
        private IBindingList bindingList;
        private readonly List<int> handles = new List<int>();
        private readonly List<GridColumn> shown = new List<GridColumn>();
        private readonly Dictionary<long, string> errors = new Dictionary<long, string>();
        private int updateLock, lastFocused = GridControl.InvalidRowHandle, lastRowCount;
        private bool addingRow, rebuilding;
        private int pendingNew = -1;

        public GridView()
        {
            Columns = new GridColumnCollection(this);
        }

        public GridColumnCollection Columns { get; private set; }
        /// <summary>The list the grid control is bound to.</summary>
        public object DataSource { get { return grid == null ? null : grid.DataSource; } }
        public GridColumnSortInfoCollection SortInfo { get; } = new GridColumnSortInfoCollection();
        public GridViewAppearances Appearance { get; } = new GridViewAppearances();
        public GridOptionsBehavior OptionsBehavior { get; } = new GridOptionsBehavior();
        public GridOptionsCustomization OptionsCustomization { get; } = new GridOptionsCustomization();
        public GridOptionsDetail OptionsDetail { get; } = new GridOptionsDetail();
        public GridOptionsFilter OptionsFilter { get; } = new GridOptionsFilter();
        public GridOptionsHint OptionsHint { get; } = new GridOptionsHint();
        public GridOptionsMenu OptionsMenu { get; } = new GridOptionsMenu();
        public GridOptionsNavigation OptionsNavigation { get; } = new GridOptionsNavigation();
        public GridOptionsSelection OptionsSelection { get; } = new GridOptionsSelection();
        public GridOptionsView OptionsView { get; } = new GridOptionsView();
        public BorderStyles BorderStyle { get; set; }
        public DrawFocusRectStyle FocusRectStyle { get; set; }
        /// <summary>
        /// GroupFormat is only stored. The stub builds no group rows, so every row handle here is a
        /// data row from 0 to RowCount-1, whereas DevExpress gives group rows negative handles.
        /// </summary>
        public string GroupFormat { get; set; }

        public event InitNewRowEventHandler InitNewRow;
        public event GridMenuEventHandler ShowGridMenu;
        public event MouseEventHandler MouseDown;
        public event MouseEventHandler MouseUp;
        public event MouseEventHandler MouseMove;
        public event EventHandler Click;
        public event EventHandler DoubleClick;
        public event CustomColumnDisplayTextEventHandler CustomColumnDisplayText;
        public event FocusedRowChangedEventHandler FocusedRowChanged;
        public event RowStyleEventHandler RowStyle;
        public event CancelEventHandler ShowingEditor;
        public event CellValueChangedEventHandler CellValueChanged;
        public event ValidateRowEventHandler ValidateRow;
        public event InvalidRowExceptionEventHandler InvalidRowException;
        public event CustomRowCellEditEventHandler CustomRowCellEdit;
        public event RowFilterEventHandler CustomRowFilter;
        public event CustomColumnDataEventHandler CustomUnboundColumnData;
        public event RowCellCustomDrawEventHandler CustomDrawCell;
        public event EventHandler RowCountChanged;

        public override GridControl GridControl
        {
            get { return grid; }
            set
            {
                if (grid == value) return;
                grid = value;
                if (grid == null) return;
                if (grid.MainView != this) grid.MainView = this;
                Attach(grid.Grid);
                SetList(grid.DataSource);
            }
        }

        #region data

        internal void SetList(object source)
        {
            if (bindingList != null) bindingList.ListChanged -= OnListChanged;
            list = null; bindingList = null; props = null;
            if (source is IListSource) list = ((IListSource)source).GetList();
            else list = source as IList;
            if (list != null)
            {
                props = ListBindingHelper.GetListItemProperties(list);
                bindingList = list as IBindingList;
                if (bindingList != null) bindingList.ListChanged += OnListChanged;
            }
            if (OptionsBehavior.AutoPopulateColumns && Columns.Count == 0 && props != null)
                foreach (PropertyDescriptor pd in props)
                    Columns.Add(new GridColumn { FieldName = pd.Name, Name = "col" + pd.Name });
            RefreshData();
        }

        private void OnListChanged(object sender, ListChangedEventArgs e)
        {
            if (addingRow) return;
            if (dgv != null && dgv.IsHandleCreated && dgv.InvokeRequired)
                dgv.BeginInvoke(new Action(RefreshData));
            else
                RefreshData();
        }

        private Type ItemType()
        {
            if (list == null) return null;
            return ListBindingHelper.GetListItemType(list);
        }

        private PropertyDescriptor Prop(GridColumn column)
        {
            if (props == null || column == null || string.IsNullOrEmpty(column.FieldName) || column.UnboundType != UnboundColumnType.Bound)
                return null;
            return props.Find(column.FieldName, false);
        }

        /// <summary>Rebuilds the handle-to-list map (filter, then sort) and the shown row count.</summary>
        public void RefreshData()
        {
            if (updateLock > 0 || rebuilding) return;
            rebuilding = true;
            try
            {
                handles.Clear();
                if (list != null)
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (CustomRowFilter != null)
                        {
                            RowFilterEventArgs fe = new RowFilterEventArgs(i);
                            CustomRowFilter(this, fe);
                            if (fe.Handled && !fe.Visible) continue;
                        }
                        handles.Add(i);
                    }
                    if (SortInfo.Count > 0)
                        SortHandles();
                }
                if (dgv != null)
                {
                    if (shown.Count == 0) SyncColumns();
                    bool canAdd = OptionsView.NewItemRowPosition != NewItemRowPosition.None && OptionsBehavior.Editable && list != null && !list.IsFixedSize && !list.IsReadOnly;
                    dgv.AllowUserToAddRows = false;
                    dgv.RowCount = handles.Count;
                    dgv.AllowUserToAddRows = canAdd && shown.Count > 0;
                    dgv.Invalidate();
                }
            }
            finally { rebuilding = false; }
            if (handles.Count != lastRowCount)
            {
                lastRowCount = handles.Count;
                if (RowCountChanged != null) RowCountChanged(this, EventArgs.Empty);
            }
            CheckFocusChange();
        }

        private void SortHandles()
        {
            List<KeyValuePair<int, object[]>> keyed = new List<KeyValuePair<int, object[]>>();
            for (int h = 0; h < handles.Count; h++)
            {
                object[] keys = new object[SortInfo.Count];
                for (int k = 0; k < SortInfo.Count; k++)
                {
                    GridColumn c = SortInfo[k].Column;
                    object v = GetListValue(handles[h], h, c);
                    keys[k] = c.SortMode == ColumnSortMode.DisplayText ? (object)GetDisplayText(h, c, v) : v;
                }
                keyed.Add(new KeyValuePair<int, object[]>(handles[h], keys));
            }
            // stable: ties keep list order
            List<int> order = new List<int>();
            for (int i = 0; i < keyed.Count; i++) order.Add(i);
            order.Sort((a, b) =>
            {
                for (int k = 0; k < SortInfo.Count; k++)
                {
                    if (SortInfo[k].SortOrder == ColumnSortOrder.None) continue;
                    int r = CompareValues(keyed[a].Value[k], keyed[b].Value[k]);
                    if (SortInfo[k].SortOrder == ColumnSortOrder.Descending) r = -r;
                    if (r != 0) return r;
                }
                return a.CompareTo(b);
            });
            handles.Clear();
            foreach (int i in order) handles.Add(keyed[i].Key);
        }

        private static int CompareValues(object a, object b)
        {
            if (a == null) return b == null ? 0 : -1;
            if (b == null) return 1;
            if (a.GetType() == b.GetType() && a is IComparable) return ((IComparable)a).CompareTo(b);
            return string.Compare(a.ToString(), b.ToString(), StringComparison.CurrentCulture);
        }

        public void BeginDataUpdate() { updateLock++; }
        public void EndDataUpdate() { if (--updateLock <= 0) { updateLock = 0; RefreshData(); } }
        /// <summary>
        /// In DevExpress, BeginUpdate only holds back repainting. Here it also holds back
        /// RefreshData, exactly like BeginDataUpdate, so list changes made between BeginUpdate and
        /// EndUpdate reach the grid only at EndUpdate.
        /// </summary>
        public void BeginUpdate() { BeginDataUpdate(); }
        public void EndUpdate() { EndDataUpdate(); }

        public int RowCount { get { return handles.Count; } }
        public int DataRowCount { get { return handles.Count; } }

        public bool IsValidRowHandle(int rowHandle) { return rowHandle >= 0 && rowHandle < handles.Count; }

        public int GetDataSourceRowIndex(int rowHandle)
        {
            return IsValidRowHandle(rowHandle) ? handles[rowHandle] : GridControl.InvalidRowHandle;
        }

        public int GetRowHandle(int dataSourceIndex)
        {
            int h = handles.IndexOf(dataSourceIndex);
            return h < 0 ? GridControl.InvalidRowHandle : h;
        }

        public object GetRow(int rowHandle)
        {
            return IsValidRowHandle(rowHandle) ? list[handles[rowHandle]] : null;
        }

        public object GetFocusedRow() { return GetRow(FocusedRowHandle); }

        public object GetRowCellValue(int rowHandle, GridColumn column)
        {
            if (!IsValidRowHandle(rowHandle) || column == null) return null;
            return GetListValue(handles[rowHandle], rowHandle, column);
        }

        public object GetRowCellValue(int rowHandle, string fieldName)
        {
            return GetRowCellValue(rowHandle, Columns.ColumnByFieldName(fieldName));
        }

        private object GetListValue(int listIndex, int rowHandle, GridColumn column)
        {
            PropertyDescriptor pd = Prop(column);
            if (pd != null) return pd.GetValue(list[listIndex]);
            CustomColumnDataEventArgs e = new CustomColumnDataEventArgs(column, listIndex, rowHandle, null, true);
            if (CustomUnboundColumnData != null) CustomUnboundColumnData(this, e);
            return e.Value;
        }

        public void SetRowCellValue(int rowHandle, GridColumn column, object value)
        {
            if (!IsValidRowHandle(rowHandle) || column == null) return;
            int listIndex = handles[rowHandle];
            PropertyDescriptor pd = Prop(column);
            if (pd != null)
            {
                if (pd.IsReadOnly) return;
                pd.SetValue(list[listIndex], ConvertTo(value, pd.PropertyType));
            }
            else if (CustomUnboundColumnData != null)
                CustomUnboundColumnData(this, new CustomColumnDataEventArgs(column, listIndex, rowHandle, value, false));
            if (CellValueChanged != null) CellValueChanged(this, new CellValueChangedEventArgs(rowHandle, column, value));
            RefreshRow(rowHandle);
        }

        public void SetRowCellValue(int rowHandle, string fieldName, object value)
        {
            SetRowCellValue(rowHandle, Columns.ColumnByFieldName(fieldName), value);
        }

        private static object ConvertTo(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value)) return value;
            Type t = Nullable.GetUnderlyingType(type) ?? type;
            if (value is string)
            {
                TypeConverter tc = TypeDescriptor.GetConverter(t);
                if (tc != null && tc.CanConvertFrom(typeof(string)))
                    return tc.ConvertFromString(null, CultureInfo.CurrentCulture, (string)value);
            }
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(t))
                return Convert.ChangeType(value, t, CultureInfo.CurrentCulture);
            TypeConverter conv = TypeDescriptor.GetConverter(t);
            if (conv.CanConvertFrom(value.GetType())) return conv.ConvertFrom(value);
            return value;
        }

        public void DeleteRow(int rowHandle)
        {
            if (!IsValidRowHandle(rowHandle)) return;
            int listIndex = handles[rowHandle];
            list.RemoveAt(listIndex);
            if (bindingList == null) RefreshData();
        }

        public void AddNewRow()
        {
            int h = AddItem();
            if (h >= 0) { RefreshData(); FocusedRowHandle = h; }
        }

        /// <summary>Appends a new row object to the list and raises InitNewRow; returns its handle or -1.</summary>
        private int AddItem()
        {
            if (list == null) return -1;
            addingRow = true;
            try
            {
                if (bindingList != null && bindingList.AllowNew) bindingList.AddNew();
                else
                {
                    Type t = ItemType();
                    if (t == null || t.IsAbstract || (t.IsClass && t.GetConstructor(Type.EmptyTypes) == null)) return -1;
                    list.Add(Activator.CreateInstance(t));
                }
                if (bindingList is ICancelAddNew) ((ICancelAddNew)bindingList).EndNew(list.Count - 1);
            }
            catch (Exception) { return -1; }
            finally { addingRow = false; }
            handles.Add(list.Count - 1);
            lastRowCount = handles.Count;
            int handle = handles.Count - 1;
            if (InitNewRow != null) InitNewRow(this, new InitNewRowEventArgs(handle));
            return handle;
        }

        #endregion

        #region layout and focus

        public int FocusedRowHandle
        {
            get
            {
                if (dgv == null || dgv.CurrentCell == null) return GridControl.InvalidRowHandle;
                int r = dgv.CurrentCell.RowIndex;
                return r < handles.Count ? r : GridControl.NewItemRowHandle;
            }
            set
            {
                if (dgv == null) return;
                try
                {
                    if (!IsValidRowHandle(value) || shown.Count == 0)
                        dgv.CurrentCell = null;
                    else
                    {
                        int col = dgv.CurrentCell != null ? dgv.CurrentCell.ColumnIndex : FirstVisibleColumn();
                        dgv.CurrentCell = dgv[col, value];
                    }
                }
                catch (InvalidOperationException) { }
                CheckFocusChange();
            }
        }

        private int FirstVisibleColumn()
        {
            foreach (DataGridViewColumn c in dgv.Columns) if (c.Visible) return c.Index;
            return 0;
        }

        public GridColumn FocusedColumn
        {
            get { return dgv == null || dgv.CurrentCell == null ? null : ColumnAt(dgv.CurrentCell.ColumnIndex); }
            set
            {
                int i = shown.IndexOf(value);
                if (dgv == null || i < 0 || dgv.CurrentCell == null) return;
                dgv.CurrentCell = dgv[i, dgv.CurrentCell.RowIndex];
            }
        }

        private GridColumn ColumnAt(int index) { return index >= 0 && index < shown.Count ? shown[index] : null; }

        private void CheckFocusChange()
        {
            int now = FocusedRowHandle;
            if (now == lastFocused) return;
            int prev = lastFocused;
            lastFocused = now;
            if (FocusedRowChanged != null) FocusedRowChanged(this, new FocusedRowChangedEventArgs(prev, now));
        }

        public int TopRowIndex
        {
            get { return dgv == null || dgv.FirstDisplayedScrollingRowIndex < 0 ? 0 : dgv.FirstDisplayedScrollingRowIndex; }
            set { if (dgv != null && value >= 0 && value < dgv.RowCount) dgv.FirstDisplayedScrollingRowIndex = value; }
        }

        public int GetNextVisibleRow(int rowVisibleIndex)
        {
            return rowVisibleIndex + 1 < handles.Count ? rowVisibleIndex + 1 : GridControl.InvalidRowHandle;
        }

        public int GetVisibleRowHandle(int rowVisibleIndex) { return rowVisibleIndex; }
        public int GetVisibleIndex(int rowHandle) { return rowHandle; }

        public void InvalidateRowCell(int rowHandle, GridColumn column)
        {
            int c = shown.IndexOf(column);
            if (dgv != null && c >= 0 && rowHandle >= 0 && rowHandle < dgv.RowCount) dgv.InvalidateCell(c, rowHandle);
        }

        public void InvalidateRow(int rowHandle) { RefreshRow(rowHandle); }

        public void RefreshRow(int rowHandle)
        {
            if (dgv != null && rowHandle >= 0 && rowHandle < dgv.RowCount) dgv.InvalidateRow(rowHandle);
        }

        public void Invalidate() { if (dgv != null) dgv.Invalidate(); }

        /// <summary>Re-creates the shown columns from Columns (visible ones by VisibleIndex) and repaints.</summary>
        public void LayoutChanged()
        {
            if (dgv == null) return;
            SyncColumns();
            dgv.Invalidate();
        }

        public int ColumnPanelRowHeight
        {
            get { return dgv == null ? 0 : dgv.ColumnHeadersHeight; }
            set
            {
                if (dgv == null || value <= 0) return;
                dgv.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.EnableResizing;
                dgv.ColumnHeadersHeight = value;
            }
        }

        public int CalcColumnBestWidth(GridColumn column)
        {
            Font font = Appearance.Row.Font;
            int w = TextRenderer.MeasureText(column.Caption ?? "", font).Width + 12;
            for (int h = 0; h < handles.Count && h < 500; h++)
                w = Math.Max(w, TextRenderer.MeasureText(GetDisplayText(h, column, GetRowCellValue(h, column)), font).Width + 8);
            return w;
        }

        public void CloseEditor() { if (dgv != null && dgv.IsCurrentCellInEditMode) dgv.EndEdit(); }
        /// <summary>
        /// PostEditor always returns true here, whereas in DevExpress it returns false when the
        /// editor's value could not be posted, for example after failed validation.
        /// </summary>
        public bool PostEditor() { CloseEditor(); return true; }

        /// <summary>
        /// UpdateCurrentRow always returns true and does not itself raise ValidateRow. In
        /// DevExpress it validates the focused row and returns false when validation or saving
        /// fails.
        /// </summary>
        public bool UpdateCurrentRow()
        {
            CloseEditor();
            if (dgv != null && dgv.IsCurrentRowDirty) dgv.CommitEdit(DataGridViewDataErrorContexts.Commit);
            return true;
        }

        public void SetColumnError(GridColumn column, string errorText)
        {
            int h = FocusedRowHandle;
            int c = column == null ? -1 : shown.IndexOf(column);
            long key = ((long)h << 16) | (uint)(c & 0xFFFF);
            if (string.IsNullOrEmpty(errorText)) errors.Remove(key); else errors[key] = errorText;
            if (dgv != null) dgv.InvalidateRow(Math.Max(0, Math.Min(h, dgv.RowCount - 1)));
        }

        public GridHitInfo CalcHitInfo(Point pt) { return CalcHitInfo(pt.X, pt.Y); }

        public GridHitInfo CalcHitInfo(int x, int y)
        {
            GridHitInfo info = new GridHitInfo();
            if (dgv == null) return info;
            DataGridView.HitTestInfo hit = dgv.HitTest(x, y);
            switch (hit.Type)
            {
                case DataGridViewHitTestType.Cell:
                    info.HitTest = GridHitTest.RowCell;
                    info.RowHandle = hit.RowIndex < handles.Count ? hit.RowIndex : GridControl.NewItemRowHandle;
                    info.Column = ColumnAt(hit.ColumnIndex);
                    break;
                case DataGridViewHitTestType.RowHeader:
                    info.HitTest = GridHitTest.RowIndicator;
                    info.RowHandle = hit.RowIndex < handles.Count ? hit.RowIndex : GridControl.NewItemRowHandle;
                    break;
                case DataGridViewHitTestType.ColumnHeader:
                    info.HitTest = GridHitTest.ColumnButton;
                    info.Column = ColumnAt(hit.ColumnIndex);
                    break;
                case DataGridViewHitTestType.VerticalScrollBar: info.HitTest = GridHitTest.VScrollBar; break;
                case DataGridViewHitTestType.HorizontalScrollBar: info.HitTest = GridHitTest.HScrollBar; break;
                case DataGridViewHitTestType.None:
                    info.HitTest = y > dgv.ColumnHeadersHeight ? GridHitTest.EmptyRow : GridHitTest.None;
                    break;
            }
            return info;
        }

        /// <summary>The current screen layout (header panel, rows area, header cells after the indicator, shown rows).</summary>
        public GridViewInfo GetViewInfo()
        {
            GridViewInfo vi = new GridViewInfo();
            if (dgv == null) return vi;
            Rectangle client = dgv.DisplayRectangle;
            int headerH = dgv.ColumnHeadersVisible ? dgv.ColumnHeadersHeight : 0;
            vi.ViewRects.Client = client;
            vi.ViewRects.ColumnPanel = new Rectangle(client.X, client.Y, client.Width, headerH);
            int rowsBottom = client.Y + headerH;
            for (int r = Math.Max(0, dgv.FirstDisplayedScrollingRowIndex); r >= 0 && r < handles.Count; r++)
            {
                Rectangle rr = dgv.GetRowDisplayRectangle(r, false);
                if (rr.Height == 0) break;
                vi.RowsInfo.Add(new GridRowInfo(r, rr));
                rowsBottom = rr.Bottom;
            }
            vi.ViewRects.Rows = new Rectangle(client.X, client.Y + headerH, client.Width, rowsBottom - client.Y - headerH);
            int indW = dgv.RowHeadersVisible ? dgv.RowHeadersWidth : 0;
            vi.ColumnsInfo.Add(new GridColumnInfoArgs(null, new Rectangle(client.X, client.Y, indW, headerH), "", Appearance.HeaderPanel));
            for (int i = 0; i < shown.Count; i++)
            {
                if (!dgv.Columns[i].Visible) continue;
                Rectangle cr = dgv.GetColumnDisplayRectangle(i, false);
                cr.Height = headerH; cr.Y = client.Y;
                vi.ColumnsInfo.Add(new GridColumnInfoArgs(shown[i], cr, shown[i].Caption, shown[i].AppearanceHeader.Options.UseFont ? shown[i].AppearanceHeader : Appearance.HeaderPanel));
            }
            return vi;
        }

        #endregion

        #region DataGridView plumbing

        private void Attach(DataGridView grid)
        {
            if (dgv == grid) return;
            dgv = grid;
            dgv.CellValueNeeded += (s, e) => { if (e.RowIndex < handles.Count) e.Value = GetRowCellValue(e.RowIndex, ColumnAt(e.ColumnIndex)); };
            dgv.CellValuePushed += Dgv_CellValuePushed;
            dgv.CellFormatting += Dgv_CellFormatting;
            dgv.CellParsing += Dgv_CellParsing;
            dgv.CellPainting += Dgv_CellPainting;
            dgv.CellBeginEdit += Dgv_CellBeginEdit;
            dgv.CellErrorTextNeeded += (s, e) =>
            {
                string t;
                if (errors.TryGetValue(((long)e.RowIndex << 16) | (uint)(e.ColumnIndex & 0xFFFF), out t)) e.ErrorText = t;
            };
            dgv.RowErrorTextNeeded += (s, e) =>
            {
                string t;
                if (errors.TryGetValue(((long)e.RowIndex << 16) | 0xFFFF, out t)) e.ErrorText = t;
            };
            dgv.NewRowNeeded += (s, e) => { int h = AddItem(); pendingNew = h >= 0 ? handles[h] : -1; };
            dgv.RowValidated += (s, e) => pendingNew = -1;
            dgv.CancelRowEdit += (s, e) =>
            {
                // Escape on a new row drops the row object again
                if (pendingNew < 0 || list == null || pendingNew >= list.Count) return;
                int index = pendingNew;
                pendingNew = -1;
                addingRow = true;
                try { list.RemoveAt(index); } finally { addingRow = false; }
                dgv.BeginInvoke(new Action(RefreshData));
            };
            dgv.RowValidating += Dgv_RowValidating;
            dgv.DataError += (s, e) => { e.ThrowException = false; e.Cancel = true; };
            dgv.CurrentCellChanged += (s, e) => { if (!rebuilding) CheckFocusChange(); };
            dgv.CurrentCellDirtyStateChanged += (s, e) =>
            {
                // check boxes and combo boxes commit at once, like the real editors
                if (dgv.CurrentCell is DataGridViewCheckBoxCell || dgv.CurrentCell is DataGridViewComboBoxCell)
                    dgv.CommitEdit(DataGridViewDataErrorContexts.Commit);
            };
            dgv.ColumnHeaderMouseClick += Dgv_ColumnHeaderMouseClick;
            dgv.MouseDown += (s, e) => { if (MouseDown != null) MouseDown(this, e); };
            dgv.MouseMove += (s, e) => { if (MouseMove != null) MouseMove(this, e); };
            dgv.MouseUp += Dgv_MouseUp;
            dgv.Click += (s, e) => { if (Click != null) Click(this, e); };
            dgv.DoubleClick += (s, e) => { if (DoubleClick != null) DoubleClick(this, e); };
            dgv.ColumnWidthChanged += (s, e) => { GridColumn c = ColumnAt(e.Column.Index); if (c != null && !syncing) c.Width = e.Column.Width; };
            SyncColumns();
        }

        private bool syncing;

        private void SyncColumns()
        {
            if (dgv == null || syncing) return;
            syncing = true;
            try
            {
                List<GridColumn> vis = new List<GridColumn>();
                foreach (GridColumn c in Columns) if (c.Visible) vis.Add(c);
                vis.Sort((a, b) =>
                {
                    int ia = a.VisibleIndex < 0 ? int.MaxValue : a.VisibleIndex, ib = b.VisibleIndex < 0 ? int.MaxValue : b.VisibleIndex;
                    return ia != ib ? ia.CompareTo(ib) : a.Order.CompareTo(b.Order);
                });
                bool same = vis.Count == shown.Count && dgv.Columns.Count == shown.Count;
                for (int i = 0; same && i < vis.Count; i++)
                    same = vis[i] == shown[i] && dgv.Columns[i].Tag == (object)vis[i].ColumnEdit;
                dgv.RowHeadersVisible = OptionsView.ShowIndicator;
                dgv.ColumnHeadersVisible = OptionsView.ShowColumnHeaders;
                dgv.ReadOnly = !OptionsBehavior.Editable || OptionsBehavior.ReadOnly;
                dgv.AllowUserToOrderColumns = OptionsCustomization.AllowColumnMoving;
                if (Appearance.Empty.Options.UseBackColor) dgv.BackgroundColor = Appearance.Empty.BackColor;
                if (Appearance.Row.Options.UseFont) dgv.DefaultCellStyle.Font = Appearance.Row.Font;
                if (OptionsSelection.EnableAppearanceFocusedRow && Appearance.FocusedRow.Options.UseBackColor)
                {
                    dgv.DefaultCellStyle.SelectionBackColor = Appearance.FocusedRow.BackColor;
                    dgv.DefaultCellStyle.SelectionForeColor = SystemColors.ControlText;
                }
                else if (!OptionsSelection.EnableAppearanceFocusedRow)
                {
                    dgv.DefaultCellStyle.SelectionBackColor = SystemColors.Window;
                    dgv.DefaultCellStyle.SelectionForeColor = SystemColors.ControlText;
                }
                if (!same)
                {
                    if (dgv.IsCurrentCellInEditMode) dgv.CancelEdit();
                    dgv.Columns.Clear();
                    shown.Clear();
                    foreach (GridColumn c in vis)
                    {
                        DataGridViewColumn dc = CreateColumn(c);
                        dc.Tag = c.ColumnEdit;
                        dgv.Columns.Add(dc);
                        shown.Add(c);
                    }
                    dgv.RowCount = 0;
                    RefreshDataCount();
                }
                for (int i = 0; i < shown.Count; i++)
                {
                    GridColumn c = shown[i];
                    DataGridViewColumn dc = dgv.Columns[i];
                    dc.HeaderText = c.Caption;
                    dc.Width = Math.Max(c.MinWidth, c.Width);
                    dc.ToolTipText = c.ToolTip ?? "";
                    dc.ReadOnly = !c.OptionsColumn.AllowEdit || c.OptionsColumn.ReadOnly || (c.ColumnEdit != null && c.ColumnEdit.ReadOnly);
                    dc.SortMode = OptionsCustomization.AllowSort && c.OptionsColumn.AllowSort != DefaultBoolean.False
                        ? DataGridViewColumnSortMode.Programmatic : DataGridViewColumnSortMode.NotSortable;
                    dc.DefaultCellStyle.Alignment = Align(c.AppearanceCell);
                    dc.HeaderCell.Style.Alignment = Align(c.AppearanceHeader);
                    GridColumnSortInfo si = SortInfo.Find(x => x.Column == c);
                    if (dc.SortMode != DataGridViewColumnSortMode.NotSortable)
                        dc.HeaderCell.SortGlyphDirection = si == null || si.SortOrder == ColumnSortOrder.None ? SortOrder.None
                            : si.SortOrder == ColumnSortOrder.Ascending ? SortOrder.Ascending : SortOrder.Descending;
                }
            }
            finally { syncing = false; }
        }

        private void RefreshDataCount()
        {
            bool canAdd = OptionsView.NewItemRowPosition != NewItemRowPosition.None && OptionsBehavior.Editable && list != null && !list.IsFixedSize && !list.IsReadOnly;
            dgv.AllowUserToAddRows = false;
            dgv.RowCount = handles.Count;
            dgv.AllowUserToAddRows = canAdd && shown.Count > 0;
        }

        private static DataGridViewContentAlignment Align(AppearanceObject a)
        {
            if (!a.Options.UseTextOptions) return DataGridViewContentAlignment.NotSet;
            switch (a.TextOptions.HAlignment)
            {
                case HorzAlignment.Center: return DataGridViewContentAlignment.MiddleCenter;
                case HorzAlignment.Far: return DataGridViewContentAlignment.MiddleRight;
                case HorzAlignment.Near: return DataGridViewContentAlignment.MiddleLeft;
                default: return DataGridViewContentAlignment.NotSet;
            }
        }

        private DataGridViewColumn CreateColumn(GridColumn c)
        {
            if (c.ColumnEdit is RepositoryItemCheckEdit)
                return new DataGridViewCheckBoxColumn();
            RepositoryItemImageComboBox combo = c.ColumnEdit as RepositoryItemImageComboBox;
            if (combo != null)
            {
                DataGridViewComboBoxColumn cc = new DataGridViewComboBoxColumn();
                // Only Description and Value reach the DataGridView combo column. SmallImages and
                // each item's ImageIndex are ignored, so no images are drawn, unlike the
                // DevExpress image combo box.
                cc.DataSource = new List<ImageComboBoxItem>(combo.Items);
                cc.DisplayMember = "Description";
                cc.ValueMember = "Value";
                cc.DisplayStyle = DataGridViewComboBoxDisplayStyle.DropDownButton;
                return cc;
            }
            return new DataGridViewTextBoxColumn();
        }

        /// <summary>The editor of one cell: the column's, as changed by CustomRowCellEdit.</summary>
        public RepositoryItem GetRowCellRepositoryItem(int rowHandle, GridColumn column)
        {
            RepositoryItem item = column == null ? null : column.ColumnEdit;
            if (CustomRowCellEdit != null && column != null)
            {
                CustomRowCellEditEventArgs e = new CustomRowCellEditEventArgs(rowHandle, column, item);
                CustomRowCellEdit(this, e);
                item = e.RepositoryItem;
            }
            return item;
        }

        public string GetRowCellDisplayText(int rowHandle, GridColumn column)
        {
            return GetDisplayText(rowHandle, column, GetRowCellValue(rowHandle, column));
        }

        private string GetDisplayText(int rowHandle, GridColumn column, object value)
        {
            RepositoryItem item = GetRowCellRepositoryItem(rowHandle, column);
            string text = item != null ? item.GetDisplayText(value) : column.DisplayFormat.Format(value);
            if (value is Color && item == null) text = ((Color)value).Name;
            if (CustomColumnDisplayText != null)
            {
                CustomColumnDisplayTextEventArgs e = new CustomColumnDisplayTextEventArgs(rowHandle, column, value);
                e.DisplayText = text;
                CustomColumnDisplayText(this, e);
                text = e.DisplayText;
            }
            return text ?? "";
        }

        private void Dgv_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            GridColumn c = ColumnAt(e.ColumnIndex);
            if (c == null || e.RowIndex < 0 || e.RowIndex >= handles.Count) return;
            if (RowStyle != null)
            {
                AppearanceObject ap = new AppearanceObject();
                GridRowCellState st = GridRowCellState.Default;
                if (dgv.Rows.SharedRow(e.RowIndex).Index >= 0 && dgv.Rows[e.RowIndex].Selected) st |= GridRowCellState.Selected;
                if (e.RowIndex == FocusedRowHandle) st |= GridRowCellState.Focused | GridRowCellState.Selected;
                RowStyle(this, new RowStyleEventArgs(e.RowIndex, st, ap));
                if (ap.Options.UseBackColor) { e.CellStyle.BackColor = ap.BackColor; e.CellStyle.SelectionBackColor = ap.BackColor; }
                if (ap.Options.UseForeColor) { e.CellStyle.ForeColor = ap.ForeColor; e.CellStyle.SelectionForeColor = ap.ForeColor; }
            }
            if (dgv.Columns[e.ColumnIndex] is DataGridViewCheckBoxColumn || dgv.Columns[e.ColumnIndex] is DataGridViewComboBoxColumn)
            {
                if (!(GetRowCellRepositoryItem(e.RowIndex, c) is RepositoryItemCheckEdit || GetRowCellRepositoryItem(e.RowIndex, c) is RepositoryItemImageComboBox))
                {
                    e.Value = GetDisplayText(e.RowIndex, c, e.Value);
                    e.FormattingApplied = true;
                }
                return;
            }
            e.Value = GetDisplayText(e.RowIndex, c, e.Value);
            e.FormattingApplied = true;
        }

        private void Dgv_CellParsing(object sender, DataGridViewCellParsingEventArgs e)
        {
            GridColumn c = ColumnAt(e.ColumnIndex);
            if (c == null || !(e.Value is string)) return;
            // Spin edits are edited as plain DataGridView text, without spin buttons or Increment
            // stepping. The typed number is only clamped and, when IsFloatValue is false, rounded.
            RepositoryItemSpinEdit spin = GetRowCellRepositoryItem(e.RowIndex, c) as RepositoryItemSpinEdit;
            PropertyDescriptor pd = Prop(c);
            try
            {
                object v = e.Value;
                if (spin != null)
                    v = spin.Clamp(decimal.Parse((string)v, NumberStyles.Float, CultureInfo.CurrentCulture));
                if (pd != null) v = ConvertTo(v, pd.PropertyType);
                e.Value = v;
                e.ParsingApplied = true;
            }
            catch (Exception) { e.ParsingApplied = false; }
        }

        private void Dgv_CellValuePushed(object sender, DataGridViewCellValueEventArgs e)
        {
            GridColumn c = ColumnAt(e.ColumnIndex);
            if (c == null || e.RowIndex >= handles.Count) return;
            RepositoryItem item = GetRowCellRepositoryItem(e.RowIndex, c);
            RepositoryItemComboBox combo = item as RepositoryItemComboBox;
            object value = e.Value;
            decimal d;
            if (item is RepositoryItemSpinEdit && value != null && decimal.TryParse(value.ToString(), NumberStyles.Float, CultureInfo.CurrentCulture, out d))
                value = ((RepositoryItemSpinEdit)item).Clamp(d);
            SetRowCellValue(e.RowIndex, c, value);
            if (combo != null) combo.RaiseSelectedValueChanged(combo);
        }

        private void Dgv_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            GridColumn c = ColumnAt(e.ColumnIndex);
            if (c == null || e.RowIndex < 0 || e.RowIndex >= handles.Count) return;
            object value = GetRowCellValue(e.RowIndex, c);
            if (CustomDrawCell != null)
            {
                AppearanceObject ap = new AppearanceObject();
                ap.BackColor = e.CellStyle.BackColor;
                ap.ForeColor = e.CellStyle.ForeColor;
                ap.Font = e.CellStyle.Font ?? dgv.Font;
                e.PaintBackground(e.ClipBounds, true);
                using (GraphicsCache cache = new GraphicsCache(e.Graphics))
                {
                    RowCellCustomDrawEventArgs a = new RowCellCustomDrawEventArgs(cache, e.CellBounds, ap, e.RowIndex, c, value, e.FormattedValue as string);
                    CustomDrawCell(this, a);
                    if (a.Handled) { e.Handled = true; return; }
                }
            }
            if (value is Color)
            {
                // colour cells show a swatch before the colour name
                e.PaintBackground(e.ClipBounds, true);
                Rectangle sw = new Rectangle(e.CellBounds.X + 3, e.CellBounds.Y + 3, Math.Min(20, e.CellBounds.Width - 6), e.CellBounds.Height - 7);
                using (SolidBrush b = new SolidBrush((Color)value)) e.Graphics.FillRectangle(b, sw);
                e.Graphics.DrawRectangle(Pens.Black, sw);
                Rectangle tr = new Rectangle(sw.Right + 4, e.CellBounds.Y, Math.Max(0, e.CellBounds.Right - sw.Right - 4), e.CellBounds.Height);
                TextRenderer.DrawText(e.Graphics, e.FormattedValue as string, e.CellStyle.Font, tr, e.CellStyle.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
                e.Handled = true;
            }
        }

        private void Dgv_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            GridColumn c = ColumnAt(e.ColumnIndex);
            if (c == null) return;
            if (ShowingEditor != null)
            {
                CancelEventArgs ce = new CancelEventArgs();
                ShowingEditor(this, ce);
                if (ce.Cancel) { e.Cancel = true; return; }
            }
            if (e.RowIndex >= handles.Count) return;
            RepositoryItem item = GetRowCellRepositoryItem(e.RowIndex, c);
            if (item == null || item.ReadOnly) { e.Cancel = item != null; return; }
            int handle = e.RowIndex;
            if (item is RepositoryItemPopupContainerEdit)
            {
                e.Cancel = true;
                ShowPopup((RepositoryItemPopupContainerEdit)item, handle, c, e.ColumnIndex);
            }
            else if (item is RepositoryItemColorEdit)
            {
                // A colour edit opens a modal ColorDialog instead of the DevExpress drop-down
                // colour palette, and ShowCustomColors, ShowSystemColors and ColorAlignment have
                // no effect.
                e.Cancel = true;
                using (ColorDialog dlg = new ColorDialog())
                {
                    object v = GetRowCellValue(handle, c);
                    if (v is Color) dlg.Color = (Color)v;
                    if (dlg.ShowDialog(grid) == DialogResult.OK) SetRowCellValue(handle, c, dlg.Color);
                }
            }
            else if (item is RepositoryItemButtonEdit && !(item is RepositoryItemSpinEdit) && !(item is RepositoryItemComboBox) && !(item is RepositoryItemDateEdit))
            {
                // A button edit never shows a text box here. Starting the edit raises ButtonClick
                // at once for its first button, or for a new Ellipsis button when there is none,
                // whereas DevExpress raises ButtonClick only when a button is pressed. Date and
                // combo editors fall through to a plain text cell, so no calendar or item list
                // drops down.
                e.Cancel = true;
                RepositoryItemButtonEdit be = (RepositoryItemButtonEdit)item;
                be.RaiseButtonClick(be, be.Buttons.Count > 0 ? be.Buttons[0] : new EditorButton());
                RefreshRow(handle);
            }
        }

        private void ShowPopup(RepositoryItemPopupContainerEdit item, int handle, GridColumn c, int colIndex)
        {
            if (item.PopupControl == null) return;
            Rectangle cell = dgv.GetCellDisplayRectangle(colIndex, handle, false);
            PopupContainerEdit edit = new PopupContainerEdit();
            edit.Properties = item;
            edit.Bounds = cell;
            object old = GetRowCellValue(handle, c);
            edit.EditValue = old;
            CancelEventArgs ce = new CancelEventArgs();
            item.RaiseQueryPopUp(edit, ce);
            if (ce.Cancel) return;
            item.PopupControl.OwnerEdit = edit;
            edit.Closed += (s, e) =>
            {
                if (!Equals(edit.EditValue, old) && IsValidRowHandle(handle))
                    SetRowCellValue(handle, c, edit.EditValue);
                edit.Dispose();
            };
            edit.ShowDropDown(item.PopupControl, dgv, dgv.PointToScreen(new Point(cell.Left, cell.Bottom)));
        }

        private void Dgv_RowValidating(object sender, DataGridViewCellCancelEventArgs e)
        {
            if (ValidateRow == null || e.RowIndex >= handles.Count) return;
            ValidateRowEventArgs ve = new ValidateRowEventArgs(e.RowIndex, GetRow(e.RowIndex));
            ValidateRow(this, ve);
            if (ve.Valid)
            {
                List<long> stale = new List<long>();
                foreach (long k in errors.Keys) if ((k >> 16) == e.RowIndex) stale.Add(k);
                foreach (long k in stale) errors.Remove(k);
                return;
            }
            InvalidRowExceptionEventArgs ie = new InvalidRowExceptionEventArgs(e.RowIndex, ve.ErrorText);
            if (InvalidRowException != null) InvalidRowException(this, ie);
            switch (ie.ExceptionMode)
            {
                case ExceptionMode.Ignore: return;
                case ExceptionMode.NoAction: e.Cancel = true; return;
                case ExceptionMode.ThrowException: throw new InvalidOperationException(ie.ErrorText);
                default:
                    e.Cancel = MessageBox.Show(grid, (ie.ErrorText ?? "") + Environment.NewLine + "Correct the value?", grid.FindForm() != null ? grid.FindForm().Text : "",
                        MessageBoxButtons.YesNo, MessageBoxIcon.Error) == DialogResult.Yes;
                    return;
            }
        }

        private void Dgv_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            GridColumn c = ColumnAt(e.ColumnIndex);
            if (e.Button != MouseButtons.Left || c == null || dgv.Columns[e.ColumnIndex].SortMode == DataGridViewColumnSortMode.NotSortable) return;
            GridColumnSortInfo si = SortInfo.Find(x => x.Column == c);
            ColumnSortOrder order = si != null && si.SortOrder == ColumnSortOrder.Ascending ? ColumnSortOrder.Descending : ColumnSortOrder.Ascending;
            SortInfo.Clear();
            SortInfo.Add(new GridColumnSortInfo(c, order));
            RefreshData();
            SyncColumns();
        }

        private void Dgv_MouseUp(object sender, MouseEventArgs e)
        {
            if (MouseUp != null) MouseUp(this, e);
            if (e.Button != MouseButtons.Right || ShowGridMenu == null) return;
            GridMenuEventArgs me = new GridMenuEventArgs(CalcHitInfo(e.X, e.Y));
            if (me.HitInfo.InRow && IsValidRowHandle(me.HitInfo.RowHandle)) FocusedRowHandle = me.HitInfo.RowHandle;
            ShowGridMenu(this, me);
            if (me.Menu != null && me.Allow && me.Menu.Items.Count > 0)
                me.Menu.Show(dgv, e.Location);
        }

        #endregion
    }
}
