/*
 * Shows a tree of preference nodes beside a panel that holds the selected node's page. OnLoad has
 * the properties load their preferences, builds the tree recursively with each TreeNode tagged by
 * its node, and selects the node given to SelectNode or else the first root. Selecting a tree node
 * swaps that node's PreferencesControl into the panel. OK and Apply call SavePreferences. A close
 * other than OK calls CancelPreferences, and every close calls ClosePreferences after the pages
 * are taken off the panel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using qualelia.Client.View;

namespace qualelia.View.Utility
{
    /// <summary>
    /// Dialog showing a <see cref="GenericViewProperties"/> tree: the nodes on the left, the
    /// selected page on the right; OK and Apply save the pages, Cancel discards.
    /// </summary>
    public class ViewPropertiesForm : Form
    {
        private readonly GenericViewProperties properties;
        private TreeView treeView;
        private Panel pagePanel;
        private Button btnOk;
        private Button btnCancel;
        private Button btnApply;
        private ImageList imageList;
        /// <summary>
        /// Node requested through SelectNode; it is kept until OnLoad when the tree is not built
        /// yet.
        /// </summary>
        private IViewPreferencesNode nodeToSelect;
        /// <summary>
        /// Set once OnLoad has filled the tree; before then SelectNode only records the node.
        /// </summary>
        private bool loaded;

        public ViewPropertiesForm(GenericViewProperties properties)
        {
            this.properties = properties;
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            imageList = new ImageList();
            imageList.ColorDepth = ColorDepth.Depth32Bit;
            imageList.ImageSize = new Size(16, 16);

            treeView = new TreeView();
            treeView.Dock = DockStyle.Left;
            treeView.Width = 200;
            treeView.HideSelection = false;
            treeView.ImageList = imageList;
            treeView.AfterSelect += new TreeViewEventHandler(treeView_AfterSelect);

            pagePanel = new Panel();
            pagePanel.Dock = DockStyle.Fill;
            pagePanel.AutoScroll = true;

            Panel buttonPanel = new Panel();
            buttonPanel.Dock = DockStyle.Bottom;
            buttonPanel.Height = 40;
            buttonPanel.Width = 720;

            btnOk = new Button();
            btnOk.Text = "OK";
            btnOk.Anchor = AnchorStyles.Right | AnchorStyles.Bottom;
            btnOk.Bounds = new Rectangle(buttonPanel.Width - 255, 8, 75, 23);
            btnOk.Click += new EventHandler(btnOk_Click);

            btnCancel = new Button();
            btnCancel.Text = "Cancel";
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Anchor = AnchorStyles.Right | AnchorStyles.Bottom;
            btnCancel.Bounds = new Rectangle(buttonPanel.Width - 170, 8, 75, 23);

            btnApply = new Button();
            btnApply.Text = "Apply";
            btnApply.Anchor = AnchorStyles.Right | AnchorStyles.Bottom;
            btnApply.Bounds = new Rectangle(buttonPanel.Width - 85, 8, 75, 23);
            btnApply.Click += new EventHandler(btnApply_Click);

            buttonPanel.Controls.Add(btnOk);
            buttonPanel.Controls.Add(btnCancel);
            buttonPanel.Controls.Add(btnApply);

            Controls.Add(pagePanel);
            Controls.Add(treeView);
            Controls.Add(buttonPanel);

            AcceptButton = btnOk;
            CancelButton = btnCancel;
            ClientSize = new Size(720, 480);
            FormBorderStyle = FormBorderStyle.Sizable;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Properties";
        }

        /// <summary>The node whose page is shown first.</summary>
        public void SelectNode(IViewPreferencesNode node)
        {
            nodeToSelect = node;
            if (loaded)
                SelectTreeNode(treeView.Nodes, node);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            properties.LoadPreferences();
            treeView.BeginUpdate();
            AddNodes(treeView.Nodes, properties.Nodes);
            treeView.ExpandAll();
            treeView.EndUpdate();
            loaded = true;
            // If no node was requested, or the requested one is not in the tree, the first root is
            // selected; an empty tree selects nothing.
            if (nodeToSelect == null || !SelectTreeNode(treeView.Nodes, nodeToSelect))
            {
                if (treeView.Nodes.Count > 0)
                    treeView.SelectedNode = treeView.Nodes[0];
            }
        }

        private void AddNodes(TreeNodeCollection treeNodes, System.Collections.Generic.List<IViewPreferencesNode> nodes)
        {
            if (nodes == null)
                return;
            foreach (IViewPreferencesNode node in nodes)
            {
                TreeNode tn = new TreeNode(node.NodeName);
                tn.Tag = node;
                if (node.NodeImage != null)
                {
                    // Each node image is appended and the node uses the last index; nodes without
                    // an image keep the tree's default image index.
                    imageList.Images.Add(node.NodeImage);
                    tn.ImageIndex = tn.SelectedImageIndex = imageList.Images.Count - 1;
                }
                treeNodes.Add(tn);
                AddNodes(tn.Nodes, node.Nodes);
            }
        }

        private bool SelectTreeNode(TreeNodeCollection treeNodes, IViewPreferencesNode node)
        {
            foreach (TreeNode tn in treeNodes)
            {
                // Matches by reference against the node stored in Tag, depth-first, so the first
                // match in tree order is selected.
                if (tn.Tag == node)
                {
                    treeView.SelectedNode = tn;
                    return true;
                }
                if (SelectTreeNode(tn.Nodes, node))
                    return true;
            }
            return false;
        }

        private void treeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            IViewPreferencesNode node = e.Node == null ? null : e.Node.Tag as IViewPreferencesNode;
            Control page = node == null ? null : node.PreferencesControl;
            pagePanel.SuspendLayout();
            // Clear only takes the previous page off the panel, so a page can be shown again when
            // its node is reselected.
            pagePanel.Controls.Clear();
            if (page != null)
            {
                page.Dock = DockStyle.Fill;
                pagePanel.Controls.Add(page);
            }
            pagePanel.ResumeLayout();
        }

        private void btnApply_Click(object sender, EventArgs e)
        {
            properties.SavePreferences();
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            properties.SavePreferences();
            // Setting OK before Close makes OnFormClosed skip CancelPreferences.
            DialogResult = DialogResult.OK;
            Close();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Cancel, Escape and the window's close box all leave a result other than OK and lead
            // to CancelPreferences.
            if (DialogResult != DialogResult.OK)
                properties.CancelPreferences();
            // the pages belong to the properties; take them off the form before it is disposed
            pagePanel.Controls.Clear();
            properties.ClosePreferences();
            base.OnFormClosed(e);
        }
    }
}
