using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using qualelia.View;
using qualelia.View.Utility;
using qualelia.Client.View.Plr.Properties;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Menu;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Columns;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors.Controls;

namespace qualelia.Client.View.Plr.ViewObjects
{
    [ToolboxItem(false)]
    partial class NStateLabelSettingsControl : UserControl, IViewPropertyControl
    {
        private NStateLabel.NStateLabelSettings settings;
        private bool showingDefaults;
        private FontDialog fDiag;
        private ColorProvider colorProvider;
        private PopupContainerControl channelPopupControl;
        private IChannelTree channelTree;
        private System.EventHandler eHandler;
        private GridViewMenu menu;
        private DXMenuItem itemAdd;
        private DXMenuItem itemRemove;
        private ChannelTreeCombobox comboSignal;
        private GenericValueEditor edTextAlign;


        public NStateLabelSettingsControl(IViewHost host)
            : this(null, host)
        {  
        }

        public NStateLabelSettingsControl(NStateLabel.NStateLabelSettings settings, IViewHost host)
        {
            InitializeComponent();
            fDiag = new FontDialog();
            fDiag.ShowEffects = true;
            fDiag.ScriptsOnly = false;

            colorProvider = new ColorProvider();
            menu = new GridViewMenu(gridView);
            eHandler = new EventHandler(OnMenuClick);

            comboSignal = new ChannelTreeCombobox(host as IViewHost2);
            comboSignal.Size = cbSourceTemp.Size;
            comboSignal.Location = cbSourceTemp.Location;
            comboSignal.TabIndex = cbSourceTemp.TabIndex;
            comboSignal.Anchor = cbSourceTemp.Anchor;
            comboSignal.Tree.Filter = ChannelTreeFilter.Analog;
            cbSourceTemp.Parent.Controls.Add(comboSignal);
            cbSourceTemp.Parent = null;

            edTextAlign = new GenericValueEditor(typeof(ContentAlignment));
            edTextAlign.Location = tbTextAlign.Location;
            edTextAlign.Size = tbTextAlign.Size;
            edTextAlign.Anchor = tbTextAlign.Anchor;
            edTextAlign.TabIndex = tbTextAlign.TabIndex;
            tbTextAlign.Parent.Controls.Add(edTextAlign);
            tbTextAlign.Parent = null;

            ImageList lstPics = new ImageList();
            lstPics.Images.Add(Resources.text_small);
            lstPics.Images.Add(Resources.technostring_small);
            repositoryItemComboType.SmallImages = lstPics;
            repositoryItemComboType.Items.Add(new ImageComboBoxItem(Resources.Text, 0, 0));
            repositoryItemComboType.Items.Add(new ImageComboBoxItem(Resources.Technostring, 1, 1));
            repositoryItemComboType.SelectedValueChanged += new EventHandler(repositoryItemComboType_SelectedValueChanged);


            this.channelTree = ((IViewHost2)host).CreateChannelTree();
            this.channelTree.MultiSelect = false;
            this.channelTree.AllowDrag = false;
            this.channelTree.Filter = ChannelTreeFilter.Source;
            this.channelTree.DoubleClick += new ChannelNodeEventHandler(channelTree_DoubleClick);

            this.channelPopupControl = new DevExpress.XtraEditors.PopupContainerControl();
            this.channelPopupControl.ClientSize = this.channelTree.Control.Size;
            this.channelPopupControl.Controls.Add(channelTree.Control);
            this.channelPopupControl.Resize += new EventHandler(channelPopupControl_Resize);
            this.repositoryTechnoEditor.PopupControl = this.channelPopupControl;

            if (settings == null)
            {
                this.settings = new NStateLabel.NStateLabelSettings();
                this.showingDefaults = true;
                comboSignal.Enabled = false;
            }
            else
            {
                this.settings = settings;
                this.showingDefaults = false;
            }
        }
        #region dispose
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                channelPopupControl.Dispose();
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Events
        private void channelPopupControl_Resize(object sender, EventArgs e)
        {
            channelTree.Control.ClientSize = channelPopupControl.ClientSize;
        }

