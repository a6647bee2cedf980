using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using qualelia.View.Utility;
using qualelia.Client.View;
using System.Xml;
using qualelia.Client.Data;
using qualelia.View.velveNor.Properties;

namespace qualelia.View.velveNor {
    [ToolboxItem(false)]
    internal class CamView : Control, IView, IViewWithProperties, IPrintable {

        #region private members

        public const string PluginViewType = "CamView";
        private IViewHost host;
        private HostType hostType;
        private DelayProvider provider;

        private ToolStrip toolBar;
            private ToolStripSeparator sepScenario;
            private ToolStripButton btnScenarioStart;
            private ToolStripButton btnScenarioStop;
            private ToolStripButton btnLive;
            private ToolStripButton btnOffline;
            private ToolStripButton btnZoomOut;
            private ToolStripButton btnSelectAll;
            private SpeedSliderStrip speedStrip;
            private TimePickerStrip pickerStrip;
        private AATreeControl aaTree;
        private TimeLine timeLine;
        private Timer lineDataTimer;
        private Timer lineTimeTimer;

        private string title = qualelia.View.velveNor.Properties.Resources.CamView;

        private List<CamControl> cams;
        private List<int> camOrderIndices;
        private List<CamControl> selectedCams;

        private ScenarioPlayer scenario;
        private CamViewSettings settings;
        private int scenarioState;
        private Timer scenarioTimer;
        private List<int> scenarioNoJump;
        private Rule scenarioRule;
        private bool[] scenarioAtTimer;
        private CamControl[] scenarioNewCams;
        private List<CamControl> scenarioOldCams;

        private CamControl sendCam;

        private bool bLocked = false;
        private bool bHidden = false;
        private bool bRealtime = true;

        private DateTime dtActivate = new DateTime();

        private Brush backBrush;
        #endregion

        #region CamView Init / Dispose
        public CamView(IViewHost host, HostType hostType) {
            this.host = host;
            this.hostType = hostType;

            settings = new CamViewSettings();
            provider = new DelayProvider(host);
            cams = new List<CamControl>(4);
            camOrderIndices = new List<int>(4);
            selectedCams = new List<CamControl>(4);
            scenario = new ScenarioPlayer(this, host);

            scenarioTimer = new Timer();
            scenarioTimer.Interval = settings.ruleDelay;
            scenarioTimer.Tick += new EventHandler(scenarioTimerTick);

            InitTree();
            InitToolbar();

            timeLine = new TimeLine();
                timeLine.Visible = false;
                timeLine.MouseUp += new MouseEventHandler(OnChildMouseUp);
                timeLine.MarkerChanged += new EventHandler(timeLine_MarkerTimeChanged);
            lineDataTimer = new Timer();
                lineDataTimer.Interval = 10 * 1000;
                lineDataTimer.Tick += new EventHandler(lineDataTimer_Tick);
            lineTimeTimer = new Timer();
                lineTimeTimer.Interval = 1500;
                lineTimeTimer.Tick += new EventHandler(lineTimeTimer_Tick);

            Controls.Add(toolBar);
            Controls.Add(timeLine);
            Controls.Add(aaTree);
            this.MinimumSize = new Size(150, 150);
        }

        private void InitTree() {
            aaTree = new AATreeControl();
                aaTree.BackColor = Color.LightGray;
                aaTree.MinimumSize = new Size(100, 100);
                aaTree.MouseUp += new MouseEventHandler(OnChildMouseUp);
                aaTree.DragLeave += new EventHandler(aaTree_DragLeave);
                aaTree.DragDrop += new DragEventHandler(aaTree_DragDrop);
                aaTree.DragEnter += new DragEventHandler(aaTree_DragEnter);
                aaTree.LeafMoved += new EventHandler(aaTree_OrderChanged);
                aaTree.ExternalSideDrop += new EventHandler(aaTree_DragSideDrop);
                aaTree.SelectionChanged += new EventHandler(aaTree_SelectionChanged);
        }
        private void InitToolbar() {
            toolBar = new ToolStrip();
                toolBar.AutoSize = false;
                toolBar.Dock = DockStyle.None;
                toolBar.Location = new Point(0, 0);
                toolBar.GripStyle = ToolStripGripStyle.Hidden;
            btnScenarioStart = new ToolStripButton(Resources.ScenarioEnable, Resources.img_scenario_enable, new EventHandler(BtnScenario_Click));
                btnScenarioStart.DisplayStyle = ToolStripItemDisplayStyle.Image;
            btnScenarioStop = new ToolStripButton(Resources.ScenarioDisable, Resources.img_scenario_disable, new EventHandler(BtnScenario_Click));
                btnScenarioStop.DisplayStyle = ToolStripItemDisplayStyle.Image;
            btnLive = new ToolStripButton(Resources.ShowLive, Resources.img_play, new EventHandler(BtnLive_Click));
                btnLive.DisplayStyle = ToolStripItemDisplayStyle.Image;
            btnOffline = new ToolStripButton(Resources.ShowRecorded, Resources.img_pause, new EventHandler(BtnOffline_Click));
                btnOffline.DisplayStyle = ToolStripItemDisplayStyle.Image;
            btnZoomOut = new ToolStripButton(Resources.ZoomOut, Resources.img_zoomout, new EventHandler(BtnZoomOut_Click));
                btnZoomOut.DisplayStyle = ToolStripItemDisplayStyle.Image;
            btnSelectAll = new ToolStripButton(Resources.SelectAll, Resources.img_select_all, new EventHandler(BtnSelectAll_Click));
                btnSelectAll.DisplayStyle = ToolStripItemDisplayStyle.Image;
            speedStrip = new SpeedSliderStrip();
                speedStrip.Control.ValueChanged += new EventHandler(SpeedStripControl_ValueChanged);
                speedStrip.Control.BtnPrev += new EventHandler(SpeedStripControl_BtnPrevClicked);
                speedStrip.Control.BtnNext += new EventHandler(SpeedStripControl_BtnNextClicked);
            pickerStrip = new TimePickerStrip();
                pickerStrip.Control.TimeLine.MouseUp += new MouseEventHandler(OnChildMouseUp);
                pickerStrip.Control.ValueUpdated += new EventHandler(pickerStrip_ValueUpdated);
                pickerStrip.Control.TimelineShown += new EventHandler(pickerStrip_TimelineShown);
                pickerStrip.Control.TimelineHidden += new EventHandler(pickerStrip_TimelineHidden);
            sepScenario = new ToolStripSeparator();
            ToolStripSeparator sep1 = new ToolStripSeparator();
            ToolStripSeparator sep2 = new ToolStripSeparator();
                sepScenario.Margin = sep1.Margin = new Padding(4, 0, 8, 0);
                sep2.Margin = new Padding(6, 0, 8, 0);

            toolBar.Items.AddRange(new ToolStripItem[] { btnScenarioStart, btnScenarioStop, sepScenario,
                btnLive, btnOffline, btnZoomOut, btnSelectAll, sep1, pickerStrip, sep2, speedStrip });

            UpdateToolBar();
        }

