/*
 * Lets the user edit two zone lists of the FFT settings in two grids: rows with a centre, delta
 * and colour, and rows with a value and colour. LoadProperties binds each grid to the settings
 * lists, and SaveProperties copies the grid rows back into new lists, so it must run after
 * LoadProperties. InitNewRow handlers fill in defaults for new rows. A right-click on a row opens
 * that grid's context menu, and the row handle reaches the remove handler through the menu item's
 * Tag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Popup;
using DevExpress.XtraGrid.Menu;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

using qualelia.Client.Data;
using qualelia.Client.View;
using qualelia.View.Utility;
using qualelia.View.FFT.Properties;

namespace qualelia.View.FFT.Dialogs
{
    /// <summary>
    /// Class for editing the FFT specthrogram zones (stored in <see cref="ManagerSettings.zoneSettings"/>). 
    /// </summary>
    internal partial class ControlBands : UserControl, IViewPropertyControl
    {
        private IViewHost host;
        private ManagerSettings settings;
        /// <summary>
        /// One context menu per grid; each remove item's Tag holds the row handle captured when its
        /// menu was shown.
        /// </summary>
        private GridViewMenu menuBase;
        private GridViewMenu menuValue;
        private DevExpress.Utils.Menu.DXMenuItem itemRemoveBase;
        private DevExpress.Utils.Menu.DXMenuItem itemRemoveValue;

        //An instance used to generate random colors
        private Random rnd = new Random();

        public ControlBands(ManagerSettings settings, IViewHost host)
        {
            InitializeComponent();

            //set the dyn settings editor on the columns
            RepositoryItemDynValueEdit reLower = new RepositoryItemDynValueEdit();
            // One editor instance serves both the value and centre columns, so cells in either
            // start at 0.0. The host must implement IViewHost3, otherwise the cast yields null and
            // the constructor throws.
            reLower.DefaultValue = 0.0;
            reLower.ChannelTree = (host as IViewHost3).CreateChannelTree();
            reLower.IdParser = (IChannelIdParser)(host as IViewHost3).GetService(typeof(IChannelIdParser));
            colValue.ColumnEdit = reLower;
            colCenter.ColumnEdit = reLower;

            //create the menus
            menuBase = new DevExpress.XtraGrid.Menu.GridViewMenu(gridViewBase);
            menuValue = new DevExpress.XtraGrid.Menu.GridViewMenu(gridViewValue);
			itemRemoveBase = new DevExpress.Utils.Menu.DXMenuItem(Resources.RemoveZone, OnRemoveClickBase, Resources.remove_small);
			itemRemoveValue = new DevExpress.Utils.Menu.DXMenuItem(Resources.RemoveZone, OnRemoveClickValue, Resources.remove_small);
			menuBase.Items.Add(itemRemoveBase);
			menuValue.Items.Add(itemRemoveValue);

            this.settings = settings;
            this.host = host;
        }

        #region IViewPropertyControl members

        public void LoadProperties()
        {
            // The BindingList wrappers let the grids add and delete rows in the bound settings
            // lists.
            gridControlBase.DataSource = new BindingList<DeltaZoneSettings>(settings.zoneSettings.xSettings);
            gridControlValue.DataSource = new BindingList<ZoneSettings>(settings.zoneSettings.ySettings);
        }

        public void SaveProperties()
        {
            // If LoadProperties never ran, DataSource is null and the List constructor throws
            // ArgumentNullException.
            settings.zoneSettings.xSettings = new List<DeltaZoneSettings>(gridControlBase.DataSource as IEnumerable<DeltaZoneSettings>);
            settings.zoneSettings.ySettings = new List<ZoneSettings>(gridControlValue.DataSource as IEnumerable<ZoneSettings>);
        }

        public void CancelProperties()
        {
            //nothing to do here
        }

        public void CloseProperties()
        {
            //nothing to do here
        }

        #endregion

        #region grid event handlers

        /// <summary>
        /// Add default values when a new row is inserted
        /// </summary>
        private void gridViewBase_InitNewRow(object sender, InitNewRowEventArgs e)
        {
            // Defaults skip the focused column, so a value the user starts typing into the new row
            // is not overwritten.
            if (gridViewBase.FocusedColumn != colDelta)
                gridViewBase.SetRowCellValue(e.RowHandle, colDelta, 0);    //delta
            if (gridViewBase.FocusedColumn != colColorBase)
            {
                object[] colors = ColorListBoxViewInfo.WebColors;
                // Next(n) returns 0 to n-1, so with 10 colours the index is 0 to 9 and always in
                // range.
                gridViewBase.SetRowCellValue(e.RowHandle, colColorBase, colors[(rnd.Next(colors.Length))]); //color
            }
        }

        /// <summary>
        /// Add default values when a new row is inserted
        /// </summary>
        private void gridViewValue_InitNewRow(object sender, InitNewRowEventArgs e)
        {
            if (gridViewValue.FocusedColumn != colValue)
                gridViewValue.SetRowCellValue(e.RowHandle, colValue, new DynValueSettings(0.0));  //value

            if (gridViewValue.FocusedColumn != colColorValue)
            {
                object[] colors = ColorListBoxViewInfo.WebColors;
                gridViewValue.SetRowCellValue(e.RowHandle, colColorValue, colors[(rnd.Next(colors.Length))]); //color
            }
        }

        /// <summary>
        /// If a header is clicked, make sure any open edit is closed before sorting
        /// </summary>
        private void gridView_MouseDown(object sender, MouseEventArgs e)
        {
            GridView view = sender as GridView;
            // Only a click on a column header commits the open editor and the current row,
            // so a pending value is in the data before the rows are reordered.
            if (view.CalcHitInfo(e.X, e.Y).InColumn)
            {
                view.CloseEditor();
                view.UpdateCurrentRow();
            }
        }

        private void gridView_ShowGridMenu(object sender, GridMenuEventArgs e)
        {
            //check for valid row
            if (e.HitInfo.InRow && (e.HitInfo.RowHandle != DevExpress.XtraGrid.GridControl.InvalidRowHandle))
            {
                if (sender == gridViewBase)
                {
                    e.Menu = menuBase;
                    itemRemoveBase.Tag = e.HitInfo.RowHandle;
                }
                else
                {
                    // Any sender other than the base view is treated as the value view.
                    e.Menu = menuValue;
                    itemRemoveValue.Tag = e.HitInfo.RowHandle;
                }
            }
        }


        private void OnRemoveClickBase(object sender, EventArgs e)
        {
            // The unboxing cast relies on the menu having been shown for a row first. RefreshData
            // then redraws the remaining rows.
            gridViewBase.DeleteRow((int)itemRemoveBase.Tag);
            gridViewBase.RefreshData();
        }
        private void OnRemoveClickValue(object sender, EventArgs e)
        {
            gridViewValue.DeleteRow((int)itemRemoveValue.Tag);
            gridViewValue.RefreshData();
        }

        #endregion
    }
}
