namespace qualelia.Client.View.Plr.ViewObjects
{
    partial class NStateLabelSettingsControl
    {
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NStateLabelSettingsControl));
            this.btn_font = new System.Windows.Forms.Button();
            this.tb_font = new System.Windows.Forms.TextBox();
            this.gridControl = new DevExpress.XtraGrid.GridControl();
            this.gridView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.ColMin = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemSpinEdit = new DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit();
            this.colMax = new DevExpress.XtraGrid.Columns.GridColumn();
            this.ColFore = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemEditColor = new DevExpress.XtraEditors.Repository.RepositoryItemColorEdit();
            this.ColBack = new DevExpress.XtraGrid.Columns.GridColumn();
            this.ColSource = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryTechnoEditor = new DevExpress.XtraEditors.Repository.RepositoryItemPopupContainerEdit();
            this.colBord = new DevExpress.XtraGrid.Columns.GridColumn();
            this.ColType = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemComboType = new DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox();
            this.repositoryItemEditText = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            this.btn_remove = new System.Windows.Forms.Button();
            this.btn_add = new System.Windows.Forms.Button();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.cbSourceTemp = new System.Windows.Forms.ComboBox();
            this.tbTextAlign = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.udUpdateTime = new System.Windows.Forms.NumericUpDown();
            this.label2 = new System.Windows.Forms.Label();
            this.lblSignal = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemSpinEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemEditColor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryTechnoEditor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboType)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemEditText)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.udUpdateTime)).BeginInit();
            this.SuspendLayout();
            // 
            // btn_font
            // 
            resources.ApplyResources(this.btn_font, "btn_font");
            this.btn_font.Name = "btn_font";
            this.btn_font.UseVisualStyleBackColor = true;
            this.btn_font.Click += new System.EventHandler(this.btn_font_Click);
            // 
            // tb_font
            // 
            resources.ApplyResources(this.tb_font, "tb_font");
            this.tb_font.Name = "tb_font";
            this.tb_font.ReadOnly = true;
            // 
            // gridControl
            // 
            resources.ApplyResources(this.gridControl, "gridControl");
            this.gridControl.EmbeddedNavigator.Name = "";
            this.gridControl.MainView = this.gridView;
            this.gridControl.Name = "gridControl";
            this.gridControl.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemEditColor,
            this.repositoryItemSpinEdit,
            this.repositoryItemComboType,
            this.repositoryTechnoEditor,
            this.repositoryItemEditText});
            this.gridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView});
            // 
            // gridView
            // 
            this.gridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.ColMin,
            this.colMax,
            this.ColFore,
            this.ColBack,
            this.ColSource,
            this.colBord,
            this.ColType});
            this.gridView.GridControl = this.gridControl;
            this.gridView.Name = "gridView";
            this.gridView.OptionsBehavior.AutoPopulateColumns = false;
            this.gridView.OptionsCustomization.AllowFilter = false;
            this.gridView.OptionsMenu.EnableColumnMenu = false;
            this.gridView.OptionsMenu.EnableFooterMenu = false;
            this.gridView.OptionsMenu.EnableGroupPanelMenu = false;
            this.gridView.OptionsView.ShowGroupPanel = false;
            this.gridView.CustomColumnDisplayText += new DevExpress.XtraGrid.Views.Base.CustomColumnDisplayTextEventHandler(this.gridView_CustomColumnDisplayText);
            this.gridView.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.gridView_FocusedRowChanged);
            this.gridView.CustomRowFilter += new DevExpress.XtraGrid.Views.Base.RowFilterEventHandler(this.gridView_CustomRowFilter);
            this.gridView.CellValueChanged += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(this.gridView_CellValueChanged);
            this.gridView.ValidateRow += new DevExpress.XtraGrid.Views.Base.ValidateRowEventHandler(this.gridView_ValidateRow);
            this.gridView.ShowingEditor += new System.ComponentModel.CancelEventHandler(this.gridView_ShowingEditor);
            this.gridView.CustomRowCellEdit += new DevExpress.XtraGrid.Views.Grid.CustomRowCellEditEventHandler(this.gridView_CustomRowCellEdit);
            this.gridView.ShowGridMenu += new DevExpress.XtraGrid.Views.Grid.GridMenuEventHandler(this.gridView_ShowGridMenu);
            this.gridView.InvalidRowException += new DevExpress.XtraGrid.Views.Base.InvalidRowExceptionEventHandler(this.gridView_InvalidRowException);
            // 
            // ColMin
            // 
            resources.ApplyResources(this.ColMin, "ColMin");
            this.ColMin.ColumnEdit = this.repositoryItemSpinEdit;
            this.ColMin.FieldName = "Min";
            this.ColMin.MinWidth = 45;
            this.ColMin.Name = "ColMin";
            this.ColMin.OptionsColumn.AllowMerge = DevExpress.Utils.DefaultBoolean.False;
            this.ColMin.OptionsColumn.AllowMove = false;
            this.ColMin.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
            // 
            // repositoryItemSpinEdit
            // 
            this.repositoryItemSpinEdit.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.repositoryItemSpinEdit.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.repositoryItemSpinEdit.Name = "repositoryItemSpinEdit";
            // 
            // colMax
            // 
            resources.ApplyResources(this.colMax, "colMax");
            this.colMax.ColumnEdit = this.repositoryItemSpinEdit;
            this.colMax.FieldName = "Max";
            this.colMax.MinWidth = 45;
            this.colMax.Name = "colMax";
            this.colMax.OptionsColumn.AllowMerge = DevExpress.Utils.DefaultBoolean.False;
            this.colMax.OptionsColumn.AllowMove = false;
            this.colMax.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
            // 
            // ColFore
            // 
            resources.ApplyResources(this.ColFore, "ColFore");
            this.ColFore.ColumnEdit = this.repositoryItemEditColor;
            this.ColFore.FieldName = "Foreground";
            this.ColFore.MinWidth = 60;
            this.ColFore.Name = "ColFore";
            this.ColFore.OptionsColumn.AllowMerge = DevExpress.Utils.DefaultBoolean.False;
            this.ColFore.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
            // 
            // repositoryItemEditColor
            // 
            resources.ApplyResources(this.repositoryItemEditColor, "repositoryItemEditColor");
            this.repositoryItemEditColor.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemEditColor.ColorAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.repositoryItemEditColor.Name = "repositoryItemEditColor";
            this.repositoryItemEditColor.ShowCustomColors = false;
            this.repositoryItemEditColor.ShowSystemColors = false;
            this.repositoryItemEditColor.ValidateOnEnterKey = true;
            // 
            // ColBack
            // 
            resources.ApplyResources(this.ColBack, "ColBack");
            this.ColBack.ColumnEdit = this.repositoryItemEditColor;
            this.ColBack.FieldName = "Background";
            this.ColBack.MinWidth = 65;
            this.ColBack.Name = "ColBack";
            this.ColBack.OptionsColumn.AllowMerge = DevExpress.Utils.DefaultBoolean.False;
            this.ColBack.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
            // 
            // ColSource
            // 
            resources.ApplyResources(this.ColSource, "ColSource");
            this.ColSource.ColumnEdit = this.repositoryTechnoEditor;
            this.ColSource.FieldName = "SourceName";
            this.ColSource.MinWidth = 100;
            this.ColSource.Name = "ColSource";
            this.ColSource.OptionsColumn.AllowMerge = DevExpress.Utils.DefaultBoolean.False;
            this.ColSource.OptionsColumn.AllowMove = false;
            this.ColSource.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
            // 
            // repositoryTechnoEditor
            // 
            resources.ApplyResources(this.repositoryTechnoEditor, "repositoryTechnoEditor");
            this.repositoryTechnoEditor.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryTechnoEditor.Name = "repositoryTechnoEditor";
            // 
            // colBord
            // 
            resources.ApplyResources(this.colBord, "colBord");
            this.colBord.ColumnEdit = this.repositoryItemEditColor;
            this.colBord.FieldName = "Border";
            this.colBord.MinWidth = 65;
            this.colBord.Name = "colBord";
            this.colBord.OptionsColumn.AllowMerge = DevExpress.Utils.DefaultBoolean.False;
            this.colBord.OptionsColumn.AllowMove = false;
            this.colBord.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
            // 
            // ColType
            // 
            resources.ApplyResources(this.ColType, "ColType");
            this.ColType.ColumnEdit = this.repositoryItemComboType;
            this.ColType.FieldName = "Type";
            this.ColType.MinWidth = 85;
            this.ColType.Name = "ColType";
            this.ColType.OptionsColumn.AllowMerge = DevExpress.Utils.DefaultBoolean.False;
            this.ColType.OptionsColumn.AllowMove = false;
            this.ColType.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
            // 
            // repositoryItemComboType
            // 
            this.repositoryItemComboType.AllowNullInput = DevExpress.Utils.DefaultBoolean.False;
            resources.ApplyResources(this.repositoryItemComboType, "repositoryItemComboType");
            this.repositoryItemComboType.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemComboType.DropDownRows = 2;
            this.repositoryItemComboType.Name = "repositoryItemComboType";
            // 
            // repositoryItemEditText
            // 
            resources.ApplyResources(this.repositoryItemEditText, "repositoryItemEditText");
            this.repositoryItemEditText.Name = "repositoryItemEditText";
            // 
            // btn_remove
            // 
            this.btn_remove.Image = global::qualelia.Client.View.Plr.Properties.Resources.Delete;
            resources.ApplyResources(this.btn_remove, "btn_remove");
            this.btn_remove.Name = "btn_remove";
            this.btn_remove.UseVisualStyleBackColor = true;
            this.btn_remove.Click += new System.EventHandler(this.btn_remove_Click);
            // 
            // btn_add
            // 
            this.btn_add.Image = global::qualelia.Client.View.Plr.Properties.Resources.plus_small;
            resources.ApplyResources(this.btn_add, "btn_add");
            this.btn_add.Name = "btn_add";
            this.btn_add.UseVisualStyleBackColor = true;
            this.btn_add.Click += new System.EventHandler(this.btn_add_Click);
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.panel1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.panel2, 1, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btn_add);
            this.panel1.Controls.Add(this.btn_remove);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.label1);
            this.panel2.Controls.Add(this.tb_font);
            this.panel2.Controls.Add(this.btn_font);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.cbSourceTemp);
            this.groupBox1.Controls.Add(this.tbTextAlign);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.udUpdateTime);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.lblSignal);
            this.groupBox1.Controls.Add(this.gridControl);
            this.groupBox1.Controls.Add(this.tableLayoutPanel1);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // cbSourceTemp
            // 
            resources.ApplyResources(this.cbSourceTemp, "cbSourceTemp");
            this.cbSourceTemp.FormattingEnabled = true;
            this.cbSourceTemp.Name = "cbSourceTemp";
            // 
            // tbTextAlign
            // 
            resources.ApplyResources(this.tbTextAlign, "tbTextAlign");
            this.tbTextAlign.Name = "tbTextAlign";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // udUpdateTime
            // 
            resources.ApplyResources(this.udUpdateTime, "udUpdateTime");
            this.udUpdateTime.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.udUpdateTime.Minimum = new decimal(new int[] {
            50,
            0,
            0,
            0});
            this.udUpdateTime.Name = "udUpdateTime";
            this.udUpdateTime.Value = new decimal(new int[] {
            50,
            0,
            0,
            0});
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // lblSignal
            // 
            resources.ApplyResources(this.lblSignal, "lblSignal");
            this.lblSignal.Name = "lblSignal";
            // 
            // NStateLabelSettingsControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Name = "NStateLabelSettingsControl";
            ((System.ComponentModel.ISupportInitialize)(this.gridControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemSpinEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemEditColor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryTechnoEditor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboType)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemEditText)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.udUpdateTime)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private DevExpress.XtraGrid.GridControl gridControl;
        private DevExpress.XtraGrid.Views.Grid.GridView gridView;
        private DevExpress.XtraGrid.Columns.GridColumn ColMin;
        private DevExpress.XtraGrid.Columns.GridColumn ColFore;
        private DevExpress.XtraGrid.Columns.GridColumn ColBack;
        private DevExpress.XtraGrid.Columns.GridColumn ColSource;
        private DevExpress.XtraEditors.Repository.RepositoryItemColorEdit repositoryItemEditColor;
        private System.Windows.Forms.Button btn_font;
        private System.Windows.Forms.TextBox tb_font;
        private DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit repositoryItemSpinEdit;
        private System.Windows.Forms.Button btn_remove;
        private System.Windows.Forms.Button btn_add;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox groupBox1;
        private DevExpress.XtraGrid.Columns.GridColumn colBord;
        private System.Windows.Forms.Label lblSignal;
        private DevExpress.XtraGrid.Columns.GridColumn ColType;
        private DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox repositoryItemComboType;
        private DevExpress.XtraEditors.Repository.RepositoryItemPopupContainerEdit repositoryTechnoEditor;
        private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit repositoryItemEditText;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.NumericUpDown udUpdateTime;
        private System.Windows.Forms.Label label3;
        private DevExpress.XtraGrid.Columns.GridColumn colMax;
        private System.Windows.Forms.TextBox tbTextAlign;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ComboBox cbSourceTemp;
    }
}