        protected override void Dispose(bool disposing) {
            if (disposing) {
                lineDataTimer.Dispose();
                lineTimeTimer.Dispose();
                scenarioTimer.Dispose();
            }
            provider.BeginRemoveReferences();
            base.Dispose(disposing);
            provider.EndRemoveReferences();
        }
        #endregion

        #region CamView Events

        #region View events
        private void aaTree_SelectionChanged(object sender, EventArgs e) {
            selectedCams.Clear();
            foreach (CamControl cc in aaTree.SelectedControls)
                selectedCams.Add(cc);

            if (settings.keyFrameOnly == CamViewSettings.SELECTED) {
                UpdateCamKeyframes();
                if (settings.showCamKeys)
                    UpdateCamInfo();
            }

            UpdateToolBar();

            if (settings.lineDocked) {
                List<bool> selections = new List<bool>(cams.Count);
                foreach (CamControl cc in cams)
                    selections.Add(selectedCams.Contains(cc));
                timeLine.UpdateDataSelection(selections);
            }

        }

        private void OnCamStateChanged(CamControl sender) {
            if (selectedCams.Contains(sender))
                UpdateToolBar();
        }
        private void OnCamZoomChanged(CamControl sender) {
            if (selectedCams.Contains(sender))
                btnZoomOut.Enabled = true;
        }
        #endregion

        #region toolbar events

        private void UpdateToolBar() {
            toolBar.SuspendLayout();

            this.sepScenario.Visible = scenario.Enableable;
            this.btnScenarioStop.Visible = scenario.Enableable && scenario.Enabled;
            this.btnScenarioStart.Visible = scenario.Enableable && !scenario.Enabled;
            this.btnSelectAll.Enabled = !scenario.Enabled && cams.Count > 1;
            this.btnSelectAll.Checked = aaTree.ForcedSelectAll;

            if (scenario.Enabled || selectedCams.Count == 0 || selectedCams.Exists(delegate(CamControl c) { return c.State == CamControl.CamState.Busy; })) {
                this.btnLive.Enabled = false;
                this.btnOffline.Enabled = false;
                this.btnZoomOut.Enabled = false;
                this.pickerStrip.Control.Enabled = false;
                this.speedStrip.Control.Enabled = false;
            }
            else {
                List<CamControl> live = selectedCams.FindAll(delegate(CamControl c) { return c.State == CamControl.CamState.Live; });
                List<CamControl> error = selectedCams.FindAll(delegate(CamControl c) { return c.State == CamControl.CamState.Error; });
                List<CamControl> recorded = selectedCams.FindAll(delegate(CamControl c) {
                    return c.State == CamControl.CamState.Replay || c.State == CamControl.CamState.NoRecords; });

                this.btnLive.Enabled = error.Count > 0 || recorded.Count > 0;
                this.btnOffline.Enabled = live.Count > 0;
                this.btnZoomOut.Enabled = selectedCams.Find(delegate(CamControl c) { return c.IsZoomed; }) != null;
                this.speedStrip.Control.Enabled = this.pickerStrip.Control.Enabled = error.Count == 0 && live.Count == 0 && recorded.Count > 0;

                if (speedStrip.Control.Enabled) {
                    bool equal = true;
                    foreach (CamControl cc in selectedCams)
                        equal = equal && cc.ReplaySpeed == recorded[0].ReplaySpeed;
                    this.speedStrip.Control.Value = equal ? recorded[0].ReplaySpeed : Double.NaN;
                }
            }
            toolBar.ResumeLayout();
        }

        private void SpeedStripControl_ValueChanged(object sender, EventArgs e) {
            aaTree.FlashSelection();
            foreach (CamControl cc in selectedCams)
                cc.ReplaySpeed = speedStrip.Control.Value;
            if (settings.showCamSpeeds)
                UpdateCamInfo();
        }
        private void SpeedStripControl_BtnPrevClicked(object sender, EventArgs e) {
            aaTree.FlashSelection();
            foreach (CamControl cc in selectedCams)
                cc.PrevImage();
        }
        private void SpeedStripControl_BtnNextClicked(object sender, EventArgs e) {
            aaTree.FlashSelection();
            foreach (CamControl cc in selectedCams)
                cc.NextImage();
        }
        private void SelectionJump(DateTime dateTime) {
            foreach (CamControl cc in cams) cc.Cursor = Cursors.WaitCursor;
            timeLine.Cursor = toolBar.Cursor = Cursors.WaitCursor;

            aaTree.FlashSelection();
            foreach (CamControl cc in selectedCams)
                cc.JumpTo(dateTime);
            foreach (CamControl cc in selectedCams)
                cc.ReplaySpeed = settings.jumpSpeed;
            speedStrip.Control.Value = settings.jumpSpeed;

            foreach (CamControl cc in cams) cc.Cursor = Cursors.Default;
            timeLine.Cursor = toolBar.Cursor = Cursors.Default;

            UpdateCamInfo();
        }

        private void pickerStrip_ValueUpdated(object sender, EventArgs e) {
            SelectionJump(pickerStrip.Control.Value);
        }
        private void pickerStrip_TimelineShown(object sender, EventArgs e) {
            UpdateTimeLineData();
            lineDataTimer.Start();
            lineTimeTimer.Start();
        }
        private void pickerStrip_TimelineHidden(object sender, EventArgs e) {
            lineDataTimer.Stop();
            lineTimeTimer.Stop();
        }

