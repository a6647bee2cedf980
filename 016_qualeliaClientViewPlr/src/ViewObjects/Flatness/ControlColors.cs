/*
 * Edits a working copy of the flatness color ranges in one grid and the rotor-to-color-signal
 * mapping in an embedded ControlSignals grid, then writes both back to the shared Settings.
 * LoadProperties must run before SaveProperties, because it builds the dataDyn and dataSignal
 * binding lists that SaveProperties reads. Each time the page is attached to a parent, the signal
 * rows are resized to settings.general.rotorCount. A matrix signal is stored only on the first
 * rotor entry. On load it is spread over as many rows as its dimension, and on save it is
 * collapsed back to the first row.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using qualelia.Client.Data;
using DevExpress.Utils;
using DevExpress.Utils.Menu;
using DevExpress.XtraGrid.Menu;
using qualelia.Client.View.Plr.Properties;
using qualelia.View.Utility;


namespace qualelia.Client.View.Plr.ViewObjects.Flatness
{
    /// <summary>
    /// Settings page for colors.
    /// </summary>
    internal class ControlColors : UserControl, IViewPropertyControl
    {
        /// <summary>
        /// The same Settings object is handed to ControlSignals, so both pages read and write one
        /// instance.
        /// </summary>
        private Settings settings = null;
        private IChannelIdParser idParser = null;
        private ControlSignals ctrlSignals = null;

        // BindingList does not need its own databing updates
        // we do need to call gridControl.RefreshDataSource but only
        // if the number of items changes, not if an item value changes.
        private BindingList<SettingsColor.Entry> dataDyn;
        /// <summary>
        /// Holds the SettingsRotor.Entry objects themselves, because the casts back to
        /// SettingsRotor.Entry need a reference type. Writes to IdColor during LoadProperties
        /// therefore change settings.rotor.entries at once.
        /// </summary>
        private BindingList<IControlSignalsEntry> dataSignal;

        /// <summary>
        /// Constructor. Does not initialize data-members like LoadProperties does.
        /// </summary>
        /// <param name="settings"></param>
        public ControlColors(Settings settings, IViewHost host)
        {
            InitializeComponent();

            this.settings = settings;

            // The signal grid fills the mapping group box and shares this page's settings and
            // host.
            ctrlSignals = new ControlSignals(settings, host);
            ctrlSignals.Dock = DockStyle.Fill;
            gbMapping.Controls.Add(ctrlSignals);

            idParser = (host as IViewHost3).GetService(typeof(IChannelIdParser)) as IChannelIdParser;
        }

        /// <summary>
        /// Loads the current data in the data members and allows us to use a cancel button.
        /// </summary>
        public void LoadProperties()
        {
            // Entry 0 is the default color and is left out of the grid. For example, with four
            // entries in settings, entries 1 to 3 are shown.
            dataDyn = new BindingList<SettingsColor.Entry>();
            for (int i=1; i<settings.color.entries.Count; ++i)
                dataDyn.Add(settings.color.entries[i]);
            gridControlDyn.DataSource = dataDyn;

            // The list is rebuilt on every load, so rows added or removed after an earlier load
            // are dropped.
            ctrlSignals.GridControl.DataSource = dataSignal = new BindingList<IControlSignalsEntry>();
            foreach (SettingsRotor.Entry entry in settings.rotor.entries)
                dataSignal.Add(entry);

            if (dataSignal.Count > 0)
            {
                string firstId = (dataSignal[0] as SettingsRotor.Entry).IdColor;
                // Only the first row decides matrix mode. With a matrix of dimension 3 and five
                // rotors, rows 0 to 2 get firstId and rows 3 to 4 get an empty id.
                if (idParser.GetChannelType(firstId) == ChannelType.Matrix)
                {
                    int dimension = idParser.GetChannelDimension(firstId);
                    for (int signalIndex = 0; signalIndex < dataSignal.Count; ++signalIndex)
                        (dataSignal[signalIndex] as SettingsRotor.Entry).IdColor = signalIndex < dimension ? firstId : "";
                }
            }
        }

        /// <summary>
        /// Stores the current data in the data members and allows us to use a cancel button.
        /// </summary>
        public void SaveProperties()
        {
            // the first one is always the default color, and can neither be changed nor canceled.
            settings.color.entries.RemoveRange(1, settings.color.entries.Count - 1);
            // Entry 0 stays in front, so the saved list is the default color followed by the grid
            // rows in grid order.
            settings.color.entries.AddRange(dataDyn);

            // The row count is forced to rotorCount and the mode is set before the ids are copied,
            // so every row carries IdMode 1 and the parser when it is saved.
            UpdateRotorCount();
            UpdateRotorMode();

            for (int signalIndex = 0; signalIndex < dataSignal.Count; ++signalIndex)
                settings.rotor.entries[signalIndex].IdColor = dataSignal[signalIndex].ChannelId;

            // In matrix mode only row 0 keeps the channel id and the other rows are cleared.
            // LoadProperties spreads that single id out again next time.
            if (dataSignal.Count > 0)
            {
                bool hasMatrix = idParser.GetChannelType(dataSignal[0].ChannelId) == ChannelType.Matrix;
                for (int signalIndex = 0; signalIndex < dataSignal.Count; ++signalIndex)
                    settings.rotor.entries[signalIndex].IdColor = (hasMatrix && signalIndex>0) ? "" : dataSignal[signalIndex].ChannelId;
            }
        }

        /// <summary>
        /// Called if an event wants our window to be cancelled.
        /// </summary>
        public void CancelProperties()
        {
        }

        public void CloseProperties()
        {
        }

        private void gridViewDyn_MouseDown(object sender, MouseEventArgs e)
        {
            GridView view = sender as GridView;
            GridHitInfo info = view.CalcHitInfo(e.X, e.Y);
            // A click on the empty area below the rows closes the editor and posts the current
            // row, so a pending edit reaches dataDyn.
            if (info.HitTest == GridHitTest.EmptyRow)
            {
                view.CloseEditor();
                view.UpdateCurrentRow();
            }
        }

        /// <summary>
        /// Supplies the random pass and fail colors for new rows.
        /// </summary>
        private Random rnd = new Random();

        private void gridViewDyn_InitNewRow(object sender, InitNewRowEventArgs e)
        {
            // Each default is skipped for the column the user is already typing into. Min is
            // always one less than Max, so with a RowCount of 3 a new row gets Min 2 and Max 3.
            if (gridViewDyn.FocusedColumn != colMin)
                gridViewDyn.SetRowCellValue(e.RowHandle, colMin, gridViewDyn.RowCount - 1);
            if (gridViewDyn.FocusedColumn != colMax)
                gridViewDyn.SetRowCellValue(e.RowHandle, colMax, gridViewDyn.RowCount);

            // Ok and Nok are drawn independently from the web color list, so they can turn out the
            // same.
            object[] colors = DevExpress.XtraEditors.Popup.ColorListBoxViewInfo.WebColors;
            if (gridViewDyn.FocusedColumn != colOk)
                gridViewDyn.SetRowCellValue(e.RowHandle, colOk, colors[rnd.Next(colors.Length)]);

            if (gridViewDyn.FocusedColumn != colNok)
                gridViewDyn.SetRowCellValue(e.RowHandle, colNok, colors[rnd.Next(colors.Length)]);

        }

        private void gridViewDyn_ShowGridMenu(object sender, GridMenuEventArgs e)
        {
            // Check whether the context menu has been invoked for the row handle.
            if (e.HitInfo.InRow && e.HitInfo.RowHandle != GridControl.InvalidRowHandle)
            {
                GridViewMenu menu = new GridViewMenu(gridViewDyn);

                DXMenuItem item = new DXMenuItem(Resources.Remove, new EventHandler(OnDynRemoveClick), Resources.remove_small);

                // store the row handle in the item's Tag
                item.Tag = gridViewDyn.GetDataSourceRowIndex(e.HitInfo.RowHandle);

                // Add the item to the menu. 
                menu.Items.Add(item);

                // pass the menu to the event handler
                e.Menu = menu;
            }
        }

        private void OnDynRemoveClick(object sender, EventArgs e)
        {
            // The Tag holds a data-source index despite the variable name. Removing it from the
            // BindingList updates the grid, and the settings change only on SaveProperties.
            int rowHandle = (int)(sender as DXMenuItem).Tag;

            dataDyn.RemoveAt(rowHandle);
        }

        #region signals
        /// <summary>
        /// Updates the number of rotors.
        /// </summary>
        private void UpdateRotorCount()
        {
            // If there are more rows than rotors, the surplus is removed from the tail. For
            // example, with six rows and rotorCount 4, index 4 is removed twice, since the later
            // rows shift down. If there are fewer, empty SettingsRotor.Entry rows are appended.
            int delta = dataSignal.Count - settings.general.rotorCount;
            if (delta > 0)
            {
                for (int i=0; i<delta; ++i)
                    dataSignal.RemoveAt(settings.general.rotorCount); // no settings.general.rotorCount-1

            }
            else if (delta < 0)
            {
                for (; delta < 0; ++delta)
                    dataSignal.Add(new SettingsRotor.Entry());
            }
        }

        private void UpdateRotorMode()
        {
            // New rows get the parser here as well, so every row can resolve its channel id.
            foreach (SettingsRotor.Entry entry in dataSignal)
            {
                entry.IdMode = 1;
                entry.IdParser = idParser;
            }
        }
        #endregion

        /// <summary>
        /// When the control becomes visible we'd better update Row and Col definitions.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);

            // rotorCount is read again whenever the page gets a parent, so the signal grid follows
            // the current value. RefreshData then redraws the rows whose values changed.
            if (Parent != null)
            {
                UpdateRotorCount();
                UpdateRotorMode();

                ctrlSignals.GridView.RefreshData();
            }
        }

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Builds the range grid with spin editors for Min and Max and color editors for Ok and
        /// Nok. Sorting, grouping, filtering and column moving are turned off, so rows stay in
        /// dataDyn order and new rows are entered at the bottom.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ControlColors));
            this.gbDynamic = new System.Windows.Forms.GroupBox();
            this.gridControlDyn = new DevExpress.XtraGrid.GridControl();
            this.gridViewDyn = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colMin = new DevExpress.XtraGrid.Columns.GridColumn();
            this.spinEdit = new DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit();
            this.colMax = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colOk = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colorEdit = new DevExpress.XtraEditors.Repository.RepositoryItemColorEdit();
            this.colNok = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gbMapping = new System.Windows.Forms.GroupBox();
            this.gbDynamic.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridControlDyn)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewDyn)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.colorEdit)).BeginInit();
            this.SuspendLayout();
            // 
            // gbDynamic
            // 
            resources.ApplyResources(this.gbDynamic, "gbDynamic");
            this.gbDynamic.Controls.Add(this.gridControlDyn);
            this.gbDynamic.Name = "gbDynamic";
            this.gbDynamic.TabStop = false;
            // 
            // gridControlDyn
            // 
            resources.ApplyResources(this.gridControlDyn, "gridControlDyn");
            this.gridControlDyn.EmbeddedNavigator.Name = "";
            this.gridControlDyn.MainView = this.gridViewDyn;
            this.gridControlDyn.Name = "gridControlDyn";
            this.gridControlDyn.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.spinEdit,
            this.colorEdit});
            this.gridControlDyn.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridViewDyn});
            // 
            // gridViewDyn
            // 
            this.gridViewDyn.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colMin,
            this.colMax,
            this.colOk,
            this.colNok});
            this.gridViewDyn.GridControl = this.gridControlDyn;
            this.gridViewDyn.Name = "gridViewDyn";
            this.gridViewDyn.OptionsCustomization.AllowColumnMoving = false;
            this.gridViewDyn.OptionsCustomization.AllowFilter = false;
            this.gridViewDyn.OptionsCustomization.AllowGroup = false;
            this.gridViewDyn.OptionsCustomization.AllowSort = false;
            this.gridViewDyn.OptionsFilter.AllowColumnMRUFilterList = false;
            this.gridViewDyn.OptionsFilter.AllowFilterEditor = false;
            this.gridViewDyn.OptionsFilter.AllowMRUFilterList = false;
            this.gridViewDyn.OptionsMenu.EnableColumnMenu = false;
            this.gridViewDyn.OptionsMenu.EnableFooterMenu = false;
            this.gridViewDyn.OptionsMenu.EnableGroupPanelMenu = false;
            this.gridViewDyn.OptionsView.NewItemRowPosition = DevExpress.XtraGrid.Views.Grid.NewItemRowPosition.Bottom;
            this.gridViewDyn.OptionsView.ShowGroupPanel = false;
            this.gridViewDyn.OptionsView.ShowIndicator = false;
            this.gridViewDyn.InitNewRow += new DevExpress.XtraGrid.Views.Grid.InitNewRowEventHandler(this.gridViewDyn_InitNewRow);
            this.gridViewDyn.MouseDown += new System.Windows.Forms.MouseEventHandler(this.gridViewDyn_MouseDown);
            this.gridViewDyn.ShowGridMenu += new DevExpress.XtraGrid.Views.Grid.GridMenuEventHandler(this.gridViewDyn_ShowGridMenu);
            // 
            // colMin
            // 
            resources.ApplyResources(this.colMin, "colMin");
            this.colMin.ColumnEdit = this.spinEdit;
            this.colMin.FieldName = "Min";
            this.colMin.Name = "colMin";
            // 
            // spinEdit
            // 
            resources.ApplyResources(this.spinEdit, "spinEdit");
            this.spinEdit.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.spinEdit.Name = "spinEdit";
            // 
            // colMax
            // 
            resources.ApplyResources(this.colMax, "colMax");
            this.colMax.ColumnEdit = this.spinEdit;
            this.colMax.FieldName = "Max";
            this.colMax.Name = "colMax";
            // 
            // colOk
            // 
            resources.ApplyResources(this.colOk, "colOk");
            this.colOk.ColumnEdit = this.colorEdit;
            this.colOk.FieldName = "Ok";
            this.colOk.Name = "colOk";
            // 
            // colorEdit
            // 
            resources.ApplyResources(this.colorEdit, "colorEdit");
            this.colorEdit.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.colorEdit.ColorAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.colorEdit.Name = "colorEdit";
            this.colorEdit.ShowCustomColors = false;
            this.colorEdit.ShowSystemColors = false;
            // 
            // colNok
            // 
            resources.ApplyResources(this.colNok, "colNok");
            this.colNok.ColumnEdit = this.colorEdit;
            this.colNok.FieldName = "Nok";
            this.colNok.Name = "colNok";
            // 
            // gbMapping
            // 
            resources.ApplyResources(this.gbMapping, "gbMapping");
            this.gbMapping.Name = "gbMapping";
            this.gbMapping.TabStop = false;
            // 
            // ControlColors
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gbMapping);
            this.Controls.Add(this.gbDynamic);
            this.Name = "ControlColors";
            this.gbDynamic.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridControlDyn)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewDyn)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.colorEdit)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.GroupBox gbDynamic;
        private DevExpress.XtraGrid.GridControl gridControlDyn;
        private DevExpress.XtraGrid.Views.Grid.GridView gridViewDyn;
        private System.Windows.Forms.GroupBox gbMapping;
        private DevExpress.XtraGrid.Columns.GridColumn colMin;
        private DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit spinEdit;
        private DevExpress.XtraGrid.Columns.GridColumn colMax;
        private DevExpress.XtraGrid.Columns.GridColumn colOk;
        private DevExpress.XtraGrid.Columns.GridColumn colNok;
        private DevExpress.XtraEditors.Repository.RepositoryItemColorEdit colorEdit;
    }
}
