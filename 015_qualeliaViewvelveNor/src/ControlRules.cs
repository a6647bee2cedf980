/*
 * Lets the user edit a list of rules, where each rule has a trigger, a named layout and one
 * command per layout tile, or shows the same rules read-only beside an event log grid. Choosing a
 * rule in lbRules runs UpdateLayout, which sets comboLayout to the rule's layout name. That
 * selection change reaches UpdateCommands, which pads the rule's command list to the layout's tile
 * count and binds it to gridCommands. The host's settings object is shared by all handlers; rules
 * are written back to it only by SaveProperties, while command and action edits change the rule
 * objects directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using DevExpress.Utils;
using DevExpress.Utils.Menu;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

using qualelia.Client.View;
using qualelia.Client.Data;
using qualelia.View.Utility;

namespace qualelia.View.velveNor
{
    /// <summary>
    /// Works in two modes chosen by constructor. The editable mode has no log data source; the log
    /// mode binds a log list, and gridLog.DataSource being non-null is what UpdateLayout checks to
    /// keep the layout combo disabled.
    /// </summary>
    internal class ControlRules : UserControl, IViewPropertyControl
    {
        private IContainer components = null;
        private ListBox lbRules;
        private Button btnEdit;
        private Button btnDelete;
        private Button btnAdd;
        private Panel pnlLayout;
        private GroupBox gbTriggers;
        private GroupBox gbRule;
        private GridControl gridCommands;
        private GridView viewCommands;
        private ComboBox comboLayout;
        private Label label2;
        private GridColumn colNumber;
        private GridColumn colCamera;
        private GridColumn colAction;
        private GridColumn colKeyframes;
        private RepositoryItemCheckEdit checkEdit;
        private SplitContainer splitContainer;
        private GridControl gridLog;
        private GridView viewLog;
        private RepositoryItemPopupContainerEdit camPopupEdit;
        private GridColumn colTime;
        private RepositoryItemDateEdit timeEdit;
        private GridColumn colTrigger;
        private GridColumn colMessage;
        private CheckBox checkFocus;
        private GroupBox gbLog;
        private GridColumn colType;

        private static StringFormat Format = new StringFormat(StringFormatFlags.NoWrap);
        /// <summary>
        /// The host service and settings are set by both constructors before Init runs, because
        /// Init asks the host for the id parser.
        /// </summary>
        private IViewHost3 host;
        private ScenarioSettings settings;
        /// <summary>
        /// Created only by the editable constructor; in log mode this stays null and the camera
        /// column shows text only.
        /// </summary>
        private IChannelTree camChanTree;
        private IChannelIdParser idParser;
        /// <summary>
        /// Holds the pens and brushes used to draw the layout preview; they are created once in
        /// Init and disposed when the control is disposed.
        /// </summary>
        private LayoutPaintArgs paintArgs;
        private FormTrigger triggerForm;
        private FormAction actionForm;

        static ControlRules()
        {
            Format.LineAlignment = StringAlignment.Center;
            Format.Alignment = StringAlignment.Near;
            Format.Trimming = StringTrimming.None;
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ControlRules));
            lbRules = new ListBox();
            btnEdit = new Button();
            btnDelete = new Button();
            btnAdd = new Button();
            pnlLayout = new Panel();
            gbTriggers = new GroupBox();
            gbRule = new GroupBox();
            label2 = new Label();
            gridCommands = new GridControl();
            viewCommands = new GridView();
            colNumber = new GridColumn();
            colCamera = new GridColumn();
            camPopupEdit = new RepositoryItemPopupContainerEdit();
            colAction = new GridColumn();
            colKeyframes = new GridColumn();
            checkEdit = new RepositoryItemCheckEdit();
            comboLayout = new ComboBox();
            splitContainer = new SplitContainer();
            gbLog = new GroupBox();
            gridLog = new GridControl();
            viewLog = new GridView();
            colTime = new GridColumn();
            timeEdit = new RepositoryItemDateEdit();
            colType = new GridColumn();
            colTrigger = new GridColumn();
            colMessage = new GridColumn();
            checkFocus = new CheckBox();
            gbTriggers.SuspendLayout();
            gbRule.SuspendLayout();
            ((ISupportInitialize)gridCommands).BeginInit();
            ((ISupportInitialize)viewCommands).BeginInit();
            ((ISupportInitialize)camPopupEdit).BeginInit();
            ((ISupportInitialize)checkEdit).BeginInit();
            splitContainer.Panel1.SuspendLayout();
            splitContainer.Panel2.SuspendLayout();
            splitContainer.SuspendLayout();
            gbLog.SuspendLayout();
            ((ISupportInitialize)gridLog).BeginInit();
            ((ISupportInitialize)viewLog).BeginInit();
            ((ISupportInitialize)timeEdit).BeginInit();
            SuspendLayout();
            // 
            // lbRules
            // 
            resources.ApplyResources(lbRules, "lbRules");
            lbRules.BorderStyle = BorderStyle.FixedSingle;
            lbRules.DrawMode = DrawMode.OwnerDrawFixed;
            lbRules.Name = "lbRules";
            lbRules.Sorted = true;
            lbRules.DrawItem += new DrawItemEventHandler(lbRules_DrawItem);
            lbRules.SelectedIndexChanged += new EventHandler(lbRules_SelectedIndexChanged);
            // 
            // btnEdit
            // 
            resources.ApplyResources(btnEdit, "btnEdit");
            btnEdit.Image = Properties.Resources.img_edit;
            btnEdit.Name = "btnEdit";
            btnEdit.UseVisualStyleBackColor = true;
            btnEdit.Click += new EventHandler(btnEdit_Click);
            // 
            // btnDelete
            // 
            resources.ApplyResources(btnDelete, "btnDelete");
            btnDelete.Image = Properties.Resources.remove_small;
            btnDelete.Name = "btnDelete";
            btnDelete.UseVisualStyleBackColor = true;
            btnDelete.Click += new EventHandler(btnDelete_Click);
            // 
            // btnAdd
            // 
            resources.ApplyResources(btnAdd, "btnAdd");
            btnAdd.Image = Properties.Resources.img_plus;
            btnAdd.Name = "btnAdd";
            btnAdd.UseVisualStyleBackColor = true;
            btnAdd.Click += new EventHandler(btnAdd_Click);
            // 
            // pnlLayout
            // 
            resources.ApplyResources(pnlLayout, "pnlLayout");
            pnlLayout.BackColor = Color.White;
            pnlLayout.BorderStyle = BorderStyle.FixedSingle;
            pnlLayout.Name = "pnlLayout";
            pnlLayout.Paint += new PaintEventHandler(pnlLayout_Paint);
            // 
            // gbTriggers
            // 
            resources.ApplyResources(gbTriggers, "gbTriggers");
            gbTriggers.Controls.Add(lbRules);
            gbTriggers.Controls.Add(btnAdd);
            gbTriggers.Controls.Add(btnEdit);
            gbTriggers.Controls.Add(btnDelete);
            gbTriggers.Name = "gbTriggers";
            gbTriggers.TabStop = false;
            // 
            // gbRule
            // 
            resources.ApplyResources(gbRule, "gbRule");
            gbRule.Controls.Add(label2);
            gbRule.Controls.Add(gridCommands);
            gbRule.Controls.Add(comboLayout);
            gbRule.Controls.Add(pnlLayout);
            gbRule.Name = "gbRule";
            gbRule.TabStop = false;
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // gridCommands
            // 
            resources.ApplyResources(gridCommands, "gridCommands");
            gridCommands.EmbeddedNavigator.Name = "";
            gridCommands.MainView = viewCommands;
            gridCommands.Name = "gridCommands";
            gridCommands.RepositoryItems.AddRange(new RepositoryItem[] { checkEdit, camPopupEdit });
            gridCommands.ViewCollection.AddRange(new BaseView[] { viewCommands });
            // 
            // viewCommands
            // 
            viewCommands.Columns.AddRange(new GridColumn[] { colNumber, colCamera, colAction, colKeyframes });
            viewCommands.GridControl = gridCommands;
            viewCommands.Name = "viewCommands";
            viewCommands.OptionsBehavior.AutoPopulateColumns = false;
            viewCommands.OptionsCustomization.AllowColumnMoving = false;
            viewCommands.OptionsCustomization.AllowFilter = false;
            viewCommands.OptionsCustomization.AllowGroup = false;
            viewCommands.OptionsCustomization.AllowSort = false;
            viewCommands.OptionsFilter.AllowColumnMRUFilterList = false;
            viewCommands.OptionsFilter.AllowFilterEditor = false;
            viewCommands.OptionsFilter.AllowMRUFilterList = false;
            viewCommands.OptionsMenu.EnableColumnMenu = false;
            viewCommands.OptionsMenu.EnableFooterMenu = false;
            viewCommands.OptionsMenu.EnableGroupPanelMenu = false;
            viewCommands.OptionsSelection.EnableAppearanceFocusedCell = false;
            viewCommands.OptionsSelection.EnableAppearanceFocusedRow = false;
            viewCommands.OptionsSelection.EnableAppearanceHideSelection = false;
            viewCommands.OptionsView.ShowGroupPanel = false;
            viewCommands.OptionsView.ShowIndicator = false;
            viewCommands.CustomDrawCell += new RowCellCustomDrawEventHandler(viewCommands_CustomDrawCell);
            viewCommands.CustomUnboundColumnData += new CustomColumnDataEventHandler(viewCommands_CustomData);
            // 
            // colNumber
            // 
            colNumber.FieldName = "colNumber";
            colNumber.Name = "colNumber";
            colNumber.OptionsColumn.AllowEdit = false;
            colNumber.UnboundType = DevExpress.Data.UnboundColumnType.Integer;
            resources.ApplyResources(colNumber, "colNumber");
            // 
            // colCamera
            // 
            resources.ApplyResources(colCamera, "colCamera");
            colCamera.ColumnEdit = camPopupEdit;
            colCamera.FieldName = "colCamera";
            colCamera.Name = "colCamera";
            colCamera.UnboundType = DevExpress.Data.UnboundColumnType.String;
            // 
            // camPopupEdit
            // 
            resources.ApplyResources(camPopupEdit, "camPopupEdit");
            camPopupEdit.Buttons.AddRange(new EditorButton[] { new EditorButton(ButtonPredefines.Combo) });
            camPopupEdit.Name = "camPopupEdit";
            // 
            // colAction
            // 
            resources.ApplyResources(colAction, "colAction");
            colAction.FieldName = "Action";
            colAction.Name = "colAction";
            // 
            // colKeyframes
            // 
            resources.ApplyResources(colKeyframes, "colKeyframes");
            colKeyframes.ColumnEdit = checkEdit;
            colKeyframes.FieldName = "KeyFrameOnly";
            colKeyframes.Name = "colKeyframes";
            // 
            // checkEdit
            // 
            resources.ApplyResources(checkEdit, "checkEdit");
            checkEdit.Name = "checkEdit";
            // 
            // comboLayout
            // 
            resources.ApplyResources(comboLayout, "comboLayout");
            comboLayout.DropDownStyle = ComboBoxStyle.DropDownList;
            comboLayout.FormattingEnabled = true;
            comboLayout.Name = "comboLayout";
            comboLayout.SelectedIndexChanged += new EventHandler(comboLayout_SelectedIndexChanged);
            // 
            // splitContainer
            // 
            resources.ApplyResources(splitContainer, "splitContainer");
            splitContainer.Name = "splitContainer";
            splitContainer.Panel1.Controls.Add(gbLog);
            splitContainer.Panel2.Controls.Add(gbRule);
            splitContainer.Panel2.Controls.Add(gbTriggers);
            // 
            // gbLog
            // 
            resources.ApplyResources(gbLog, "gbLog");
            gbLog.Controls.Add(gridLog);
            gbLog.Controls.Add(checkFocus);
            gbLog.Name = "gbLog";
            gbLog.TabStop = false;
            // 
            // gridLog
            // 
            resources.ApplyResources(gridLog, "gridLog");
            gridLog.EmbeddedNavigator.Name = "";
            gridLog.MainView = viewLog;
            gridLog.Name = "gridLog";
            gridLog.RepositoryItems.AddRange(new RepositoryItem[] { timeEdit });
            gridLog.ViewCollection.AddRange(new BaseView[] { viewLog });
            // 
            // viewLog
            // 
            viewLog.Columns.AddRange(new GridColumn[] { colTime, colType, colTrigger, colMessage });
            viewLog.FocusRectStyle = DrawFocusRectStyle.RowFocus;
            viewLog.GridControl = gridLog;
            viewLog.Name = "viewLog";
            viewLog.OptionsBehavior.Editable = false;
            viewLog.OptionsCustomization.AllowFilter = false;
            viewLog.OptionsCustomization.AllowGroup = false;
            viewLog.OptionsFilter.AllowColumnMRUFilterList = false;
            viewLog.OptionsFilter.AllowMRUFilterList = false;
            viewLog.OptionsMenu.EnableColumnMenu = false;
            viewLog.OptionsMenu.EnableFooterMenu = false;
            viewLog.OptionsMenu.EnableGroupPanelMenu = false;
            viewLog.OptionsSelection.EnableAppearanceFocusedCell = false;
            viewLog.OptionsSelection.EnableAppearanceFocusedRow = false;
            viewLog.OptionsSelection.EnableAppearanceHideSelection = false;
            viewLog.OptionsView.ShowGroupPanel = false;
            viewLog.OptionsView.ShowPreviewLines = false;
            viewLog.SortInfo.AddRange(new GridColumnSortInfo[] { new GridColumnSortInfo(colTime, DevExpress.Data.ColumnSortOrder.Descending) });
            viewLog.CustomDrawCell += new RowCellCustomDrawEventHandler(viewLog_CustomDrawCell);
            viewLog.FocusedRowChanged += new FocusedRowChangedEventHandler(viewLog_FocusedRowChanged);
            viewLog.RowStyle += new RowStyleEventHandler(viewLog_RowStyle);
            viewLog.RowCountChanged += new EventHandler(viewLog_RowCountChanged);
            viewLog.ShowGridMenu += new GridMenuEventHandler(viewLog_ShowGridMenu);
            // 
            // colTime
            // 
            resources.ApplyResources(colTime, "colTime");
            colTime.ColumnEdit = timeEdit;
            colTime.FieldName = "Stamp";
            colTime.Name = "colTime";
            // 
            // timeEdit
            // 
            resources.ApplyResources(timeEdit, "timeEdit");
            timeEdit.Buttons.AddRange(new EditorButton[] { new EditorButton(ButtonPredefines.Combo) });
            timeEdit.DisplayFormat.FormatString = "HH : mm : ss";
            timeEdit.DisplayFormat.FormatType = FormatType.DateTime;
            timeEdit.Mask.EditMask = resources.GetString("timeEdit.Mask.EditMask");
            timeEdit.Name = "timeEdit";
            // 
            // colType
            // 
            resources.ApplyResources(colType, "colType");
            colType.FieldName = "Type";
            colType.Name = "colType";
            // 
            // colTrigger
            // 
            resources.ApplyResources(colTrigger, "colTrigger");
            colTrigger.FieldName = "Trigger";
            colTrigger.Name = "colTrigger";
            // 
            // colMessage
            // 
            resources.ApplyResources(colMessage, "colMessage");
            colMessage.FieldName = "Message";
            colMessage.Name = "colMessage";
            // 
            // checkFocus
            // 
            resources.ApplyResources(checkFocus, "checkFocus");
            checkFocus.Checked = true;
            checkFocus.CheckState = CheckState.Checked;
            checkFocus.Name = "checkFocus";
            checkFocus.UseVisualStyleBackColor = true;
            // 
            // ControlRules
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(splitContainer);
            Name = "ControlRules";
            gbTriggers.ResumeLayout(false);
            gbRule.ResumeLayout(false);
            gbRule.PerformLayout();
            ((ISupportInitialize)gridCommands).EndInit();
            ((ISupportInitialize)viewCommands).EndInit();
            ((ISupportInitialize)camPopupEdit).EndInit();
            ((ISupportInitialize)checkEdit).EndInit();
            splitContainer.Panel1.ResumeLayout(false);
            splitContainer.Panel2.ResumeLayout(false);
            splitContainer.ResumeLayout(false);
            gbLog.ResumeLayout(false);
            gbLog.PerformLayout();
            ((ISupportInitialize)gridLog).EndInit();
            ((ISupportInitialize)viewLog).EndInit();
            ((ISupportInitialize)timeEdit).EndInit();
            ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Holds the setup shared by both constructors. The side pen uses alpha 75 of 255, so tile
        /// edges are drawn as a faint version of the panel's fore colour.
        /// </summary>
        private void Init()
        {
            InitializeComponent();
            idParser = (IChannelIdParser)host.GetService(typeof(IChannelIdParser));
            paintArgs = new LayoutPaintArgs();
            paintArgs.DrawText = false;
            paintArgs.DrawNumbers = true;
            paintArgs.Font = pnlLayout.Font;
            paintArgs.ForePen = new System.Drawing.Pen(pnlLayout.ForeColor);
            paintArgs.BackBrush = new System.Drawing.SolidBrush(System.Drawing.Color.WhiteSmoke);
            paintArgs.ForeBrush = new System.Drawing.SolidBrush(pnlLayout.ForeColor);
            paintArgs.SidePen = new System.Drawing.Pen(System.Drawing.Color.FromArgb(75, pnlLayout.ForeColor));
            Disposed += new EventHandler(ControlRules_Disposed);
        }
        /// <summary>
        /// Builds the editable mode: the log half of the split is collapsed, actions are edited
        /// through a button editor, and cameras are picked from a channel tree shown as the camera
        /// cell's drop-down.
        /// </summary>
        public ControlRules(IViewHost3 host, ScenarioSettings settings)
        {
            this.host = host;
            this.settings = settings;
            Init();
            gridLog.Visible = false;
            splitContainer.Panel1Collapsed = true;
            RepositoryItemActionEdit actionEdit = new RepositoryItemActionEdit();
            colAction.ColumnEdit = actionEdit;
            actionEdit.ButtonClick += new ButtonPressedEventHandler(actionEdit_ButtonClick);
            camChanTree = host.CreateChannelTree();
            camChanTree.AllowDrag = false;
            camChanTree.MultiSelect = false;
            camChanTree.Filter = ChannelTreeFilter.Cameras;
            // Writes the chosen camera into the focused command row and refreshes that row so the
            // unbound camera column asks the id parser for the new display name.
            camChanTree.AfterSelectionChanged += new EventHandler((object s, EventArgs e)=>
            {
                if(camChanTree.SelectedChannel != null)
                {
                    CommandSettings cmd = viewCommands.GetRow(viewCommands.FocusedRowHandle) as CommandSettings;
                    cmd.CamId = camChanTree.SelectedChannel;
                    viewCommands.RefreshRow(viewCommands.FocusedRowHandle);
                }
            });
            PopupContainerControl popup = new PopupContainerControl();
            // The popup takes the tree's current size before the tree is docked to fill it, so the
            // drop-down opens at that size.
            popup.ClientSize = camChanTree.Control.Size;
            popup.Controls.Add(camChanTree.Control);
            camPopupEdit.PopupControl = popup;
            camChanTree.Control.Dock = DockStyle.Fill;
        }
        /// <summary>
        /// Builds the read-only log mode. The rule buttons are hidden and the list is stretched
        /// down to where the buttons ended, so it fills their space. Rules and layouts are loaded
        /// here directly, and the grids are not editable.
        /// </summary>
        public ControlRules(IViewHost3 host, ScenarioSettings settings, BindingList<LogEntry> logSource)
        {
            this.host = host;
            this.settings = settings;
            Init();
            btnAdd.Visible = false;
            btnEdit.Visible = false;
            btnDelete.Visible = false;
            lbRules.Enabled = false;
            lbRules.Height += btnAdd.Bottom - lbRules.Bottom;
            viewCommands.OptionsBehavior.Editable = false;
            viewCommands.FocusRectStyle = DrawFocusRectStyle.None;

            splitContainer.SplitterDistance = 200;
            InternalLoad();
            gridLog.DataSource = logSource;
        }
        private void ControlRules_Disposed(object sender, EventArgs e)
        {
            paintArgs.ForePen.Dispose();
            paintArgs.BackBrush.Dispose();
            paintArgs.ForeBrush.Dispose();
            paintArgs.SidePen.Dispose();
            if (triggerForm != null)
                triggerForm.Dispose();
            if (actionForm != null)
                actionForm.Dispose();
        }
        /// <summary>
        /// Only adds items; calling it twice would list every rule and layout name again.
        /// </summary>
        private void InternalLoad()
        {
            foreach (RuleSettings rs in settings.Rules)
            {
                lbRules.Items.Add(rs);
            }

            foreach (Layout layout in settings.Layouts)
            {
                comboLayout.Items.Add(layout.Name);
            }
        }
        #region IViewPropertyControl Members
        /// <summary>
        /// Selecting the first rule starts the selection chain that fills the layout combo and the
        /// command grid.
        /// </summary>
        public void LoadProperties()
        {
            InternalLoad();
            if (lbRules.Items.Count > 0)
                lbRules.SelectedIndex = 0;
        }

        /// <summary>
        /// Replaces the stored rules with the list's items in list order. Because lbRules is
        /// sorted, that order can differ from the order the rules were loaded in.
        /// </summary>
        public void SaveProperties()
        {
            settings.Rules.Clear();
            foreach (object o in lbRules.Items)
            {
                settings.Rules.Add(o as RuleSettings);
            }
        }

        public void CancelProperties()
        {
        }

        public void CloseProperties()
        {
        }
        #endregion

        /// <summary>
        /// Each dialog is created on first use and then reused for every later edit.
        /// </summary>
        private FormTrigger TriggerForm { get { return triggerForm ?? (triggerForm = new FormTrigger(host)); } }

        private FormAction ActionForm { get { return actionForm ?? (actionForm = new FormAction(host)); } }

        /// <summary>
        /// A new rule gets the first layout by default. Setting comboLayout.SelectedIndex to 0
        /// after the rule is selected makes comboLayout_SelectedIndexChanged store that layout name
        /// in the new rule.
        /// </summary>
        private void btnAdd_Click(object sender, EventArgs e)
        {
            TriggerForm.Settings = new TriggerSettings();
            if (TriggerForm.ShowDialog(this) == DialogResult.OK)
            {
                RuleSettings rs = new RuleSettings(TriggerForm.Settings);
                lbRules.Items.Add(rs);
                lbRules.SelectedItem = rs;
                if (comboLayout.Items.Count > 0)
                    comboLayout.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Keeps a selection at the same position. For example, deleting index 2 of 3 items leaves
        /// 2 items, so Math.Min(2, 1) selects the new last item. Deleting the only item gives -1
        /// and clears the selection.
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            int index = lbRules.SelectedIndex;
            if (index >= 0)
            {
                lbRules.Items.RemoveAt(index);
                lbRules.SelectedIndex = Math.Min(index, lbRules.Items.Count - 1);
            }
        }

        /// <summary>
        /// The item is removed and inserted again so the list places and draws it from its possibly
        /// changed trigger. This happens whether or not the dialog returns OK.
        /// </summary>
        private void btnEdit_Click(object sender, EventArgs e)
        {
            int index = lbRules.SelectedIndex;
            if (index >= 0)
            {
                RuleSettings rs = lbRules.Items[index] as RuleSettings;
                lbRules.Items.RemoveAt(index);
                TriggerForm.Settings = rs.Trigger;
                if (TriggerForm.ShowDialog(this) == DialogResult.OK)
                {
                    rs.Trigger = TriggerForm.Settings;
                }
                lbRules.Items.Insert(index, rs);
                lbRules.SelectedItem = rs;
            }
        }

        /// <summary>
        /// The trigger paints its own text; the index is -1 when the list draws with no items, and
        /// nothing is drawn then.
        /// </summary>
        private void lbRules_DrawItem(object sender, DrawItemEventArgs e)
        {
            if (e.Index >= 0)
            {
                e.DrawBackground();
                TriggerSettings ts = (lbRules.Items[e.Index] as RuleSettings).Trigger;
                using(var brush = new SolidBrush(e.ForeColor))
                {
                    ts.Paint(e.Graphics, brush, e.Font, e.Bounds);
                }
            }
        }

        private void lbRules_SelectedIndexChanged(object sender, EventArgs e)
        {
            int index = lbRules.SelectedIndex;
            btnDelete.Enabled = btnEdit.Enabled = index >= 0;

            UpdateLayout(index >= 0 ? lbRules.Items[index] as RuleSettings : null);
        }

        /// <summary>
        /// Setting SelectedIndex to the value it already has raises no change event. In that case
        /// the command grid is refreshed here directly; otherwise comboLayout_SelectedIndexChanged
        /// does it. A rule whose layout name is not in the combo gets -1 and an empty grid.
        /// </summary>
        private void UpdateLayout(RuleSettings rs)
        {
            int iLayout = -1;
            comboLayout.Enabled = gridLog.DataSource == null && rs != null;
            if (rs != null)
                iLayout = comboLayout.Items.IndexOf(rs.Layout);

            if (iLayout != comboLayout.SelectedIndex)
            {
                comboLayout.SelectedIndex = iLayout;
            }
            else
            {
                UpdateCommands(rs, iLayout);
            }
        }

        /// <summary>
        /// Stores the chosen layout name in the selected rule, so both a user's choice and the
        /// programmatic selection from UpdateLayout write back to the rule.
        /// </summary>
        private void comboLayout_SelectedIndexChanged(object sender, EventArgs e)
        {
            int index = lbRules.SelectedIndex;
            RuleSettings rs = index >= 0 ? lbRules.Items[index] as RuleSettings : null;
            int iLayout = comboLayout.SelectedIndex;
            if (iLayout >= 0)
                rs.Layout = comboLayout.Items[iLayout] as string;
            UpdateCommands(rs, iLayout);
        }

        /// <summary>
        /// Pads the rule's commands up to the layout's tile count but never trims them, so extra
        /// commands remain stored. For example, a rule with 2 commands shown with a 4-tile layout
        /// gains 2 new empty commands, and the grid lists commands 0 to 3.
        /// </summary>
        private void UpdateCommands(RuleSettings rs, int iLayout)
        {
            pnlLayout.Invalidate();
            List<CommandSettings> lcs = new List<CommandSettings>(3);
            if (rs != null && iLayout>= 0)
            {
                // iLayout indexes both comboLayout and settings.Layouts, because the combo is
                // filled from settings.Layouts in the same order.
                int count = settings.Layouts[iLayout].LeafCount;
                for (int i = rs.Commands.Count; i < count; i++)
                {
                    rs.Commands.Add(new CommandSettings());
                }
                for (int i = 0; i < count; i++)
                {
                    lcs.Add(rs.Commands[i]);
                }
            }
            gridCommands.DataSource = lcs;
            gridCommands.Refresh();
        }

        private void viewCommands_CustomData(object sender, CustomColumnDataEventArgs e)
        {
            if (e.IsGetData)
            {
                // Tiles are numbered from 1 to match the preview, whose leaf counter also starts
                // at 1. The first data row (index 0) therefore shows 1.
                const int OffsetGroupHeaders = 1;
                if (e.Column == colNumber)
                {
                    int idx = e.ListSourceRowIndex + OffsetGroupHeaders;
                    e.Value = idx;
                }
                else if (e.Column == colCamera)
                {
                    CommandSettings cmd = viewCommands.GetRow(e.RowHandle) as CommandSettings;
                    e.Value = idParser.GetDisplayName(cmd.CamId);
                }
            }
        }


        /// <summary>
        /// Action cells are painted by the action object itself; setting Handled stops the grid
        /// drawing its default text over them.
        /// </summary>
        private void viewCommands_CustomDrawCell(object sender, RowCellCustomDrawEventArgs e)
        {
            if (e.Column == colAction)
            {
                (e.CellValue as ActionSettings).Paint(e.Graphics,
                    e.Appearance.GetForeBrush(e.Cache),
                    e.Appearance.Font, e.Bounds);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Edits the focused row's action in the shared dialog and writes it back only when the
        /// dialog returns OK.
        /// </summary>
        private void actionEdit_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            CommandSettings cmd = viewCommands.GetRow(viewCommands.FocusedRowHandle) as CommandSettings;
            ActionForm.Settings = cmd.Action;
            if (ActionForm.ShowDialog(this) == DialogResult.OK)
            {
                cmd.Action = ActionForm.Settings;
                viewCommands.RefreshRow(viewCommands.FocusedRowHandle);
            }
        }

        /// <summary>
        /// Row handles below 0 are not data rows, so they are skipped. A null trigger leaves the
        /// cell blank, because Handled is still set.
        /// </summary>
        private void viewLog_CustomDrawCell(object sender, RowCellCustomDrawEventArgs e)
        {
            if(e.RowHandle >= 0 && e.Column == colTrigger)
            {
                LogEntry le = viewLog.GetRow(e.RowHandle) as LogEntry;
                if(le.Trigger != null)
                {
                    le.Trigger.Paint(e.Graphics,
                        e.Cache.GetSolidBrush(e.Appearance.ForeColor),
                        e.Appearance.Font, e.Bounds);
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Entries with a rule id of 0 or more take that entry's colour; negative ids are drawn
        /// light grey.
        /// </summary>
        private void viewLog_RowStyle(object sender, RowStyleEventArgs e)
        {
            LogEntry le = viewLog.GetRow(e.RowHandle) as LogEntry;
            if(le != null)
            {
                if(le.IdRule >= 0)
                    e.Appearance.BackColor = le.Color;
                else
                    e.Appearance.BackColor = Color.LightGray;
            }
        }

        /// <summary>
        /// While the follow box is checked, focus moves to the row of the last item in the bound
        /// list. The grid sorts by time descending, so the data index is converted to a row handle
        /// first.
        /// </summary>
        private void viewLog_RowCountChanged(object sender, EventArgs e)
        {
            if (checkFocus.Checked)
                viewLog.FocusedRowHandle = viewLog.GetRowHandle((viewLog.DataSource as IList<LogEntry>).Count - 1);
        }

        /// <summary>
        /// Selects the rule whose Id matches the focused entry's rule id. When no rule matches, or
        /// no row is focused, the rule selection is cleared.
        /// </summary>
        private void viewLog_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            RuleSettings rs = null;
            LogEntry le = viewLog.GetRow(e.FocusedRowHandle) as LogEntry;
            if(le != null)
            {
                rs = settings.Rules.Find((RuleSettings r)=>
                {
                    return r.Id == le.IdRule;
                });
            }
            lbRules.SelectedItem = rs;
        }

        /// <summary>
        /// Inside a row, the default grid menu is replaced with a single Clear item that empties
        /// the bound log list.
        /// </summary>
        private void viewLog_ShowGridMenu(object sender, GridMenuEventArgs e)
        {
            if (e.HitInfo.InRow)
            {
                e.Menu = new DevExpress.XtraGrid.Menu.GridViewMenu(viewLog);
                e.Menu.Items.Add(new DXMenuItem(Properties.Resources.Clear, (object _o, EventArgs _e) => 
                    {
                        (gridLog.DataSource as BindingList<LogEntry>).Clear();
                    }, Properties.Resources.remove_small));
            }
        }

        public void SetLogSource(BindingList<LogEntry> entries)
        {
            gridLog.DataSource = entries;
        }

        /// <summary>
        /// The leaf counter is reset on every paint so tile numbers always start at 1. The Graphics
        /// object is cleared afterwards so paintArgs does not keep it after the paint event.
        /// </summary>
        private void pnlLayout_Paint(object sender, PaintEventArgs e)
        {
            int iLayout = comboLayout.SelectedIndex;
            paintArgs.Gfx = e.Graphics;
            paintArgs.LeafCounter = 1;
            if (iLayout >= 0 && iLayout < settings.Layouts.Count)
            {
                settings.Layouts[iLayout].Paint(pnlLayout.ClientRectangle, paintArgs);
            }
            paintArgs.Gfx = null;
        }

        /// <summary>
        /// Refreshes the layout names each time the control is shown. The rule selection is cleared
        /// first so that emptying the combo does not write to a rule. Restoring the selection then
        /// matches the rule's stored layout name against the new list; a name that is no longer
        /// there gives no selected layout and an empty grid.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (Visible)
            {
                int sel = lbRules.SelectedIndex;
                lbRules.SelectedIndex = -1;
                comboLayout.Items.Clear();

                foreach (Layout layout in settings.Layouts)
                {
                    comboLayout.Items.Add(layout.Name);
                }
                lbRules.SelectedIndex = sel;
            }
        }
    }
}