        private void BtnScenario_Click(object sender, EventArgs e) {
            scenario.Enabled = !scenario.Enabled;
            UpdateToolBar();
            UpdateLineDock();
            UpdateTreeInteraction();

            if (!scenario.Enabled) {
                UpdateCamKeyframes();
                UpdateCamInfo();
            }
        }
        private void BtnLive_Click(object sender, EventArgs e) {
            aaTree.FlashSelection();
            foreach (CamControl cc in selectedCams)
                cc.GoLive();
        }
        private void BtnOffline_Click(object sender, EventArgs e) {
            // find common startpoint
            DateTime variable;
            DateTime datetime = DateTime.MaxValue;
            foreach (CamControl cc in selectedCams) {
                variable = cc.SyncPrepareOffline();
                if (variable != DateTime.MinValue && variable < datetime)
                    datetime = variable;
            }
            if (datetime != DateTime.MaxValue) {
                aaTree.FlashSelection();
                foreach (CamControl cc in selectedCams)
                    cc.SyncExecuteOffline(datetime);
                speedStrip.Control.Value = 0;
            }
        }
        private void BtnZoomOut_Click(object sender, EventArgs e) {
            foreach (CamControl cc in selectedCams)
                if (cc.IsZoomed) cc.ZoomOut();
            btnZoomOut.Enabled = selectedCams.Find(delegate(CamControl c) { return c.IsZoomed; }) != null;
        }
        private void BtnSelectAll_Click(object sender, EventArgs e) {
            btnSelectAll.Checked = !btnSelectAll.Checked;
            settings.selectAll = btnSelectAll.Checked;
            aaTree.ForcedSelectAll = btnSelectAll.Checked;

            aaTree.FlashSelection();
            UpdateCamInfo();
        }
        #endregion

        #region scenario activation
        // ======================================================================
        // Scenario Activation
        // ======================================================================

        public void Activate(Rule rule) {
            if (scenarioState > 0) {
                scenario.Logger.Log(new LogEntry(rule, rule.LastFired, Color.FromArgb(255, 200, 200), Resources.RuleIgnored));
            }
            else if (rule.Layout == null) {
                scenario.Logger.Log(new LogEntry(rule, rule.LastFired, Color.FromArgb(255, 200, 200), Resources.RuleNoLayout));
            }
            else {
                scenarioState = 1;
                scenarioNoJump = new List<int>();
                scenarioRule = rule;

                GetScenarioCams(rule);
                string[] ids = GetScenarioIds(rule);
                qualelia.Client.Data.IChannelInfo[] infos = Provider.AddReferences(ids);

                for (int i = 0; i < scenarioNewCams.Length && i < infos.Length && i < ids.Length && i < scenarioAtTimer.Length; i++)
                    if (ids[i] != "NOT_USED")
                        scenarioNewCams[i].SetCamInfo(infos[i], ids[i]);
            }
        }

        private void GetScenarioCams(Rule rule) {

            scenarioOldCams = new List<CamControl>(cams);
            scenarioAtTimer = new bool[rule.Layout.LeafCount];
            scenarioNewCams = new CamControl[rule.Layout.LeafCount];

            for (int i = 0; i < scenarioNewCams.Length && i < rule.Commands.Count; i++) {
                if (rule.Commands[i].Action.Mode == ActionMode.Live)
                    scenarioNewCams[i] = scenarioOldCams.Find(delegate(CamControl c) { return c.CamId == rule.Commands[i].CameraId && c.State == CamControl.CamState.Live; });
                else
                    scenarioNewCams[i] = scenarioOldCams.Find(delegate(CamControl c) { return c.CamId == rule.Commands[i].CameraId; });

                scenarioAtTimer[i] = scenarioNewCams[i] != null;
                scenarioOldCams.Remove(scenarioNewCams[i]);
            }

            for (int i = 0; i < scenarioNewCams.Length; i++) {
                if (scenarioNewCams[i] == null) {
                    CamControl cc = new CamControl(this);
                    cc.StateChanged += new CamChangeEventHandler(OnCamStateChanged);
                    cc.ZoomChanged += new CamChangeEventHandler(OnCamZoomChanged);
                    cc.MouseUp += new MouseEventHandler(OnChildMouseUp);
                    scenarioNewCams[i] = cc;
                }
            }
        }
        private string[] GetScenarioIds(Rule rule) {
            string[] ids = new string[rule.Layout.LeafCount];

            for (int i = 0; i < ids.Length; i++) {
                if (i >= rule.Commands.Count)
                    ids[i] = "";
                else if (scenarioAtTimer[i])
                    ids[i] = "NOT_USED";
                else
                    ids[i] = rule.Commands[i].CameraId;
            }
            return ids;
        }

        private void SetScenarioCommands(bool atTimerTick) {

            for (int i = 0; i < scenarioRule.Commands.Count; i++) {
                if (scenarioAtTimer[i] == atTimerTick) {
                    CamControl cc = scenarioNewCams[i];
                    Action action = scenarioRule.Commands[i].Action;
                    if (action.Mode == ActionMode.Live)
                        cc.GoLive();
                    else if (action.Mode == ActionMode.Offset)
                        cc.GoLiveOffset(action.Speed, action.Offset);
                    else {
                        DateTime dt;
                        if (action.HasFired) {
                            dt = action.LastFired;
                            cc.GoOffline(action.Speed, dt, false);
                        }
                        else {
                            dt = cc.SyncPrepareOffline();
                            cc.SyncExecuteOffline(dt);
                            scenarioNoJump.Add(i);
                        }
                    }
                    cc.KeyFramesOnly = scenarioRule.Commands[i].KeyFrameOnly;
                }
            }
        }

