/*
 * Edits per-signal drawing settings in a DevExpress grid, in one of two modes chosen by
 * LoadDatasource. In preferences mode the grid holds two fixed rows, analog and digital, backed by
 * Preferences.Graph. In graph mode it holds one row per ChannelRef of the graph. Each row is a
 * ChannelRefInfo copy of the settings, so grid edits reach the channels only when SaveDatasource
 * runs. SaveDatasource then writes values back, replaces channels whose Id was changed in the
 * grid, and removes channels queued through the right-click menu. LoadDatasource must run before
 * SaveDatasource, because saving relies on the mode, rows and flags that loading sets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Grid;
using qualelia.Client.View;
using qualelia.Utility;

namespace qualelia.View.GraphMan
{
    /// <summary>
    /// User control for showing a list of signals with their characteristics.
    /// </summary>
    internal class SignalPropertiesTab : UserControl, Common.IViewPropertiesNode, Client.View.IViewPreferencesNode
    {
        /// <summary>
        /// Represents signal properties info.
        /// </summary>
        internal class ChannelRefInfo
        {
            #region Fields (7) 

            private string name; //Name of the channel
            private string id; //the channel (the name can be different, e.g. in case of event and group channel)
            private int colorIndex; //the color (default index) (could have been disposed)
            private bool bFilled; //if it is filled or not (specially for digital channels)
            private int penWidth; //the width
            private string dynamicColorId; //the dynamic color
            private string lengthChannelId; //name of the length channel (plr)
            private float lengthRes; //resolution of the length channel (plr)

            /// <summary>
            /// The ChannelRef this row edits. It is null for the two preferences rows built by the
            /// first constructor, and SaveDatasource points it at a new channel when the row's Id
            /// was changed.
            /// </summary>
            public ChannelRef Channel;

            #endregion Fields 

            #region Constructors (2) 

            /// <summary>
            /// Constructor, used for static settings (analog, digital, ...)
            /// </summary>
            public ChannelRefInfo(string name, int colorIndex, bool bFilled, int penWidth, float lengthRes)
            {
                // For preferences rows the id equals the display name, and both channel links
                // start as Util.InvalidId, which the pickers offer as a special node.
                this.name = name;
                this.id = name;
                this.colorIndex = colorIndex;
                this.bFilled = bFilled;
                this.penWidth = penWidth;
                dynamicColorId = Util.InvalidId;
                lengthChannelId = Util.InvalidId;
                this.lengthRes = lengthRes;
                Channel = null;
            }

            /// <summary>
            /// Constructor, with all info filled in already
            /// </summary>
            public ChannelRefInfo(ChannelRef channel)
            {
                // Takes a snapshot of the channel's current settings; grid edits change only this
                // copy until SaveDatasource copies them back.
                this.name = channel.Name;
                this.id = channel.Id;
                this.colorIndex = channel.ColorIndex;
                this.bFilled = channel.Filled;
                this.penWidth = channel.PenWidth;
                this.dynamicColorId = channel.DynamicColorId;
                this.lengthChannelId = channel.LengthChannelId;
                this.lengthRes = channel.LengthResolution;
                Channel = channel;
            }

            #endregion Constructors 

            #region Properties (7) 

            /// <summary>
            /// Name of the channel
            /// </summary>
            public string Name { get { return name; } }

            /// <summary>
            /// Id of the channel (the name can be different, e.g. in case of event and group channel)
            /// </summary>
            public string Id
            {
                get { return id; }
                set
                {
                    // A null value is ignored, so Id never becomes null; SaveDatasource compares
                    // it with the channel's own Id.
                    if (value == null)
                        return;

                    id = value;
                }
            }

            /// <summary>
            /// The color (default index) (could have been disposed)
            /// </summary>
            public int ColorIndex { get { return colorIndex; } set { colorIndex = value; } }

            /// <summary>
            /// If it is filled or not (specially for digital channels)
            /// </summary>
            public bool Filled { get { return bFilled; } set { bFilled = value; } }

            /// <summary>
            /// The width
            /// </summary>
            public int PenWidth { get { return penWidth; } set { penWidth = value; } }

            /// <summary>
            /// The dynamic color id
            /// </summary>
            public string DynamicColorId 
            { 
                get
                {
                    return dynamicColorId;
                }
                set
                {
                    // Null or empty is stored as Util.InvalidId, so the row matches the picker's
                    // special node and the channel receives InvalidId rather than an empty string.
                    if (string.IsNullOrEmpty(value))
                        dynamicColorId = Util.InvalidId;
                    else
                        dynamicColorId = value;
                }
            }

            /// <summary>
            /// Get/set the lengthchannel id
            /// </summary>
            public string LengthChannelId
            {
                get
                {
                    return lengthChannelId;
                }
                set
                {
                    // Same rule as DynamicColorId: null or empty becomes Util.InvalidId, the value
                    // the length picker shows as using the x axis length.
                    if (string.IsNullOrEmpty(value))
                        lengthChannelId = Util.InvalidId;
                    else
                        lengthChannelId = value;
                }
            }

            /// <summary>
            /// Get/set the length resolution
            /// </summary>
            public float LengthResolution
            {
                get
                {
                    return lengthRes;
                }
                set
                {
                    lengthRes = value;
                }
            }

            #endregion Properties 
        }

        #region Fields (15) 

        protected GridControl gridControl1;
        protected GridView gridView1;
        protected RepositoryItemTextEdit repositoryItemTextEdit1;
        protected GridColumn colName;
        protected GridColumn colColor;
        protected GridColumn colFilled;
        protected GridColumn colWidth;
        protected RepositoryItemCheckEdit repositoryItemCheckEdit1;
        protected RepositoryItemSpinEdit repositoryItemSpinEdit1;
        /// <summary>
        /// Created in the constructor; its Colors list is replaced on each load with the palette of
        /// the current mode.
        /// </summary>
        protected qualelia.View.Utility.RepositoryItemColorComboEdit repComboEdit;
        protected GridColumn colDynColor;
        protected qualelia.Utility.Controls.Grid.GridChannelEditor repDynColorEdit;
        /// <summary>
        /// Channel picker for the Name column in graph mode, which lets a row be switched to
        /// another channel id.
        /// </summary>
        protected qualelia.Utility.Controls.Grid.GridChannelEditor repChannelEdit;
        /// <summary>
        /// Set only in preferences mode; SaveDatasource writes the analog and digital settings into
        /// it.
        /// </summary>
        protected PrefGraph prefGraph;
        /// <summary>
        /// Mode set by the last LoadDatasource. It selects the SaveDatasource branch and blocks the
        /// remove menu for the fixed preference rows.
        /// </summary>
        protected bool bPreferences;
        private GridColumn colLength;
        private GridColumn colLengthRes;
        private RepositoryItemSpinEdit repositoryItemSpinEdit2;
        protected qualelia.Utility.Controls.Grid.GridChannelEditor repLengthChannelEdit;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Grid data source holding ChannelRefInfo rows. In preferences mode, index 0 is analog and
        /// index 1 is digital, and SaveDatasource relies on that order.
        /// </summary>
        protected ArrayList channels = new ArrayList();
        /// <summary>
        /// Removed rows wait here until SaveDatasource disposes their channels. LoadDatasource
        /// clears the list, so a reload before saving discards pending removals.
        /// </summary>
        protected List<ChannelRefInfo> deletedChannels = new List<ChannelRefInfo>(); //keep track of the channels to delete
        protected bool bShowLengthChannel; //shows whether we need to show length channel

        /// <summary>
        /// Right-click menu with one item. The item's Tag carries the row that OnRemoveSignal
        /// removes.
        /// </summary>
        protected ContextMenuStrip contextMenu;
        protected ToolStripItem removeSignalMenuItem;

        /// <summary>
        /// Returned by Nodes; nothing in this class adds to it.
        /// </summary>
        protected List<qualelia.Client.View.IViewPreferencesNode> nodes = new List<qualelia.Client.View.IViewPreferencesNode>();

        #endregion Fields 

        #region Constructors (3) 

        /// <summary>
        /// Constructor
        /// </summary>
        public SignalPropertiesTab(qualelia.Client.View.IViewHost host)
        {
            // The designer builds the grid first. In design mode the method returns before the
            // runtime editors and menu are created.
            InitializeComponent();
            if (DesignMode)
                return;

            colName.Caption = qualelia.View.Properties.Resources.strName;
            colColor.Caption = qualelia.View.Properties.Resources.strColor;
            colFilled.Caption = qualelia.View.Properties.Resources.strFilled;
            colWidth.Caption = qualelia.View.Properties.Resources.strPenWidth;
            colDynColor.Caption = qualelia.View.Properties.Resources.strDynamicColor;
            // The resource text holds literal backslash-r-backslash-n sequences. Replacing them
            // with real line breaks lets the caption wrap onto two lines.
            colLength.Caption = qualelia.View.Properties.Resources.strLengthChannel.Replace("\\r\\n", "\r\n");
            colLengthRes.Caption = qualelia.View.Properties.Resources.strLengthResolution.Replace("\\r\\n", "\r\n");

            repComboEdit = new qualelia.View.Utility.RepositoryItemColorComboEdit();
            colColor.ColumnEdit = repComboEdit;

            // Dynamic color picker. The InvalidId special node labelled disabled lets a row have
            // no dynamic color, and the tree, when present, lists only value channels.
            repDynColorEdit = new qualelia.Utility.Controls.Grid.GridChannelEditor(host as qualelia.Client.View.IViewHost3);
            repDynColorEdit.AddSpecialNode(Util.InvalidId, qualelia.View.Properties.Resources.strDisabled, qualelia.View.Properties.Resources.staticColorImage);
            if (repDynColorEdit.Tree != null)
                repDynColorEdit.Tree.Filter = ChannelTreeFilter.ValueChannel;
            colDynColor.ColumnEdit = repDynColorEdit.Editor;

            // Length channel picker. Its InvalidId special node means the x axis length is used
            // instead of a channel.
            repLengthChannelEdit = new qualelia.Utility.Controls.Grid.GridChannelEditor(host as qualelia.Client.View.IViewHost3);
            repLengthChannelEdit.AddSpecialNode(Util.InvalidId, qualelia.View.Properties.Resources.UseXAxisLength, qualelia.View.Properties.Resources.staticValImage);
            if (repLengthChannelEdit.Tree != null)
                repLengthChannelEdit.Tree.Filter = ChannelTreeFilter.ValueChannel;
            colLength.ColumnEdit = repLengthChannelEdit.Editor;

            // Not bound to a column here; LoadDatasource attaches it to the Name column in graph
            // mode, and the ShowingEditor handler adjusts its filter per row.
            repChannelEdit = new qualelia.Utility.Controls.Grid.GridChannelEditor(host as qualelia.Client.View.IViewHost3);
            gridView1.ShowingEditor += new System.ComponentModel.CancelEventHandler(gridView1_ShowingEditor);

            contextMenu = new ContextMenuStrip();
            // The returned item is kept so the MouseUp handler can store the clicked row in its
            // Tag.
            removeSignalMenuItem = contextMenu.Items.Add(qualelia.View.Properties.Resources.RemoveSignal, null, OnRemoveSignal);
        }

        /// <summary>
        /// Dispose
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The editors and menu created in the constructor are not in components, so each is
            // disposed explicitly here.
            if (disposing)
            {
                repDynColorEdit.Dispose();
                repChannelEdit.Dispose();
                repLengthChannelEdit.Dispose();

                repComboEdit.Dispose();
                contextMenu.Dispose();

                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Initializes the components in the user control
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SignalPropertiesTab));
            this.gridControl1 = new DevExpress.XtraGrid.GridControl();
            this.gridView1 = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colName = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemTextEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            this.colColor = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colDynColor = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colFilled = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemCheckEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            this.colWidth = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemSpinEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit();
            this.colLength = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colLengthRes = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemSpinEdit2 = new DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemSpinEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemSpinEdit2)).BeginInit();
            this.SuspendLayout();
            // 
            // gridControl1
            // 
            resources.ApplyResources(this.gridControl1, "gridControl1");
            // 
            // gridControl1.EmbeddedNavigator
            // 
            this.gridControl1.EmbeddedNavigator.Name = qualelia.View.Properties.Resources.strName;
            this.gridControl1.MainView = this.gridView1;
            this.gridControl1.Name = "gridControl1";
            this.gridControl1.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemTextEdit1,
            this.repositoryItemCheckEdit1,
            this.repositoryItemSpinEdit1,
            this.repositoryItemSpinEdit2});
            this.gridControl1.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView1});
            // 
            // gridView1
            // 
            this.gridView1.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colName,
            this.colColor,
            this.colDynColor,
            this.colFilled,
            this.colWidth,
            this.colLength,
            this.colLengthRes});
            this.gridView1.GridControl = this.gridControl1;
            resources.ApplyResources(this.gridView1, "gridView1");
            this.gridView1.Name = "gridView1";
            this.gridView1.OptionsBehavior.AutoUpdateTotalSummary = false;
            this.gridView1.OptionsBehavior.KeepGroupExpandedOnSorting = false;
            this.gridView1.OptionsCustomization.AllowFilter = false;
            this.gridView1.OptionsDetail.AllowZoomDetail = false;
            this.gridView1.OptionsDetail.EnableMasterViewMode = false;
            this.gridView1.OptionsMenu.EnableColumnMenu = false;
            this.gridView1.OptionsMenu.EnableFooterMenu = false;
            this.gridView1.OptionsMenu.EnableGroupPanelMenu = false;
            this.gridView1.OptionsNavigation.AutoMoveRowFocus = false;
            this.gridView1.OptionsView.ShowFilterPanelMode = DevExpress.XtraGrid.Views.Base.ShowFilterPanelMode.Never;
            this.gridView1.OptionsView.ShowGroupPanel = false;
            this.gridView1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.gridView1_MouseUp);
            // 
            // colName
            // 
            resources.ApplyResources(this.colName, "colName");
            this.colName.ColumnEdit = this.repositoryItemTextEdit1;
            this.colName.FieldName = "Name";
            this.colName.Name = "colName";
            this.colName.OptionsColumn.AllowEdit = false;
            this.colName.OptionsColumn.ReadOnly = true;
            this.colName.ToolTip = null;
            // 
            // repositoryItemTextEdit1
            // 
            resources.ApplyResources(this.repositoryItemTextEdit1, "repositoryItemTextEdit1");
            this.repositoryItemTextEdit1.Name = "repositoryItemTextEdit1";
            this.repositoryItemTextEdit1.ReadOnly = true;
            // 
            // colColor
            // 
            resources.ApplyResources(this.colColor, "colColor");
            this.colColor.FieldName = "ColorIndex";
            this.colColor.Name = "colColor";
            this.colColor.ToolTip = null;
            // 
            // colDynColor
            // 
            resources.ApplyResources(this.colDynColor, "colDynColor");
            this.colDynColor.FieldName = "DynamicColorId";
            this.colDynColor.Name = "colDynColor";
            // 
            // colFilled
            // 
            resources.ApplyResources(this.colFilled, "colFilled");
            this.colFilled.ColumnEdit = this.repositoryItemCheckEdit1;
            this.colFilled.FieldName = "Filled";
            this.colFilled.Name = "colFilled";
            this.colFilled.ToolTip = null;
            // 
            // repositoryItemCheckEdit1
            // 
            resources.ApplyResources(this.repositoryItemCheckEdit1, "repositoryItemCheckEdit1");
            this.repositoryItemCheckEdit1.FullFocusRect = true;
            this.repositoryItemCheckEdit1.Name = "repositoryItemCheckEdit1";
            // 
            // colWidth
            // 
            resources.ApplyResources(this.colWidth, "colWidth");
            this.colWidth.ColumnEdit = this.repositoryItemSpinEdit1;
            this.colWidth.FieldName = "PenWidth";
            this.colWidth.Name = "colWidth";
            this.colWidth.ToolTip = null;
            // 
            // repositoryItemSpinEdit1
            // 
            resources.ApplyResources(this.repositoryItemSpinEdit1, "repositoryItemSpinEdit1");
            this.repositoryItemSpinEdit1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.repositoryItemSpinEdit1.IsFloatValue = false;
            this.repositoryItemSpinEdit1.MaxValue = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.repositoryItemSpinEdit1.MinValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.repositoryItemSpinEdit1.Name = "repositoryItemSpinEdit1";
            // 
            // colLength
            // 
            resources.ApplyResources(this.colLength, "colLength");
            this.colLength.FieldName = "LengthChannelId";
            this.colLength.Name = "colLength";
            // 
            // colLengthRes
            // 
            resources.ApplyResources(this.colLengthRes, "colLengthRes");
            this.colLengthRes.ColumnEdit = this.repositoryItemSpinEdit2;
            this.colLengthRes.FieldName = "LengthResolution";
            this.colLengthRes.Name = "colLengthRes";
            // 
            // repositoryItemSpinEdit2
            // 
            resources.ApplyResources(this.repositoryItemSpinEdit2, "repositoryItemSpinEdit2");
            this.repositoryItemSpinEdit2.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.repositoryItemSpinEdit2.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.repositoryItemSpinEdit2.Name = "repositoryItemSpinEdit2";
            // 
            // SignalPropertiesTab
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gridControl1);
            this.Name = "SignalPropertiesTab";
            ((System.ComponentModel.ISupportInitialize)(this.gridControl1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemSpinEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemSpinEdit2)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion Constructors 

        #region Methods (11)

        // Public Methods (2) 

        /// <summary>
        /// This function loads a datasource, which can be either 'Preferences' or a graph
        /// </summary>
        public virtual void LoadDatasource(object datasource, bool bPreferences)
        {
            this.bPreferences = bPreferences;
            if (bPreferences)
            {
                // Preferences mode. Color and dynamic color are hidden because saving in this mode
                // writes back only Filled and PenWidth.
                this.prefGraph = Preferences.Graph;
                repComboEdit.Colors = Preferences.GraphMan.SignalColors;
                colColor.Visible = false;
                colDynColor.Visible = false;
                deletedChannels.Clear();
                channels.Clear();

                //analog
                channels.Add(new ChannelRefInfo(Properties.Resources.Analog, 0, prefGraph.AnalogFilled, prefGraph.AnalogPenWidth, Preferences.PlrXAxis.LengthResolution));
                // Row order matters: SaveDatasource reads index 0 as analog and index 1 as
                // digital. Both rows use color index 0 and take the PLR x axis length resolution,
                // although the length columns stay hidden.
                channels.Add(new ChannelRefInfo(Properties.Resources.Digital, 0, prefGraph.DigitalFilled, prefGraph.DigitalPenWidth, Preferences.PlrXAxis.LengthResolution));

                // Restores the read-only text editor on the Name column, undoing graph mode's
                // channel picker if the control was loaded as a graph before.
                colName.ColumnEdit = repositoryItemTextEdit1;
                colName.FieldName = "Name";
                colName.OptionsColumn.AllowEdit = false;
                colName.OptionsColumn.ReadOnly = true;

                // Length columns are never shown for preferences, and the flag also stops nothing
                // else here because this mode's save ignores length values.
                bShowLengthChannel = false;
                colLength.Visible = bShowLengthChannel;
                colLengthRes.Visible = bShowLengthChannel;

                gridControl1.DataSource = channels;
            }
            else
            {
                // Graph mode requires datasource to be a Graph. Any other value becomes null here,
                // and the next line throws.
                Graph graph = datasource as Graph;
                repComboEdit.Colors = graph.manager.Config.SignalColors;
                // The dynamic color column is shown only when the graph's manager is in PLR mode.
                colDynColor.Visible = graph.manager.PlrMode;
                // Binding Name to Id through the channel picker lets the user swap a row to
                // another channel; SaveDatasource detects the swap by comparing Ids.
                colName.FieldName = "Id";
                colName.ColumnEdit = repChannelEdit.Editor;
                colName.OptionsColumn.AllowEdit = true;
                colName.OptionsColumn.ReadOnly = false;

                deletedChannels.Clear();
                channels.Clear();

                //fill channels
                List<ChannelRef> list = new List<ChannelRef>();
                // Fills one row per ChannelRef the graph reports, each a snapshot built by the
                // ChannelRef constructor.
                graph.GetAllChannelRefs(list);
                list.ForEach(s => { channels.Add(new ChannelRefInfo(s)); });

                // Length columns appear only for a PlrLengthAxis x axis. The same flag decides
                // whether SaveDatasource writes length settings back.
                bShowLengthChannel = graph.xAxis is PlrLengthAxis;
                colLength.Visible = bShowLengthChannel;
                colLengthRes.Visible = bShowLengthChannel;
                gridControl1.DataSource = channels;

                // The resolution caption is formatted with the length unit, so the resource text
                // carries a placeholder. The header is then enlarged to fit the wrapped two-line
                // captions.
                if (bShowLengthChannel)
                {
                    //calculate the height for the columns (enable wrappings)
                    colLengthRes.Caption = string.Format(qualelia.View.Properties.Resources.strLengthResolution.Replace("\\r\\n", "\r\n"), Preferences.PlrXAxis.LengthUnit);
                    // The header height is 28 plus 4 pixels at the 6x13 base font, scaled by the
                    // current font height. For example, a height of 26 gives ratio 2 and
                    // Ceiling(32 * 2) = 64 pixels.
                    SizeF autoScaleDim = new SizeF(6f, 13f);
                    float ratioDim = (this.CurrentAutoScaleDimensions.Height / autoScaleDim.Height);
                    gridView1.ColumnPanelRowHeight = (int)Math.Ceiling((28f + 4f) * ratioDim);

                    //determine the widths again
                    int[] widths = new int[gridView1.Columns.Count];
                    int totalUsedWidth = 0;
                    int nButtonCols = 0;
                    for (int i = 0; i < widths.Length; i++)
                    {
                        if (gridView1.Columns[i].ColumnEdit is DevExpress.XtraEditors.Repository.RepositoryItemPopupContainerEdit)
                        {
                            nButtonCols++;
                        }
                        else
                        {
                            widths[i] = gridView1.CalcColumnBestWidth(gridView1.Columns[i]);
                            totalUsedWidth += widths[i];
                        }
                    }

                    //determine width for each button cols
                    int widthPerButtonCol = (nButtonCols == 0) ? 0 : Math.Max(50, (gridControl1.ClientSize.Width - totalUsedWidth) / nButtonCols);
                    for (int i = 0; i < widths.Length; i++)
                    {
                        if (gridView1.Columns[i].ColumnEdit is DevExpress.XtraEditors.Repository.RepositoryItemPopupContainerEdit)
                            gridView1.Columns[i].Width = widthPerButtonCol;
                        else
                            gridView1.Columns[i].Width = widths[i];
                    }
                }
            }
        }

        /// <summary>
        /// This function saves the datasource, which can be either 'Preferences' or a graph
        /// </summary>
        public virtual void SaveDatasource(bool bApplyToPreferences)
        {
            // Commits a value still open in an editor to its ChannelRefInfo row before the rows
            // are read.
            gridView1.CloseEditor();
            gridView1.UpdateCurrentRow();
            if (bPreferences)
            {
                //analog, digital
                ChannelRefInfo channel = (ChannelRefInfo)channels[0];
                prefGraph.AnalogFilled = channel.Filled;
                prefGraph.AnalogPenWidth = channel.PenWidth;

                channel = (ChannelRefInfo)channels[1];
                prefGraph.DigitalFilled = channel.Filled;
                prefGraph.DigitalPenWidth = channel.PenWidth;
            }
            else
            {
                foreach (ChannelRefInfo sign in channels)
                {
                    ChannelRef chan = sign.Channel;

                    //check if this has not been swapped by a bad channel selected!
                    if (chan.Id != sign.Id)
                    {
                        // A differing Id means another channel was picked in the Name column. A
                        // new ChannelRef is created for that id and inserted at the old channel's
                        // position on the same y axis, and the old one is removed and disposed.
                        // The row is repointed so later saves see matching Ids.
                        YAxis yAxis = chan.yAxis;
                        ChannelRef newchan = ChannelRef.CreateChannelRef(sign.Id, yAxis.manager.ViewHost);
                        int index = yAxis.channelRefs.IndexOf(chan);
                        yAxis.AddChannel(newchan, index);
                        yAxis.RemoveChannel(chan, false);
                        chan.Dispose();
                        chan = newchan;
                        sign.Channel = newchan;
                    }

                    // Copies the edited settings onto the channel. Length settings are copied only
                    // when their columns were visible, so hidden values never overwrite the
                    // channel's.
                    chan.ColorIndex = sign.ColorIndex;
                    chan.Filled = sign.Filled;
                    chan.PenWidth = sign.PenWidth;
                    chan.DynamicColorId = sign.DynamicColorId;
                    if (bShowLengthChannel)
                    {
                        chan.LengthChannelId = sign.LengthChannelId;
                        chan.LengthResolution = sign.LengthResolution;
                    }
                }

                // Removals queued by the context menu take effect only now: each channel is
                // detached from its y axis and disposed. Clearing the list keeps a later save from
                // disposing them again.
                foreach (ChannelRefInfo sign in deletedChannels)
                {
                    ChannelRef chan = sign.Channel;
                    chan.yAxis.RemoveChannel(chan, false);
                    chan.Dispose();
                }
                deletedChannels.Clear();
            }
        }

        // Private Methods (9) 

        private void gridView1_ShowingEditor(object sender, System.ComponentModel.CancelEventArgs e)
        {
            //switch filter for client to set
            if (gridView1.FocusedColumn == colName && colName.ColumnEdit == repChannelEdit.Editor)
            {
                // Only rows of the graph-mode channel picker reach here; the row's channel type
                // chooses which channels the picker offers.
                var info = gridView1.GetRow(gridView1.FocusedRowHandle) as ChannelRefInfo;
                if (info != null)
                {
                    // A vector channel can be swapped only for vector channels, a text channel for
                    // text channels, and any other channel for value channels.
                    ChannelTreeFilter f;
                    if (info.Channel.IsVector)
                        f = ChannelTreeFilter.VectorChannel;
                    else if (info.Channel.IsText)
                        f = ChannelTreeFilter.TextChannel;
                    else
                        f = ChannelTreeFilter.ValueChannel;

                    // The filter is assigned only when it differs, so the tree is not refiltered
                    // on every edit.
                    if (f != repChannelEdit.Tree.Filter)
                        repChannelEdit.Tree.Filter = f;
                }
            }
        }

        #endregion Methods 

        #region Implementation of Client.View.IViewPreferencesNode
        /// <summary>
        /// Name of this preferences node
        /// </summary>
        public string NodeName
        {
            get { return qualelia.View.Properties.Resources.Signals; }
        }

        /// <summary>
        /// Image of this preferences node
        /// </summary>
        public System.Drawing.Image NodeImage
        {
            get
            {
                // The page uses the first image of the preferences image list, the same image as
                // the static Image property.
                return Preferences.ImageList.Images[0];
            }
        }

        /// <summary>
        /// User control that should be shown in the main preferences control
        /// </summary>
        public System.Windows.Forms.Control PreferencesControl
        {
            // The control itself is the page shown for this node.
            get { return this; }
        }

        /// <summary>
        /// This property defines the child nodes for this preferences node
        /// </summary>
        public List<qualelia.Client.View.IViewPreferencesNode> Nodes
        {
            get { return nodes; }
        }

        #endregion

        #region Static
        /// <summary>
        /// Lets callers get the page image without creating the control.
        /// </summary>
        internal static System.Drawing.Image Image
        {
            get
            {
                return Preferences.ImageList.Images[0];
            }
        }

        internal static string HelpTopic
        {
            get
            {
                // Help topic name for this page, available without an instance.
                return "630.htm";
            }
        }

        /// <summary>
        /// shows popup menu if rmb clicked on an in row
        /// </summary>
        private void gridView1_MouseUp(object sender, MouseEventArgs e)
        {
            // Only a right-click opens the menu.
            if (e.Button != MouseButtons.Right)
                return;
            //the fixed analog/digital rows of the preferences cannot be removed
            if (bPreferences)
                return;
            // Hit-tests the click; clicks outside a data row, such as on the header or empty area,
            // show nothing.
            var hitInfo = gridView1.CalcHitInfo(e.Location);
            if (!hitInfo.InRow)
                return;
            var row = gridView1.GetRow(hitInfo.RowHandle) as ChannelRefInfo;
            if (row == null)
                return;
            // Stores the clicked row on the menu item so OnRemoveSignal knows which row to remove.
            removeSignalMenuItem.Tag = row;
            contextMenu.Show(gridControl1, e.Location);

        }

        /// <summary>
        /// remove the selected signal (must be stored with the tag of the menu sender)
        /// </summary>
        private void OnRemoveSignal(object sender, EventArgs e)
        {
            //who sent ? make sure
            ToolStripMenuItem item = sender as ToolStripMenuItem;
            // The handler reads the row from the sender's Tag, so it ignores senders that are not
            // menu items.
            if (item == null)
                return;

            //with which object was it stored ?
            ChannelRefInfo cRef = item.Tag as ChannelRefInfo;
            // A missing Tag means no row was recorded, so there is nothing to remove.
            if (cRef == null)
                return;

            //remove from channels and put in recycle bin (for preferences)
            channels.Remove(cRef);
            // Moves the row out of the grid and into the pending list; the channel stays on its
            // axis until SaveDatasource. LayoutChanged refreshes the grid because an ArrayList
            // raises no change notifications.
            deletedChannels.Add(cRef);
            gridView1.LayoutChanged();
        }

        #endregion
    }
}