        private void channelTree_DoubleClick(IChannelTree sender, string id)
        {
            this.gridView.SetRowCellValue(gridView.FocusedRowHandle, ColSource, id);
        }

        private void repositoryItemComboType_SelectedValueChanged(object sender, EventArgs e)
        {
            this.gridView.SetRowCellValue(gridView.FocusedRowHandle, ColSource, "");

            
        }

        private void btn_font_Click(object sender, EventArgs e)
        {
                fDiag.ShowDialog(this);
                tb_font.Text = fDiag.Font.Name + " - " + fDiag.Font.Size + Resources.pt;
        }
   
        private void gridView_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            if (e.Column == ColBack || e.Column == ColFore)
            {
                if ((Color)gridView.GetRowCellValue(e.RowHandle, e.Column) == Color.Transparent)
                {
                    gridView.SetRowCellValue(e.RowHandle, e.Column, Color.White);
                }
            }
           
        }

        private void gridView_ShowingEditor(object sender, CancelEventArgs e)
        {
            if ((gridView.FocusedColumn == ColMin) || 
                (gridView.FocusedColumn == colMax))
            {
                if ((gridView.FocusedRowHandle == 0) || ((showingDefaults == true) && (gridView.FocusedRowHandle == 1)))
                {
                   e.Cancel = true;
                   return;
                }
            }
            if (gridView.FocusedColumn == ColType)
            {
                if (showingDefaults && (gridView.FocusedRowHandle == 0))
                {
                    e.Cancel = true;
                }
            }
            
            
        }

        private void gridView_CustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
        {
            if ((e.Column == ColMin) || 
                 (e.Column == colMax))
            {
                if (e.RowHandle == 0)
                {
                    if (this.showingDefaults)
                    {
                        e.DisplayText = Resources.NoChannel;
                    }
                    else
                    {
                        e.DisplayText = Resources.Default;
                    }
                    
                    return;
                }
            }

            if ((e.Column == ColMin) ||
                 (e.Column == colMax))
            {
                if ((e.RowHandle == 1) && (showingDefaults == true))
                {
                    e.DisplayText = Resources.Default;
                }
            }

        }