        private void scenarioTimerTick(object sender, EventArgs e) {
            scenarioTimer.Stop();
            ShowTree = false;

            DisposeOldCamTree();
            SetScenarioCommands(true);
            ApplyToTree(scenarioRule.Layout.Clone(), scenarioNewCams);
            cams = new List<CamControl>(scenarioNewCams);
            foreach (CamControl cc in cams) {
                cc.ZoomClear();
            }
            aaTree.SetSelection(null);
            UpdateCamOrder();

            ShowTree = true;
            UpdateCamInfo();

            string err = Resources.RuleActivated;
            if (scenarioNoJump.Count > 0) {
                err += Resources.RuleActivatedError + " { ";
                foreach (int i in scenarioNoJump)
                    err += (i + 1) + ", ";
                err = err.Substring(0, err.Length - 2) + " }";
            }

            Color color = scenarioNoJump.Count == 0 ? Color.FromArgb(200, 255, 200) : Color.FromArgb(255, 220, 170);
            scenario.Logger.Log(new LogEntry(scenarioRule, dtActivate, color, err));

            scenarioState = 0;
            scenarioNoJump.Clear();
            scenarioRule = null;
            scenarioOldCams = null;
            scenarioNewCams = null;
            scenarioAtTimer = null;
        }
        #endregion

        #region view manipulation
        // ======================================================================
        // View manipulation
        // ======================================================================

        public bool AllowZoom {
            get { return !scenario.Enabled; }
        }

        private bool ShowTree {
            set {
                foreach (CamControl cc in cams) cc.Visible = value;
                aaTree.Visible = value;
            }
        }
        private void UpdateTreeInteraction() {
            bool allow = !bLocked && !scenario.Enabled;
            aaTree.AllowLeafResize = allow;
            aaTree.AllowLeafDrag = allow;
            aaTree.AllowMinMaximize = !scenario.Enabled;
            aaTree.ShowSelection = !scenario.Enabled;
        }

        private void ApplyToTree(Layout layout, CamControl[] newCams) {
            List<AALeaf> leafs = new List<AALeaf>();
            layout.Root.AddSubLeafsTo(leafs);
            for (int i = 0; i < leafs.Count; i++) {
                leafs[i].Child = newCams[i];
                leafs[i].Tree = aaTree;
            }

            aaTree.Root = layout.Root;
            aaTree.Root.Bounds = aaTree.ClientRectangle;
            UpdateTreeInteraction();
        }

        private void DisposeOldCamTree() {
            Provider.BeginRemoveReferences();
            foreach (CamControl cc in scenarioOldCams) {
                cc.StateChanged -= new CamChangeEventHandler(OnCamStateChanged);
                cc.ZoomChanged -= new CamChangeEventHandler(OnCamZoomChanged);
                cc.MouseUp -= new MouseEventHandler(OnChildMouseUp);
                cc.Dispose();
            }

            List<AALeaf> leafs = new List<AALeaf>();
            aaTree.Root.AddSubLeafsTo(leafs);
            foreach (AALeaf child in leafs)
                child.Dispose();

            Provider.EndRemoveReferences();
        }

