namespace qualelia.View.FFT.Dialogs 
{
	partial class ControlBands
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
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
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ControlBands));
            this.gridControlBase = new DevExpress.XtraGrid.GridControl();
            this.gridViewBase = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colCenter = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colDelta = new DevExpress.XtraGrid.Columns.GridColumn();
            this.spinEditBase = new DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit();
            this.colColorBase = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colorEditBase = new DevExpress.XtraEditors.Repository.RepositoryItemColorEdit();
            this.gbZoneBase = new System.Windows.Forms.GroupBox();
            this.gbZoneValue = new System.Windows.Forms.GroupBox();
            this.gridControlValue = new DevExpress.XtraGrid.GridControl();
            this.gridViewValue = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colValue = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colColorValue = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colorEditValue = new DevExpress.XtraEditors.Repository.RepositoryItemColorEdit();
            ((System.ComponentModel.ISupportInitialize)(this.gridControlBase)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewBase)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinEditBase)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.colorEditBase)).BeginInit();
            this.gbZoneBase.SuspendLayout();
            this.gbZoneValue.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridControlValue)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewValue)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.colorEditValue)).BeginInit();
            this.SuspendLayout();
            // 
            // gridControlBase
            // 
            resources.ApplyResources(this.gridControlBase, "gridControlBase");
            // 
            // gridControlBase.EmbeddedNavigator
            // 
            this.gridControlBase.EmbeddedNavigator.Name = "";
            this.gridControlBase.MainView = this.gridViewBase;
            this.gridControlBase.Name = "gridControlBase";
            this.gridControlBase.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.colorEditBase,
            this.spinEditBase});
            this.gridControlBase.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridViewBase});
            // 
            // gridViewBase
            // 
            this.gridViewBase.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colCenter,
            this.colDelta,
            this.colColorBase});
            this.gridViewBase.GridControl = this.gridControlBase;
            this.gridViewBase.Name = "gridViewBase";
            this.gridViewBase.OptionsBehavior.AutoPopulateColumns = false;
            this.gridViewBase.OptionsCustomization.AllowColumnMoving = false;
            this.gridViewBase.OptionsCustomization.AllowFilter = false;
            this.gridViewBase.OptionsCustomization.AllowGroup = false;
            this.gridViewBase.OptionsCustomization.AllowSort = false;
            this.gridViewBase.OptionsDetail.AllowZoomDetail = false;
            this.gridViewBase.OptionsDetail.EnableMasterViewMode = false;
            this.gridViewBase.OptionsDetail.ShowDetailTabs = false;
            this.gridViewBase.OptionsDetail.SmartDetailExpand = false;
            this.gridViewBase.OptionsFilter.AllowColumnMRUFilterList = false;
            this.gridViewBase.OptionsFilter.AllowFilterEditor = false;
            this.gridViewBase.OptionsFilter.AllowMRUFilterList = false;
            this.gridViewBase.OptionsHint.ShowCellHints = false;
            this.gridViewBase.OptionsHint.ShowColumnHeaderHints = false;
            this.gridViewBase.OptionsMenu.EnableColumnMenu = false;
            this.gridViewBase.OptionsMenu.EnableFooterMenu = false;
            this.gridViewBase.OptionsMenu.EnableGroupPanelMenu = false;
            this.gridViewBase.OptionsView.NewItemRowPosition = DevExpress.XtraGrid.Views.Grid.NewItemRowPosition.Bottom;
            this.gridViewBase.OptionsView.ShowGroupPanel = false;
            this.gridViewBase.OptionsView.ShowIndicator = false;
            this.gridViewBase.SortInfo.AddRange(new DevExpress.XtraGrid.Columns.GridColumnSortInfo[] {
            new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.colCenter, DevExpress.Data.ColumnSortOrder.Ascending)});
            this.gridViewBase.InitNewRow += new DevExpress.XtraGrid.Views.Grid.InitNewRowEventHandler(this.gridViewBase_InitNewRow);
            this.gridViewBase.MouseDown += new System.Windows.Forms.MouseEventHandler(this.gridView_MouseDown);
            this.gridViewBase.ShowGridMenu += new DevExpress.XtraGrid.Views.Grid.GridMenuEventHandler(this.gridView_ShowGridMenu);
            // 
            // colCenter
            // 
            resources.ApplyResources(this.colCenter, "colCenter");
            this.colCenter.FieldName = "DynSettings";
            this.colCenter.Name = "colCenter";
            this.colCenter.SortMode = DevExpress.XtraGrid.ColumnSortMode.DisplayText;
            // 
            // colDelta
            // 
            resources.ApplyResources(this.colDelta, "colDelta");
            this.colDelta.ColumnEdit = this.spinEditBase;
            this.colDelta.FieldName = "Delta";
            this.colDelta.Name = "colDelta";
            // 
            // spinEditBase
            // 
            resources.ApplyResources(this.spinEditBase, "spinEditBase");
            this.spinEditBase.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.spinEditBase.Name = "spinEditBase";
            // 
            // colColorBase
            // 
            resources.ApplyResources(this.colColorBase, "colColorBase");
            this.colColorBase.ColumnEdit = this.colorEditBase;
            this.colColorBase.FieldName = "Color";
            this.colColorBase.Name = "colColorBase";
            // 
            // colorEditBase
            // 
            resources.ApplyResources(this.colorEditBase, "colorEditBase");
            this.colorEditBase.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.colorEditBase.ColorAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.colorEditBase.Name = "colorEditBase";
            this.colorEditBase.ShowCustomColors = false;
            this.colorEditBase.ShowSystemColors = false;
            // 
            // gbZoneBase
            // 
            resources.ApplyResources(this.gbZoneBase, "gbZoneBase");
            this.gbZoneBase.Controls.Add(this.gridControlBase);
            this.gbZoneBase.Name = "gbZoneBase";
            this.gbZoneBase.TabStop = false;
            // 
            // gbZoneValue
            // 
            resources.ApplyResources(this.gbZoneValue, "gbZoneValue");
            this.gbZoneValue.Controls.Add(this.gridControlValue);
            this.gbZoneValue.Name = "gbZoneValue";
            this.gbZoneValue.TabStop = false;
            // 
            // gridControlValue
            // 
            resources.ApplyResources(this.gridControlValue, "gridControlValue");
            // 
            // gridControlValue.EmbeddedNavigator
            // 
            this.gridControlValue.EmbeddedNavigator.Name = "";
            this.gridControlValue.MainView = this.gridViewValue;
            this.gridControlValue.Name = "gridControlValue";
            this.gridControlValue.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.colorEditValue});
            this.gridControlValue.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridViewValue});
            // 
            // gridViewValue
            // 
            this.gridViewValue.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colValue,
            this.colColorValue});
            this.gridViewValue.GridControl = this.gridControlValue;
            this.gridViewValue.Name = "gridViewValue";
            this.gridViewValue.OptionsBehavior.AutoPopulateColumns = false;
            this.gridViewValue.OptionsCustomization.AllowColumnMoving = false;
            this.gridViewValue.OptionsCustomization.AllowFilter = false;
            this.gridViewValue.OptionsCustomization.AllowGroup = false;
            this.gridViewValue.OptionsCustomization.AllowSort = false;
            this.gridViewValue.OptionsDetail.AllowZoomDetail = false;
            this.gridViewValue.OptionsDetail.EnableMasterViewMode = false;
            this.gridViewValue.OptionsDetail.ShowDetailTabs = false;
            this.gridViewValue.OptionsDetail.SmartDetailExpand = false;
            this.gridViewValue.OptionsFilter.AllowColumnMRUFilterList = false;
            this.gridViewValue.OptionsFilter.AllowFilterEditor = false;
            this.gridViewValue.OptionsFilter.AllowMRUFilterList = false;
            this.gridViewValue.OptionsHint.ShowCellHints = false;
            this.gridViewValue.OptionsHint.ShowColumnHeaderHints = false;
            this.gridViewValue.OptionsMenu.EnableColumnMenu = false;
            this.gridViewValue.OptionsMenu.EnableFooterMenu = false;
            this.gridViewValue.OptionsMenu.EnableGroupPanelMenu = false;
            this.gridViewValue.OptionsView.NewItemRowPosition = DevExpress.XtraGrid.Views.Grid.NewItemRowPosition.Bottom;
            this.gridViewValue.OptionsView.ShowGroupPanel = false;
            this.gridViewValue.OptionsView.ShowIndicator = false;
            this.gridViewValue.SortInfo.AddRange(new DevExpress.XtraGrid.Columns.GridColumnSortInfo[] {
            new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.colValue, DevExpress.Data.ColumnSortOrder.Descending)});
            this.gridViewValue.InitNewRow += new DevExpress.XtraGrid.Views.Grid.InitNewRowEventHandler(this.gridViewValue_InitNewRow);
            this.gridViewValue.MouseDown += new System.Windows.Forms.MouseEventHandler(this.gridView_MouseDown);
            this.gridViewValue.ShowGridMenu += new DevExpress.XtraGrid.Views.Grid.GridMenuEventHandler(this.gridView_ShowGridMenu);
            // 
            // colValue
            // 
            resources.ApplyResources(this.colValue, "colValue");
            this.colValue.FieldName = "DynSettings";
            this.colValue.Name = "colValue";
            this.colValue.SortMode = DevExpress.XtraGrid.ColumnSortMode.DisplayText;
            // 
            // colColorValue
            // 
            resources.ApplyResources(this.colColorValue, "colColorValue");
            this.colColorValue.ColumnEdit = this.colorEditValue;
            this.colColorValue.FieldName = "Color";
            this.colColorValue.Name = "colColorValue";
            // 
            // colorEditValue
            // 
            resources.ApplyResources(this.colorEditValue, "colorEditValue");
            this.colorEditValue.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.colorEditValue.ColorAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.colorEditValue.Name = "colorEditValue";
            this.colorEditValue.ShowCustomColors = false;
            this.colorEditValue.ShowSystemColors = false;
            // 
            // ControlBands
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gbZoneBase);
            this.Controls.Add(this.gbZoneValue);
            this.Name = "ControlBands";
            ((System.ComponentModel.ISupportInitialize)(this.gridControlBase)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewBase)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinEditBase)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.colorEditBase)).EndInit();
            this.gbZoneBase.ResumeLayout(false);
            this.gbZoneValue.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridControlValue)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewValue)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.colorEditValue)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private DevExpress.XtraGrid.GridControl gridControlBase;
        private DevExpress.XtraGrid.Views.Grid.GridView gridViewBase;
        private System.Windows.Forms.GroupBox gbZoneBase;
        private DevExpress.XtraGrid.Columns.GridColumn colCenter;
        private DevExpress.XtraGrid.Columns.GridColumn colDelta;
        private DevExpress.XtraGrid.Columns.GridColumn colColorBase;
        private DevExpress.XtraEditors.Repository.RepositoryItemColorEdit colorEditBase;
        private DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit spinEditBase;
        private System.Windows.Forms.GroupBox gbZoneValue;
        private DevExpress.XtraGrid.GridControl gridControlValue;
        private DevExpress.XtraGrid.Views.Grid.GridView gridViewValue;
        private DevExpress.XtraGrid.Columns.GridColumn colValue;
        private DevExpress.XtraGrid.Columns.GridColumn colColorValue;
        private DevExpress.XtraEditors.Repository.RepositoryItemColorEdit colorEditValue;
    }
}