        private void gridView_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            if ((e.FocusedRowHandle == 0) || ((e.FocusedRowHandle == 1) && (showingDefaults == true)))
            {
                btn_remove.Enabled = false;
            }
            else
            {
                btn_remove.Enabled = true;
            }

        }

        private void gridView_ValidateRow(object sender, ValidateRowEventArgs e)
        {
            if ((int)(gridView.GetRowCellValue(e.RowHandle, ColType)) == 1)
            {
                if ((string)(gridView.GetRowCellValue(e.RowHandle, ColSource)) =="")
                {
                    gridView.SetColumnError(ColSource, Resources.NoTechno);
                    e.Valid = false;
                }
            }
        }

        private void gridView_InvalidRowException(object sender, InvalidRowExceptionEventArgs e)
        {
            e.ExceptionMode = ExceptionMode.NoAction;
        }

        public void insertRow(int position)
        {
            position += (this.showingDefaults ? 0 : 1);
            List<NStateLabel.StateLabelInfo> data = (List<NStateLabel.StateLabelInfo>)gridControl.DataSource;
            
            float m = 0.0f;
            if ((data.Count > 2) && (position > 2) && (position <= data.Count))
            {
                m = data[position - 1].Max + 1;
            }
            data.Insert(position, new NStateLabel.StateLabelInfo(m, m, data[position - 1].Foreground, data[position - 1].Background, data[position - 1].Border));
            gridView.RefreshData();
            gridControl.Focus();
        }
        public void removeRow(int position)
        {
            List<NStateLabel.StateLabelInfo> data = (List<NStateLabel.StateLabelInfo>)gridControl.DataSource;
          
          
            data.RemoveAt(showingDefaults ? position : position + 1);
            if (gridView.FocusedRowHandle == gridView.RowCount - 1)
            {
                gridView.FocusedRowHandle--;
            }
            gridView.RefreshData();         
            gridControl.Focus();
            
        }

        private void btn_add_Click(object sender, EventArgs e)
        {
           insertRow(gridView.RowCount);
           gridView.FocusedRowHandle = gridView.RowCount-1;
        }

        private void btn_remove_Click(object sender, EventArgs e)
        {
            removeRow(gridView.FocusedRowHandle);
        }


        private void gridView_CustomRowCellEdit(object sender, CustomRowCellEditEventArgs e)
        {
            if ((e.Column == ColMin) || (e.Column == colMax))
            {
                if ((e.RowHandle == 0) || ((e.RowHandle == 1) && (showingDefaults == true)))
                {
                    e.RepositoryItem = this.repositoryItemEditText;
                    return;
                }
            }
            if (e.Column == ColSource)
            {
                if ((int)(gridView.GetRowCellValue(e.RowHandle, ColType)) == 0)
                {
                    e.RepositoryItem = this.repositoryItemEditText;
                    return;
                }
                else
                {
                    e.RepositoryItem = this.repositoryTechnoEditor;
                }
            }
        }

        private void gridView_CustomRowFilter(object sender, RowFilterEventArgs e)
        {
            if ((showingDefaults == false) && (e.ListSourceRow == 0))
            {
                e.Visible = false;
                e.Handled = true;
            }
        }

        private void gridView_ShowGridMenu(object sender, GridMenuEventArgs e)
        {
            if ((e.HitInfo.InRow) && (e.HitInfo.RowHandle != 0))
            {
                if (!this.showingDefaults || (this.showingDefaults && (e.HitInfo.RowHandle != 1)))
                {
                    e.Menu = menu;
                    this.menu.Items.Clear();

                    itemAdd = new DXMenuItem(Resources.InsertRow, eHandler, Resources.plus_small);
                    itemAdd.Tag = e.HitInfo.RowHandle;
                    itemRemove = new DXMenuItem(Resources.RemoveRow, eHandler, Resources.Delete);
                    itemRemove.Tag = e.HitInfo.RowHandle;

                    this.menu.Items.Add(itemAdd);
                    this.menu.Items.Add(itemRemove);
                }
            }
        }
        private void OnMenuClick(object sender, EventArgs e)
        {
            DXMenuItem item = sender as DXMenuItem;
            if (item == itemAdd)
            {
                this.insertRow((int)item.Tag);
                return;
            }
            this.removeRow((int)item.Tag);
        }
        #endregion




        #region IViewPropertyControl Members

        public void LoadProperties()
        {
            if (gridControl.DataSource != null)
                return;
            comboSignal.ChannelId = settings.SignalID;
            udUpdateTime.Value = settings.UpdateTime;
            this.edTextAlign.Value = settings.TextAlign;
            gridControl.DataSource = settings.CloneStates();
            fDiag.Font = (Font)settings.Font.Clone();
            tb_font.Text = fDiag.Font.Name + " - " + fDiag.Font.Size + Resources.pt;
        }

        public void SaveProperties()
        {
            settings.Font = fDiag.Font;
            List<NStateLabel.StateLabelInfo> data = (List<NStateLabel.StateLabelInfo>)gridControl.DataSource;
            settings.SignalID = comboSignal.ChannelId;
            settings.UpdateTime = (int)udUpdateTime.Value;
            settings.TextAlign = (ContentAlignment)this.edTextAlign.Value;
            settings.NoState.CopyFrom(data[0]);
            settings.DefaultState.CopyFrom(data[1]);
            
            settings.States.ForEach(delegate(NStateLabel.StateLabelInfo s) { s.Dispose(); });
            settings.States = new List<NStateLabel.StateLabelInfo>(data);
            settings.States.RemoveRange(0, 2);

            settings.States.ForEach(delegate(NStateLabel.StateLabelInfo s) { if (s.Min > s.Max) { float f = s.Min; s.Min = s.Max; s.Max = f; } });
            settings.StateCount = settings.States.Count;
            
            

            if (showingDefaults)
            {
                settings.SaveToRegistry();
            }
        }

        public void CancelProperties()
        {
           
        }

        public void CloseProperties()
        {
        }
        #endregion
    }
}