        private void OnChildMouseUp(object sender, MouseEventArgs e) {
            sendCam = sender as CamControl;
            if (e.Button == MouseButtons.Right) {
                if (ModifierKeys == Keys.Control) {
                    btnZoomOut.Enabled = selectedCams.Find(delegate(CamControl c) { return c.IsZoomed; }) != null;
                }
                else if (ModifierKeys == Keys.None) {
                    // right-click, no modifiers
                    ContextMenuStrip cms = new ContextMenuStrip();
                    cms.Closed += delegate(object s, ToolStripDropDownClosedEventArgs a) { BeginInvoke(new MethodInvoker(cms.Dispose)); };
                    ToolStripMenuItem item;
                    if (sender is TimeLine) {
                        // show zoom-out in cms
                        item = new ToolStripMenuItem(Resources.ZoomOut, Resources.img_zoomout, new EventHandler(OnLineZoomOut));
                        item.Enabled = (sender as TimeLine).IsZoomed();
                        cms.Items.Add(item);

                        item = new ToolStripMenuItem(Resources.LineRefresh, Resources.img_busy, new EventHandler(lineDataTimer_Tick));
                        item.Enabled = !bLocked;
                        cms.Items.Add(item);
                    }
                    else if (sendCam != null) {
                        if (sendCam.InsideOverlay(e.Location)) {
                            // clicked within the cam, but inside the overlay
                            item = new ToolStripMenuItem(Resources.RemoveText, Resources.remove_small, new EventHandler(sendCam.OnOverlayRemove));
                            item.Enabled = !bLocked;
                            cms.Items.Add(item);

                            item = new ToolStripMenuItem(Resources.Properties + "...", Resources.properties_small, new EventHandler(sendCam.OnOverlaySettings));
                            item.Enabled = !bLocked;
                            cms.Items.Add(item);
                        }
                        else {
                            // clicked within the cam
                            ToolStripMenuItem sub;

                            if (!scenario.Enabled) {
                                item = new ToolStripMenuItem(Resources.RemoveCam, Resources.remove_small, new EventHandler(OnRemoveCam));
                                item.Enabled = !bLocked;
                                cms.Items.Add(item);

                                sub = new ToolStripMenuItem(Resources.Export, Resources.save_small);
                                cms.Items.Add(sub);

                                item = new ToolStripMenuItem(Resources.Image, Resources.image_small, new EventHandler(OnExportImage));
                                item.Enabled = sendCam.VideoOk;
                                sub.DropDownItems.Add(item);
                                item = new ToolStripMenuItem(Resources.Video, Resources.video_small, new EventHandler(OnExportVideo));
                                item.Enabled = sendCam.NetworkOk;
                                sub.DropDownItems.Add(item);

                                cms.Items.Add(new ToolStripSeparator());

                                item = new ToolStripMenuItem(Resources.LineDock);
                                item.Click += new EventHandler(OnLineDockChanged);
                                item.Checked = settings.lineDocked;
                                item.Enabled = !bLocked;
                                cms.Items.Add(item);
                            }

                            sub = new ToolStripMenuItem(Resources.CamInfo, Resources.img_info);
                            cms.Items.Add(sub);

                            item = new ToolStripMenuItem(Resources.Name);
                            item.Click += new EventHandler(ContextMenuClick);
                            item.Checked = settings.showCamNames;
                            sub.DropDownItems.Add(item);
                            item.Tag = CamViewSettings.NAMES;
                            item = new ToolStripMenuItem(Resources.Playmode);
                            item.Click += new EventHandler(ContextMenuClick);
                            item.Checked = settings.showCamModes;
                            sub.DropDownItems.Add(item);
                            item.Tag = CamViewSettings.MODES;
                            item = new ToolStripMenuItem(Resources.Timestamp);
                            item.Click += new EventHandler(ContextMenuClick);
                            item.Checked = settings.showCamTimes;
                            sub.DropDownItems.Add(item);
                            item.Tag = CamViewSettings.TIMES;
                            item = new ToolStripMenuItem(Resources.PlaySpeed);
                            item.Click += new EventHandler(ContextMenuClick);
                            item.Checked = settings.showCamSpeeds;
                            sub.DropDownItems.Add(item);
                            item.Tag = CamViewSettings.SPEEDS;
                            item = new ToolStripMenuItem(Resources.KeyFrames);
                            item.Click += new EventHandler(ContextMenuClick);
                            item.Checked = settings.showCamKeys;
                            sub.DropDownItems.Add(item);
                            item.Tag = CamViewSettings.KEYBOOL;

                            if (!scenario.Enabled) {
                                // KeyFramesOnly settings
                                sub = new ToolStripMenuItem(Resources.KeyFramesOnly, Resources.img_keyframe);
                                cms.Items.Add(sub);

                                item = new ToolStripMenuItem(Resources.All);
                                item.Click += new EventHandler(ContextMenuClick);
                                item.Checked = settings.keyFrameOnly == CamViewSettings.ALL;
                                sub.DropDownItems.Add(item);
                                item.Tag = CamViewSettings.KEYALL;

                                item = new ToolStripMenuItem(Resources.None);
                                item.Click += new EventHandler(ContextMenuClick);
                                item.Checked = settings.keyFrameOnly == CamViewSettings.NONE;
                                sub.DropDownItems.Add(item);
                                item.Tag = CamViewSettings.KEYNONE;

                                item = new ToolStripMenuItem(Resources.NonSelected);
                                item.Click += new EventHandler(ContextMenuClick);
                                item.Checked = settings.keyFrameOnly == CamViewSettings.SELECTED;
                                sub.DropDownItems.Add(item);
                                item.Tag = CamViewSettings.KEYSELECTED;
                            }

                            if (scenario.Enabled) {
                                item = new ToolStripMenuItem(Resources.ScenarioLog, Resources.img_scenario, new EventHandler(OnShowScenarioLog));
                                cms.Items.Add(item);
                            }
                            if (cms.Items.Count > 0) {
                                cms.Items.Add(new ToolStripSeparator());
                            }

                            item = new ToolStripMenuItem(Resources.Properties + "...", Resources.properties_small, new EventHandler(OnShowProperties));
                            item.Enabled = !bLocked;
                            cms.Items.Add(item);
                        }
                    }
                    cms.Show((Control)sender, e.Location);
                }
            }
        }
        private void ContextMenuClick(object sender, EventArgs e) {
            ToolStripMenuItem item = sender as ToolStripMenuItem;
            if (item != null) {
                if ((int)item.Tag == CamViewSettings.MODES)
                    settings.showCamModes = !settings.showCamModes;
                else if ((int)item.Tag == CamViewSettings.NAMES)
                    settings.showCamNames = !settings.showCamNames;
                else if ((int)item.Tag == CamViewSettings.TIMES)
                    settings.showCamTimes = !settings.showCamTimes;
                else if ((int)item.Tag == CamViewSettings.SPEEDS)
                    settings.showCamSpeeds = !settings.showCamSpeeds;
                else if ((int)item.Tag == CamViewSettings.KEYBOOL)
                    settings.showCamKeys = !settings.showCamKeys;
                else if ((int)item.Tag == CamViewSettings.KEYNONE)
                    settings.keyFrameOnly = CamViewSettings.NONE;
                else if ((int)item.Tag == CamViewSettings.KEYALL)
                    settings.keyFrameOnly = CamViewSettings.ALL;
                else if ((int)item.Tag == CamViewSettings.KEYSELECTED)
                    settings.keyFrameOnly = CamViewSettings.SELECTED;
                UpdateCamKeyframes();
                UpdateCamInfo();
            }
        }

        private void UpdateCamInfo() {
            foreach (CamControl cc in cams) {
                cc.ShowInfo(settings.showCamModes, settings.showCamTimes,
                    settings.showCamNames, settings.showCamSpeeds, settings.showCamKeys);
            }
        }
        private void UpdateCamKeyframes() {
            if (settings.keyFrameOnly == CamViewSettings.NONE) {
                foreach (CamControl cc in cams)
                    cc.KeyFramesOnly = false;
            }
            else if (settings.keyFrameOnly == CamViewSettings.ALL) {
                foreach (CamControl cc in cams)
                    cc.KeyFramesOnly = true;
            }
            else { // (settings.keyFrameOnly == CamViewSettings.SELECTED)
                foreach (CamControl cc in cams)
                    cc.KeyFramesOnly = !selectedCams.Contains(cc);
            }
        }
        #endregion

        #region timeline

