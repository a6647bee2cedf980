/*
 * Lets the user pick one or two project folders, reads the configurations in each folder's
 * db\proj.mdb, and shows them as a checkable tree of resources and optional Rfm variables. Items
 * with no generated file under the XPactAdb folder are shown in red and pre-checked. At
 * construction the paths and the last configuration list are restored from toc.ini. Load rebuilds
 * the list from the databases, and Create hands the checked items to a progress form, which in
 * stand-alone mode writes them into a zip file the user chooses. The bIgnoreProjPathChange flag
 * stops the tree from being cleared while the path boxes are filled in code.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.IO;
using qualelia.IoConfiguration;
using qualelia.Utility;
using Crownwood.DotNetMagic.Controls;

namespace qualelia.Client.XPactAdb
{
    /// <summary>
    /// The dialog keeps one CXPAdvProject for its whole lifetime, and Load, Create and FillTree all
    /// read and change it in place.
    /// </summary>
    public class XPactAdbForm : Form
    {
        /// <summary>
        /// Attaches shell file-system auto-completion to an edit control. It needs a real window
        /// handle, so it is called from OnLoad and not from the constructor.
        /// </summary>
        [DllImport("Shlwapi.dll")]
        static extern int SHAutoComplete(IntPtr handle, SHAutoCompleteFlags flags);

        /// <summary>
        /// These values are passed to SHAutoComplete and combined with bitwise OR.
        /// </summary>
        [Flags]
        enum SHAutoCompleteFlags : uint
        {
            SHACF_DEFAULT = 0x0,
            SHACF_FILESYSTEM = 0x1,
            SHACF_URLHISTORY = 0x2,
            SHACF_URLMRU = 0x4,
            SHACF_USETAB = 0x8,
            SHACF_FILESYS_ONLY = 0x10,
            SHACF_FILESYS_DIRS = 0x20,
            SHACF_URLALL = (SHACF_URLHISTORY | SHACF_URLMRU),
            SHACF_AUTOSUGGEST_FORCE_ON = 0x10000000,
            SHACF_AUTOSUGGEST_FORCE_OFF = 0x20000000,
            SHACF_AUTOAPPEND_FORCE_ON = 0x40000000,
            SHACF_AUTOAPPEND_FORCE_OFF = 0x80000000,
        }

        /// <summary>
        /// Decides whether Exit closes the form or only sets DialogResult, and whether Create first
        /// asks for a zip file name.
        /// </summary>
        bool bStandAlone;
        qualelia.Utility.TreeCheckBoxProcessor checkProc;
        /// <summary>
        /// Folder that holds toc.ini and the generated files. Resource and Rfm file names are
        /// checked for existence relative to it.
        /// </summary>
        string iniPath;
        /// <summary>
        /// Set while LoadIniFile writes the path boxes, so that those writes do not clear the tree
        /// that is about to be filled.
        /// </summary>
        bool bIgnoreProjPathChange;

        /// <summary>
        /// Becomes true once Create gets past the optional save dialog, and it is never reset.
        /// </summary>
        bool adbChanged = false;
        public bool HasChanged
        {
            get { return adbChanged; }
        }

        bool configChanged = false;
        /// <summary>
        /// True only when Load has run and Create was used afterwards. Loading without generating
        /// anything does not count.
        /// </summary>
        public bool ConfigurationsChanged
        {
            get { return configChanged && adbChanged; }
        }

        private CXPAdvProject project;
        private IContainer components;
        private Label label1;
        private TextBox tbProjPath;
        private Button btBrowse;
        private TreeControl tree;
        private Button btCreate;
        private Button btExit;
        private Button btLoad;
        private Button btBrowse2;
        private TextBox tbProjPath2;
        private Label label2;

        private XPactAdbForm()
        {
            InitializeComponent();
        }

        public XPactAdbForm(bool bStandAlone, CXPAdvRequestSettings defaultSettings)
        {
            InitializeComponent();

            this.bStandAlone = bStandAlone;
            tree.ImageList = XPactImageList.List;

            // Specific font is used because of different column width
            tree.Font = new Font("Lucida Console", 8.5f);
            if (tree.Font.Name.StartsWith("Microsoft"))
            {
                // In case of Vista and Win7, "Lucida Console" doesn't work in DotNetMagic
                // So if the font cannot be found, use "Courier New", "GenericMonospace"
                tree.Font = new Font(FontFamily.GenericMonospace, 8.25f);
            }

            checkProc = new TreeCheckBoxProcessor(tree);

            project = new CXPAdvProject();

            // iniPath must be set before LoadIniFile, because toc.ini is read from this folder.
            iniPath = AddressbookPath;
            LoadIniFile();

            // The default path is used only when toc.ini gave none. The TextChanged handlers are
            // attached later, so this assignment leaves the tree filled from the ini file in
            // place.
            if (defaultSettings != null && tbProjPath.Text.Length == 0)
            {
                tbProjPath.Text = defaultSettings.ProjectPath;
            }

            // This check only requires non-empty text. Once the user edits a box, the handler also
            // requires rooted folders that exist.
            btLoad.Enabled = (tbProjPath.Text.Length > 0);
            
            tbProjPath.TextChanged += new EventHandler(tbProjPath_TextChanged);
            tbProjPath2.TextChanged += new EventHandler(tbProjPath_TextChanged);
        }

        static public string AddressbookPath
        {
            get
            {
                return ClientPath.GetAbsolutePath("XPactAdb");
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Autocomplete for the textbox (shlwapi exists on Windows only)
            if (Environment.OSVersion.Platform != PlatformID.Win32NT) return;
            SHAutoComplete(tbProjPath.Handle, SHAutoCompleteFlags.SHACF_FILESYS_ONLY |
                                            SHAutoCompleteFlags.SHACF_AUTOSUGGEST_FORCE_ON |
                                            SHAutoCompleteFlags.SHACF_AUTOAPPEND_FORCE_ON);
            SHAutoComplete(tbProjPath2.Handle, SHAutoCompleteFlags.SHACF_FILESYS_ONLY |
                                            SHAutoCompleteFlags.SHACF_AUTOSUGGEST_FORCE_ON |
                                            SHAutoCompleteFlags.SHACF_AUTOAPPEND_FORCE_ON);
        }

        /// <summary>
        /// Any edit makes the shown tree stale, so the tree is cleared and Create is disabled until
        /// the next Load. The second path is optional: if it is empty it is ignored, and if not it
        /// must also be rooted and exist. If the path checks throw, for example on invalid path
        /// characters, Load is disabled.
        /// </summary>
        void tbProjPath_TextChanged(object sender, EventArgs e)
        {
            if (bIgnoreProjPathChange)
                return;

            tree.Nodes.Clear();

            try
            {
                string st1 = tbProjPath.Text;
                string st2 = tbProjPath2.Text;
                btLoad.Enabled = Path.IsPathRooted(st1) && Directory.Exists(st1);
                if (btLoad.Enabled && !string.IsNullOrEmpty(st2))
                    btLoad.Enabled = Path.IsPathRooted(st2) && Directory.Exists(st2);
                btCreate.Enabled = false;
            }
            catch (Exception)
            {
                btLoad.Enabled = false;
            }
        }

        /// <summary>
        /// Create is enabled as long as at least one resource or Rfm node is checked.
        /// </summary>
        private void tree_AfterCheck(TreeControl tc, NodeEventArgs e)
        {
            btCreate.Enabled = (GetSelected<CXPAdvResource>().Count > 0 ||
                            GetSelected<CXPAdvRfmVars>().Count > 0);
        }

        List<T> GetSelected<T>()
        {
            List<T> sel = new List<T>();
            foreach (Node node in tree.Nodes)
                GetSelected<T>(node, sel);
            return sel;
        }

        /// <summary>
        /// Unchecked subtrees are skipped, while checked and indeterminate nodes are searched. The
        /// search stops at the first node whose Tag is a T. For example, an indeterminate config
        /// node with one checked resource yields just that resource.
        /// </summary>
        void GetSelected<T>(Node node, List<T> sel)
        {
            if (node.CheckState == Crownwood.DotNetMagic.Controls.CheckState.Unchecked)
                return;
            if (node.Tag is T)
                sel.Add((T)node.Tag);
            else
                foreach (Node child in node.Nodes)
                    GetSelected<T>(child, sel);
        }

        /// <summary>
        /// Both Browse buttons share this handler, and the sender picks which box to fill. The text
        /// is assigned only when the folder differs ignoring case, so that picking the same folder
        /// does not fire TextChanged and clear the tree.
        /// </summary>
        private void btBrowse_Click(object sender, EventArgs e)
        {
            TextBox target = (sender == btBrowse) ? this.tbProjPath : this.tbProjPath2;
            
            FolderBrowserDialog dlg = new FolderBrowserDialog();
            string path = target.Text;
            dlg.SelectedPath = path;
            dlg.ShowNewFolderButton = true;
            DialogResult result = dlg.ShowDialog(this);
            if (result == DialogResult.OK)
            {
                if (String.Compare(path, dlg.SelectedPath, true) != 0)
                {
                    target.Text = dlg.SelectedPath;
                }
            }
            dlg.Dispose();
        }

        /// <summary>
        /// If reading toc.ini fails, whatever paths the project holds are still shown, and the
        /// error message appears under the first project node.
        /// </summary>
        private void LoadIniFile()
        {
            bIgnoreProjPathChange = true;
            try
            {
                project.LoadIniFile(Path.Combine(iniPath, "toc.ini"));
                tbProjPath.Text = project.ProjectPath;
                tbProjPath2.Text = project.ProjectPath2;
                btLoad.Enabled = (tbProjPath.Text.Length > 0);
                FillTree(null, 0);
            }
            catch (Exception ex)
            {
                tbProjPath.Text = project.ProjectPath;
                tbProjPath2.Text = project.ProjectPath2;
                FillTree(ex.Message, 0);
            }
            bIgnoreProjPathChange = false;
        }

        /// <summary>
        /// Copies the typed paths into the project before Load or Create, so FillTree and the
        /// generator use what the user entered.
        /// </summary>
        private void SaveProjectProperties()
        {
            project.ProjectPath = tbProjPath.Text;
            project.ProjectPath2 = tbProjPath2.Text;
        }

        /// <summary>
        /// Builds one root node per non-empty path and lists the configurations whose ProjectNr
        /// matches that path's index. When an error is given, it appears under project errorProjNr,
        /// check boxes are turned off, and later projects are not shown. For example, an error at
        /// index 1 shows project 0 in full, then project 1 with only the message.
        /// </summary>
        private void FillTree(string error, int errorProjNr)
        {
            tree.Nodes.Clear();

            // If the first path is empty, nothing is shown, even when a second path is set.
            if (project == null || project.ProjectPath.Length == 0)
                return;

            List<Node> lstRedNodes = new List<Node>();

            for (int j = 0; j < 2; j++)
            {
                string strProjPath = (j == 0) ? project.ProjectPath : project.ProjectPath2;
                if (string.IsNullOrEmpty(strProjPath))
                    continue;

                Node nodeProject = new Node(strProjPath, 21);
                tree.Nodes.Add(nodeProject);

                if (error != null && j == errorProjNr)
                {
                    nodeProject.Nodes.Add(new Node(error, 20));
                    // The designer starts the tree in Tristate mode. Here it switches to None on
                    // error, which hides the check boxes, and to Standard otherwise.
                    tree.CheckStates = Crownwood.DotNetMagic.Controls.CheckStates.None;
                    tree.ExpandAll();
                    return;
                }
                else
                    tree.CheckStates = Crownwood.DotNetMagic.Controls.CheckStates.Standard;

                foreach (CXPAdvConfig cfg in project.Configurations)
                {
                    if (cfg.ProjectNr != j)
                        continue;

                    Node nodeConfig = new Node(cfg.Name, 1);
                    foreach (CXPAdvResource res in cfg.Resources)
                    {
                        Node nodeRes = new Node(res.Name, 22);
                        nodeRes.Tag = res;
                        // An empty FileName means the file was never generated. A name whose file
                        // is missing under iniPath is treated the same way.
                        if (res.FileName.Length == 0 ||
                             !File.Exists(Path.Combine(iniPath, res.FileName)))
                        {
                            nodeRes.ForeColor = Color.Red;
                            lstRedNodes.Add(nodeRes);
                        }
                        else
                        {
                            nodeRes.ForeColor = Color.Black;
                            // The name is left-aligned in 35 columns and followed by the
                            // timestamp, and the monospace font keeps these columns lined up.
                            nodeRes.Text = String.Format("{0,-35} ({1})", res.Name, res.LastModifiedTime.ToString("G"));
                        }
                        nodeConfig.Nodes.Add(nodeRes);
                    }

                    if (cfg.RfmVars != null)
                    {
                        CXPAdvRfmVars rfmVars = cfg.RfmVars;
                        Node nodeRfm = new Node("Rfm", 2);
                        nodeRfm.Tag = rfmVars;
                        if (rfmVars.FileName.Length == 0 ||
                             !File.Exists(Path.Combine(iniPath, rfmVars.FileName)))
                        {
                            nodeRfm.ForeColor = Color.Red;
                            lstRedNodes.Add(nodeRfm);
                        }
                        else
                        {
                            nodeRfm.ForeColor = Color.Black;
                            nodeRfm.Text = String.Format("{0,-35} ({1})", "Rfm", rfmVars.LastModifiedTime.ToString("G"));
                        }
                        nodeConfig.Nodes.Add(nodeRfm);
                    }

                    nodeProject.Nodes.Add(nodeConfig);
                }
            }
            tree.ExpandAll();

            foreach (Node node in lstRedNodes)
                node.Checked = true;

            // Enabling create button should happen after this check!
            btCreate.Enabled = (lstRedNodes.Count > 0);
        }

        /// <summary>
        /// Clears the configurations and marks them changed before reading, so a failed read still
        /// leaves an emptied list. The counter i is declared outside the try block so the catch
        /// knows which project failed.
        /// </summary>
        private void btLoad_Click(object sender, EventArgs e)
        {
            SaveProjectProperties();
            project.Configurations.Clear();
            project.LastModifiedTime = DateTime.Now;
            configChanged = true;

            using (new WaitCursor())
            {
                int i = 0;
                try
                {
                    for (i = 0; i < 2; ++i)
                    {
                        // Get filename path
                        string strProjPath = (i == 0) ? project.ProjectPath : project.ProjectPath2;
                        if (string.IsNullOrEmpty(strProjPath))
                            continue;

                        String fileName = Path.Combine(strProjPath, "db\\proj.mdb");

                        using (CMBRTCom xc = new CMBRTCom())
                        {
                            xc.ConnectDb(fileName);
                            CQuery qCfg = xc.GetCnfgList();

                            while (qCfg.Next())
                            {
                                string configName = qCfg.GetStr(1);
                                // A configuration whose name matches an earlier one, ignoring
                                // case, is skipped, so with two projects the first one wins.
                                if (project.Configurations.Find(delegate(CXPAdvConfig c) { return String.Compare(c.Name, configName, true) == 0; }) == null)
                                {
                                    // Create the CXPAdvConfig
                                    CXPAdvConfig cfg = new CXPAdvConfig(project, configName);
                                    // Column 0 holds the id and column 1 the name. Both are passed
                                    // to the resource and hardware queries.
                                    cfg.Id = qCfg.GetInt(0);
                                    cfg.ProjectNr = i;
                                    project.Configurations.Add(cfg);

                                    CQuery qRes = xc.GetResourceList(cfg.Id, configName);
                                    while (qRes.Next())
                                    {
                                        cfg.Resources.Add(new CXPAdvResource(cfg, qRes.GetStr(1)));
                                    }

                                    // Check if this config contains the dummy RFM-board
                                    CQuery qHw = xc.GetHwCompList(cfg.Id, configName);
                                    while (qHw.Next())
                                    {
                                        // Board names are trimmed before the check. The first Rfm
                                        // board found ends the search, so a configuration has at
                                        // most one CXPAdvRfmVars.
                                        String boardName = qHw.GetStr(1).Trim();
                                        if (XPAdvAdbGen.IsRfmBoard(boardName))
                                        {
                                            cfg.RfmVars = new CXPAdvRfmVars(cfg);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    FillTree(null, 0);
                }
                catch (Exception ex)
                {
                    // Configurations added before the failure stay in the project. If i is 1,
                    // project 0 is still listed and project 1 shows the message.
                    FillTree(ex.Message, i);
                }
            }
        }

        private void btExit_Click(object sender, EventArgs e)
        {
            // When hosted by another form, setting DialogResult ends the modal dialog and reports
            // it as cancelled.
            if (bStandAlone)
                Close();
            else
                DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// In stand-alone mode, cancelling the save dialog returns before anything is marked
        /// changed. Otherwise filename stays null when it is passed on.
        /// </summary>
        private void btCreate_Click(object sender, EventArgs e)
        {
            SaveProjectProperties();
            string filename = null;
            if (bStandAlone)
            {
                SaveFileDialog dlg = new SaveFileDialog();
                dlg.AddExtension = true;
                dlg.DefaultExt = "zip";
                dlg.FileName = "addressbooks.zip";
                dlg.Filter = Properties.Resources.XPAdvAdbSaveFilter;
                if (dlg.ShowDialog() != DialogResult.OK)
                {
                    dlg.Dispose();
                    return;
                }
                filename = dlg.FileName;
                dlg.Dispose();
            }
            adbChanged = true;

            List<CXPAdvResource> resources = GetSelected<CXPAdvResource>();
            List<CXPAdvRfmVars> rfmVars = GetSelected<CXPAdvRfmVars>();

            // One slot per selected item: for example, 3 resources and 1 Rfm node give 4 entries.
            bool[] needsTransfer = new bool[resources.Count + rfmVars.Count];

            XPAdvProgressForm progress = new XPAdvProgressForm(project, resources, rfmVars, iniPath, filename, needsTransfer);
            progress.ShowDialog(this);
            progress.Dispose();

            // Rebuilding the tree lets newly generated items show in black with their timestamps.
            FillTree(null, 0);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Both Browse buttons are wired to the same handler. btExit is also the CancelButton, so
        /// Escape runs btExit_Click.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(XPactAdbForm));
            this.label1 = new System.Windows.Forms.Label();
            this.tbProjPath = new System.Windows.Forms.TextBox();
            this.btBrowse = new System.Windows.Forms.Button();
            this.tree = new Crownwood.DotNetMagic.Controls.TreeControl();
            this.btCreate = new System.Windows.Forms.Button();
            this.btExit = new System.Windows.Forms.Button();
            this.btLoad = new System.Windows.Forms.Button();
            this.btBrowse2 = new System.Windows.Forms.Button();
            this.tbProjPath2 = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // tbProjPath
            // 
            resources.ApplyResources(this.tbProjPath, "tbProjPath");
            this.tbProjPath.Name = "tbProjPath";
            // 
            // btBrowse
            // 
            resources.ApplyResources(this.btBrowse, "btBrowse");
            this.btBrowse.Name = "btBrowse";
            this.btBrowse.UseVisualStyleBackColor = true;
            this.btBrowse.Click += new System.EventHandler(this.btBrowse_Click);
            // 
            // tree
            // 
            resources.ApplyResources(this.tree, "tree");
            this.tree.AutoEdit = false;
            this.tree.CheckStates = Crownwood.DotNetMagic.Controls.CheckStates.Tristate;
            this.tree.FocusNode = null;
            this.tree.HotBackColor = System.Drawing.Color.Empty;
            this.tree.HotForeColor = System.Drawing.Color.Empty;
            this.tree.LabelEdit = false;
            this.tree.Name = "tree";
            this.tree.SelectedNode = null;
            this.tree.SelectedNoFocusBackColor = System.Drawing.SystemColors.Highlight;
            this.tree.SelectMode = Crownwood.DotNetMagic.Controls.SelectMode.Single;
            this.tree.AfterCheck += new Crownwood.DotNetMagic.Controls.NodeEventHandler(this.tree_AfterCheck);
            // 
            // btCreate
            // 
            resources.ApplyResources(this.btCreate, "btCreate");
            this.btCreate.Name = "btCreate";
            this.btCreate.UseVisualStyleBackColor = true;
            this.btCreate.Click += new System.EventHandler(this.btCreate_Click);
            // 
            // btExit
            // 
            resources.ApplyResources(this.btExit, "btExit");
            this.btExit.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btExit.Name = "btExit";
            this.btExit.UseVisualStyleBackColor = true;
            this.btExit.Click += new System.EventHandler(this.btExit_Click);
            // 
            // btLoad
            // 
            resources.ApplyResources(this.btLoad, "btLoad");
            this.btLoad.Name = "btLoad";
            this.btLoad.UseVisualStyleBackColor = true;
            this.btLoad.Click += new System.EventHandler(this.btLoad_Click);
            // 
            // btBrowse2
            // 
            resources.ApplyResources(this.btBrowse2, "btBrowse2");
            this.btBrowse2.Name = "btBrowse2";
            this.btBrowse2.UseVisualStyleBackColor = true;
            this.btBrowse2.Click += new System.EventHandler(this.btBrowse_Click);
            // 
            // tbProjPath2
            // 
            resources.ApplyResources(this.tbProjPath2, "tbProjPath2");
            this.tbProjPath2.Name = "tbProjPath2";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // XPactAdbForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btExit;
            this.Controls.Add(this.btBrowse2);
            this.Controls.Add(this.tbProjPath2);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.btLoad);
            this.Controls.Add(this.btExit);
            this.Controls.Add(this.btCreate);
            this.Controls.Add(this.tree);
            this.Controls.Add(this.btBrowse);
            this.Controls.Add(this.tbProjPath);
            this.Controls.Add(this.label1);
            this.Name = "XPactAdbForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