        private void OnLineDockChanged(object sender, EventArgs e) {
            settings.lineDocked = !settings.lineDocked;
            UpdateLineDock();
        }
        private void OnLineZoomOut(object sender, EventArgs e) {
            if (settings.lineDocked)
                timeLine.UndoZoom();
            else
                pickerStrip.Control.TimeLine.UndoZoom();
        }
        private void OnRemoveCam(object sender, EventArgs e) {
            if (sendCam != null) {
                sendCam.StateChanged -= new CamChangeEventHandler(OnCamStateChanged);
                sendCam.ZoomChanged -= new CamChangeEventHandler(OnCamZoomChanged);
                sendCam.MouseUp -= new MouseEventHandler(OnChildMouseUp);

                selectedCams.Remove(sendCam);
                aaTree.Remove(sendCam);
                cams.Remove(sendCam);
                sendCam.Dispose();
                UpdateToolBar();
                UpdateCamOrder();
                if (timeLine.Visible) {
                    UpdateTimeLineData();
                    DoLayout();
                }
            }
        }
        private void OnExportImage(object sender, EventArgs e) {
            if (sendCam != null) {
                foreach (CamControl cc in cams)
                    cc.Freeze = true;
                SaveFileDialog dlg = new SaveFileDialog();
                    dlg.Filter = "JPEG (*.jpg)|*.jpg";
                    dlg.InitialDirectory = CamViewPlugin.Profiler.ReadProfileString("", "saveDir", "");
                    dlg.ShowDialog(FindForm());
                if (dlg.FileName != "") {
                    string dir = System.IO.Path.GetDirectoryName(dlg.FileName);
                    string file = System.IO.Path.GetFileName(dlg.FileName);
                    CamViewPlugin.Profiler.WriteProfileString("", "saveDir", dir);
                    sendCam.ExportToImage(dir, file);
                }
                foreach (CamControl cc in cams)
                    cc.Freeze = false;
            }
        }
        private void OnExportVideo(object sender, EventArgs e) {
            if (sendCam != null) {
                foreach (CamControl cc in cams)
                    cc.Freeze = true;
                ExportForm dlg = new ExportForm(sendCam.SourceAddress, sendCam.SourceName);
                    dlg.StartPosition = FormStartPosition.CenterParent;
                    dlg.ShowDialog(FindForm());
                if (dlg.DialogResult == DialogResult.OK) {
                    SaveFileDialog saveDialog = new SaveFileDialog();
                        saveDialog.Filter = "AVI (*.avi)|*.avi";
                        saveDialog.InitialDirectory = CamViewPlugin.Profiler.ReadProfileString("", "saveDir", "");
                        saveDialog.ShowDialog(FindForm());
                    if (saveDialog.FileName != "") {
                        string dir = System.IO.Path.GetDirectoryName(saveDialog.FileName);
                        string file = System.IO.Path.GetFileName(saveDialog.FileName);
                        CamViewPlugin.Profiler.WriteProfileString("", "saveDir", dir);
                        sendCam.ExportToVideo(dir, file, dlg.StartTime.ToFileTime(), dlg.StopTime.ToFileTime());
                    }
                }
                dlg.Dispose();
                foreach (CamControl cc in cams)
                    cc.Freeze = false;
            }
        }

        private void OnShowScenarioLog(object sender, EventArgs e) {
            scenario.ShowLog();
        }
        private void OnShowProperties(object sender, EventArgs e) {
            ShowProperties(FindForm());
        }

        private void DoLayout() {
            toolBar.Width = Width;
            int tHeight = Height - toolBar.Height;
            if (timeLine.Visible) {
                tHeight -= timeLine.Height;
                timeLine.Bounds = new Rectangle(0, Height - timeLine.Height, Width, timeLine.Height);
            }
            aaTree.Bounds = new Rectangle(0, toolBar.Height, Width, Math.Max(tHeight, 50));
        }

        protected override void OnResize(EventArgs e) {
            base.OnResize(e);
            DoLayout();
        }

        protected override void OnPaintBackground(PaintEventArgs e) {
            e.Graphics.FillRectangle((backBrush == null) ? Brushes.Gray : backBrush, e.ClipRectangle);
        }
        #endregion

        #region drag-drop events
        private string dragTechno = "";
        private List<string> dragIds = new List<string>();

        private bool DragSignals {
            get { return !scenario.Enabled && dragIds.Count > 0; }
        }
        private bool DragTechno {
            get { return !scenario.Enabled && !String.IsNullOrEmpty(dragTechno); }
        }

        private void SetDragStrings(IDataObject dataObject) {
            dragIds.Clear();
            dragTechno = "";
            IChannelIdParser parser = ChannelParser;

            string[] ids;
            ChannelDragObject o = (ChannelDragObject)dataObject.GetData(typeof(ChannelDragObject));
            if (o != null && o.Ids != null && o.Ids.Length > 0)
                ids = o.Ids;
            else
                ids = new string[] { host.GetChannelIdFromClipboard(dataObject) };

            foreach (string id in ids) {
                ChannelType ct = parser.GetChannelType(id);
                if (ct == ChannelType.Camera)
                    dragIds.Add(id);
                else if (ct == ChannelType.Cam_Techno)
                    dragTechno = id;
            }
        }
        private void SetDragStrings(DragEventArgs drgevent) {
            SetDragStrings(drgevent.Data);
            drgevent.Effect = (DragSignals || DragTechno) ? drgevent.AllowedEffect : DragDropEffects.None;
        }

        private void aaTree_DragEnter(object sender, DragEventArgs e) {
            SetDragStrings(e);
            if (DragSignals && aaTree.ChildCount > 0)
                aaTree.ShowSidePickers = true;
        }
        private void aaTree_DragLeave(object sender, EventArgs e) {
            if (DragSignals)
                aaTree.ShowSidePickers = false;
        }
        private void aaTree_DragDrop(object sender, DragEventArgs e) {
            if (DragSignals) {
                aaTree.ShowSidePickers = false;
                InternalAddChannels(dragIds.ToArray(), false);
            }
            else if (DragTechno) {
                Point client;
                foreach (CamControl cc in cams) {
                    client = cc.PointToClient(new Point(e.X, e.Y));
                    if (cc.ClientRectangle.Contains(client))
                        cc.SetOverlay(dragTechno, client);
                }
            }
        }
        private void aaTree_DragSideDrop(object sender, EventArgs e) {
            if (DragSignals) {
                aaTree.ShowSidePickers = false;
                InternalAddChannels(dragIds.ToArray(), true);
            }
        }

        private void InternalAddChannels(string[] ids, bool insert) {
            provider.BeginRemoveReferences();

            qualelia.Client.Data.IChannelInfo[] infos = host.DataProvider.AddReferences(ids);
            for (int i = 0; i < infos.Length; i++) {
                CamControl cc = new CamControl(this);
                    cc.KeyFramesOnly = settings.keyFrameOnly == CamViewSettings.ALL;
                    cc.SetCamInfo(infos[i], ids[i]);

                if (insert)
                    aaTree.Insert(cc);
                else
                    aaTree.Add(cc);
                cams.Add(cc);

                cc.StateChanged += new CamChangeEventHandler(OnCamStateChanged);
                cc.ZoomChanged += new CamChangeEventHandler(OnCamZoomChanged);
                cc.MouseUp += new MouseEventHandler(OnChildMouseUp);
            }

            provider.EndRemoveReferences();
            UpdateCamInfo();
            UpdateCamOrder();
            if (timeLine.Visible) {
                UpdateTimeLineData();
                DoLayout();
            }
        }

        #endregion
        #endregion

        #region IView Members

        public IViewHost3 Host {
            get { return host as IViewHost3; }
        }

        public DelayProvider Provider {
            get { return provider; }
        }

        public qualelia.Client.Data.IChannelIdParser ChannelParser {
            get { return Host.GetService(typeof(qualelia.Client.Data.IChannelIdParser)) as qualelia.Client.Data.IChannelIdParser; }
        }

        public Control MainControl {
            get { return this; }
        }

        public string ViewType {
            get { return CamView.PluginViewType; }
        }

        public string ViewName {
            get { return title; }
            set { title = value; }
        }

        public bool Locked {
            get { return bLocked; }
            set {
                bLocked = value;
                UpdateTreeInteraction();
            }
        }
        public bool Hidden {
            get { return bHidden; }
            set { bHidden = value; }
        }
        public bool Realtime {
            get { return bRealtime; }
            set { bRealtime = value; }
        }

        public TimeSpan UpdateTime {
            get { return TimeSpan.FromMilliseconds(250); }
        }

        public void AdvanceTime(long timeRef, bool bTimeResync) {
            scenario.AdvanceTime(timeRef);
            foreach (CamControl cc in cams)
                cc.AdvanceTime(timeRef);

            dtActivate = new DateTime(timeRef);
            if (scenarioState == 1) {
                foreach (CamControl cc in scenarioNewCams)
                    cc.AdvanceTime(timeRef);
                SetScenarioCommands(false);
                scenarioState = 2;
                scenarioTimer.Start();
            }
        }
        #endregion

        #region IViewWithDragDrop

        public void HandleBeginDrag() {
        }
        public void HandleEndDrag() {
        }

        public event EventHandler BeginDrag = null;
        public event EventHandler EndDrag = null;


        public void OnChannelsUpdated() {
            provider.BeginRemoveReferences();
            foreach (CamControl cc in cams)
                cc.OnChannelUpdated();
            provider.EndRemoveReferences();
        }
        #endregion

        #region IViewWithStorage Members
        private void SaveCamData(XmlTextWriter xmlOut) {
            xmlOut.WriteStartElement("CamData");
            foreach (CamControl cc in cams) {
                xmlOut.WriteStartElement("Camera");
                    cc.SaveToXml(xmlOut);
                    xmlOut.WriteElementString("Location", aaTree.GetLocation(cc));
                xmlOut.WriteEndElement();
            }
            xmlOut.WriteEndElement();
        }

        public void SaveToXml(XmlTextWriter xmlOut) {
            xmlOut.WriteStartElement(PluginViewType);
            settings.SaveToXml(xmlOut);
            aaTree.SaveToXml(xmlOut);
            SaveCamData(xmlOut);
            scenario.CreateSettings().SaveToXml(xmlOut);
            xmlOut.WriteEndElement();
        }

        private void LoadCamData(XmlNode xmlIn) {
            xmlIn = xmlIn["CamData"];
            if (xmlIn != null) {
                XmlNodeList list = xmlIn.SelectNodes("child::Camera");

                provider.BeginRemoveReferences();
                CamControl cc;
                AALeaf leaf;
                foreach (XmlNode child in list) {
                    cc = CamControl.LoadFromXml(child["CamControl"], this);
                    leaf = aaTree.GetLeafAt(child["Location"].InnerText);
                    leaf.Child = cc;
                    cams.Add(cc);
                }
                provider.EndRemoveReferences();
            }
        }

        public void LoadFromXml(XmlNode xmlIn) {
            xmlIn = xmlIn[PluginViewType];
            if (xmlIn != null) {
                settings.LoadFromXml(xmlIn);
                aaTree.LoadFromXml(xmlIn);
                LoadCamData(xmlIn);
                scenarioTimer.Interval = settings.ruleDelay;
                scenario.ApplySettings(ScenarioSettings.LoadFromXml(xmlIn));
                btnSelectAll.Checked = settings.selectAll;
                aaTree.UpdateSelectedLeafs(settings.selectAll);
                lineDataTimer.Interval = settings.lineRefreshMs;
                speedStrip.Control.SkipImageFps = settings.skipSpeed;

                foreach (CamControl cc in cams) {
                    if (settings.keyFrameOnly == CamViewSettings.ALL)
                        cc.KeyFramesOnly = true;
                    cc.StateChanged += new CamChangeEventHandler(OnCamStateChanged);
                    cc.ZoomChanged += new CamChangeEventHandler(OnCamZoomChanged);
                    cc.MouseUp += new MouseEventHandler(OnChildMouseUp);
                }
                UpdateCamInfo();
                UpdateCamOrder();
                UpdateToolBar();
                UpdateLineDock();
                UpdateTreeInteraction();
                Rectangle bounds = aaTree.Bounds;
                DoLayout();
                if (bounds == aaTree.Bounds)
                    aaTree.DoResize();
            }
        }
        #endregion

        #region IStoreableView Members


        public void AddChannel(string id) {
            IChannelIdParser parser = ChannelParser;
            if (parser.GetChannelType(id) == ChannelType.Camera)
                InternalAddChannels(new string[] { id }, false);
        }

        public void GetChannels(List<string> channels) {
            foreach (CamControl cc in cams)
                cc.GetChannels(channels);
        }

        #endregion

        #region IViewWithProperties Members
        private CamViewSettings propSettings = null;
        private ScenarioSettings propScenario = null;

        public void ShowProperties(IWin32Window parent) {
            GenericViewProperties props = new GenericViewProperties();

            // we need to 'flush' scenario log because settings are dialog based.
            scenario.Logger.Flush();

            propSettings = settings.Clone();
            propScenario = scenario.CreateSettings();
            IViewPreferencesNode generalNode = props.AddNode(ViewName, Resources.cam_small, null,
                typeof(ControlGeneral), new object[] { propSettings, false, hostType == HostType.Qpanel });
            if (hostType == HostType.Qpanel) {
                props.AddNode(Resources.Layouts, Resources.img_layout, generalNode,
                    typeof(ControlLayout), new object[] { propScenario, (float)this.Width / this.Height });
                props.AddNode(Resources.Rules, Resources.img_scenario, generalNode,
                    typeof(ControlRules), new object[] { host, propScenario });
            }
            if (hostType != HostType.Manager)
                generalNode.Nodes.Add(new PrintPropertiesNode(this.aaTree.PrintSettings));
            props.Save += new EventHandler(OnApplyProperties);

            ViewPropertiesForm dlg = new ViewPropertiesForm(props);
                dlg.ShowDialog(parent);
                dlg.Dispose();

            props.Save -= new EventHandler(OnApplyProperties);
            propSettings = null;
            propScenario = null;
        }

        private void OnApplyProperties(object sender, EventArgs e) {
            settings = propSettings.Clone();
            scenario.ApplySettings(propScenario);
            scenarioTimer.Interval = settings.ruleDelay;
            speedStrip.Control.SkipImageFps = settings.skipSpeed;
            lineDataTimer.Interval = settings.lineRefreshMs;
            aaTree.ForcedSelectAll = settings.selectAll;

            UpdateCamInfo();
            UpdateCamKeyframes();
            UpdateLineDock();
            UpdateToolBar();
        }

        private void UpdateLineDock() {
            bool bShow = scenario.Enabled ? false : settings.lineDocked;

            pickerStrip.Control.DropDownEnabled = !bShow;
            lineDataTimer.Enabled = lineTimeTimer.Enabled = bShow;

            bool bChanged = timeLine.Visible;
            timeLine.Visible = bShow;
            if (bShow)
                UpdateTimeLineData();
            if (bChanged != bShow)
                DoLayout();
        }
        #endregion

        #region IPrintable Members

        public Size PixelSize {
            get { return ClientSize; }
        }

        public void Print(Graphics printGfx, Rectangle printRect) {
            backBrush = new SolidBrush(aaTree.PrintSettings.BackColor);
            Pen borderpen = new Pen(aaTree.PrintSettings.ForeColor);
            Brush textBrush = new SolidBrush(aaTree.PrintSettings.ForeColor);

            printGfx.FillRectangle(backBrush, printRect);
            foreach (CamControl cc in cams)
                cc.InitPrint(backBrush, textBrush, borderpen);

            printGfx.SetClip(printRect);
            aaTree.Print(printGfx, printRect);

            borderpen.Dispose();
            textBrush.Dispose();
            backBrush.Dispose();
            backBrush = null;
        }

#if false // older second copy of PrintSettings.cs (2 colours, unused): the view prints with PrintSettings.cs
        internal class PrintSettings : PrintColorSettings {
            private const string section = "Printing";

            public PrintSettings() { LoadFromRegistry(); }

            public Color BackColor { get { return printColors[0].Color; } }
            public Color ForeColor { get { return printColors[1].Color; } }

            public void LoadFromRegistry() {
                defaults = true;
                printColors = new List<PrintColor>(2);

                Profiler prof = CamViewPlugin.Profiler;
                printColors.Add(new PrintColor(Resources.Background, ColorPurpose.Background,
                    prof.ReadProfileColor(section, ColorPurpose.Background.ToString(), Color.White)));
                printColors.Add(new PrintColor(Resources.Foreground, ColorPurpose.Foreground,
                    prof.ReadProfileColor(section, ColorPurpose.Foreground.ToString(), Color.Black)));
            }
            public override void SaveToRegistry() {
                foreach (PrintColor pc in printColors) {
                    CamViewPlugin.Profiler.WriteProfileColor(section, pc.Purpose.ToString(), pc.Color);
                }
            }

            public void LoadFromXml(XmlNode xmlIn) {
                defaults = false;
                try {
                    xmlIn = xmlIn[section];
                    printColors[0].Color = XmlHelper.LoadElementColor(xmlIn, ColorPurpose.Background.ToString(), Color.White); // Back
                    printColors[1].Color = XmlHelper.LoadElementColor(xmlIn, ColorPurpose.Foreground.ToString(), Color.Black); // Fore
                }
                catch (NullReferenceException) { }
            }

            public void SaveToXml(XmlTextWriter xmlOut) {
                xmlOut.WriteStartElement(section);

                XmlHelper.AddElement(xmlOut, ColorPurpose.Background.ToString(), this.BackColor);
                XmlHelper.AddElement(xmlOut, ColorPurpose.Foreground.ToString(), this.ForeColor);

                xmlOut.WriteEndElement();
            }
        }
#endif
        #endregion

        #region Order changed
        private void UpdateCamOrder() {
            camOrderIndices.Clear();
            List<Control> conts = aaTree.OrderedControls;
            foreach (CamControl cc in cams)
                camOrderIndices.Add(conts.IndexOf(cc));
        }

        private void aaTree_OrderChanged(object sender, EventArgs e) {
            UpdateCamOrder();
            if (settings.lineDocked)
                timeLine.LineOrder = camOrderIndices.ToArray();
        }
        #endregion

        #region TimeLine methods
        // put cam-control times and markstates in line
        private void UpdateTimeLineData() {
            LineData[] data = new LineData[cams.Count];
            for (int i = 0; i < cams.Count; i++) {
                data[i] = cams[i].VideoSegments;
                data[i].Selected = selectedCams.Contains(cams[i]);
            }
            if (settings.lineDocked) {
                timeLine.SetData(data, camOrderIndices.ToArray());
            }
            else {
                pickerStrip.Control.UpdateTimeline(data, camOrderIndices.ToArray(), this.RectangleToScreen(ClientRectangle));
            }
        }
        private void lineDataTimer_Tick(object sender, EventArgs e) {
            UpdateTimeLineData();
        }
        private void lineTimeTimer_Tick(object sender, EventArgs e) {
            DateTime[] times = new DateTime[cams.Count];
            for (int i = 0; i < cams.Count; i++)
                times[i] = cams[i].CurrentTime;
            if (settings.lineDocked)
                timeLine.SetTimeData(times);
            else
                pickerStrip.Control.SetTimeData(times);
        }

        private void timeLine_MarkerTimeChanged(object sender, EventArgs e) {
            pickerStrip.Control.Value = timeLine.MarkerTime;
            this.SelectionJump(timeLine.MarkerTime);
        }

        protected override void OnMouseWheel(MouseEventArgs e) {
            if (timeLine.Visible && !timeLine.Focused)
                // if timeline is visible and it doesn't have focus
                if (timeLine.Bounds.Contains(e.Location))
                    // if the mouse is positioned within timeLine
                    timeLine.CenterZoom((double)e.X / this.Width, e.Delta < 0 ? 0.8 : 1.25);
            base.OnMouseWheel(e);
        }

        #endregion
    }
}
