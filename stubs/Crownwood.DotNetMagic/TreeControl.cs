// Stand-in for Crownwood.DotNetMagic.Controls: TreeControl, Node, NodeCollection, NodeEventArgs/Handler and the
// CheckState(s), SelectMode and TreeBorderStyle enums, as used by 014 PropertiesForm and 019 XPactAdbForm /
// TreeCheckBoxProcessor. A TreeControl wraps a Windows Forms TreeView; each Node keeps its TreeNode in step.
// Check boxes (two- or three-state) are drawn as state images; AfterCheck fires on every check change,
// from a click or from code, AfterSelect when the selection changes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace Crownwood.DotNetMagic.Controls
{
    public enum CheckState { Unchecked, Checked, Indeterminate }
    public enum CheckStates { None, Standard, Tristate }
    public enum SelectMode { None, Single, Multiple }
    public enum TreeBorderStyle { None, Solid, Theme }

    public class NodeEventArgs : EventArgs
    {
        public NodeEventArgs(Node node) { Node = node; }
        public Node Node { get; private set; }
    }
    public delegate void NodeEventHandler(TreeControl tc, NodeEventArgs e);

    /// <summary>One tree node; mirrors its text, image, colour and check state onto a TreeNode.</summary>
    public class Node
    {
        private string text = "";
        private int imageIndex = -1;
        private Image image;
        private Color foreColor = Color.Empty;
        private CheckState checkState = CheckState.Unchecked;
        internal readonly TreeNode TreeNode;

        public Node() : this("") { }
        public Node(string text) : this(text, -1) { }
        public Node(string text, int imageIndex)
        {
            TreeNode = new TreeNode { Tag = this };
            Nodes = new NodeCollection(this);
            Text = text;
            ImageIndex = imageIndex;
        }

        public NodeCollection Nodes { get; private set; }
        public Node Parent { get; internal set; }
        internal NodeCollection ParentNodes;
        public object Tag { get; set; }

        public TreeControl TreeControl
        {
            get
            {
                Node n = this;
                while (n.Parent != null) n = n.Parent;
                return n.ParentNodes != null ? n.ParentNodes.Tree : null;
            }
        }

        public string Text { get { return text; } set { text = value ?? ""; TreeNode.Text = text; } }

        public int ImageIndex
        {
            get { return imageIndex; }
            set { imageIndex = value; TreeNode.ImageIndex = value; TreeNode.SelectedImageIndex = value; }
        }

        /// <summary>An image of its own: added to the tree's image list when the node is shown.</summary>
        public Image Image { get { return image; } set { image = value; TreeControl t = TreeControl; if (t != null) t.ApplyImage(this); } }

        public Color ForeColor { get { return foreColor; } set { foreColor = value; TreeNode.ForeColor = value; } }
        public Color BackColor { get { return TreeNode.BackColor; } set { TreeNode.BackColor = value; } }

        public CheckState CheckState
        {
            get { return checkState; }
            set
            {
                if (checkState == value) return;
                checkState = value;
                TreeControl t = TreeControl;
                if (t != null) { t.ApplyCheck(this); t.RaiseAfterCheck(this); }
            }
        }

        public bool Checked
        {
            get { return checkState == CheckState.Checked; }
            set { CheckState = value ? CheckState.Checked : CheckState.Unchecked; }
        }

        /// <summary>Makes this node the tree's selected node.</summary>
        public void Select()
        {
            TreeControl t = TreeControl;
            if (t != null) t.SelectedNode = this;
        }

        public bool IsExpanded { get { return TreeNode.IsExpanded; } }
        public void Expand() { TreeNode.Expand(); }
        public void Collapse() { TreeNode.Collapse(); }
        public void ExpandAll() { TreeNode.ExpandAll(); }
        public int Index { get { return ParentNodes == null ? -1 : ParentNodes.IndexOf(this); } }
        public override string ToString() { return text; }
    }

    /// <summary>Child nodes of a tree or of a node, kept in step with the TreeNodeCollection beneath.</summary>
    public class NodeCollection : IEnumerable<Node>
    {
        private readonly List<Node> list = new List<Node>();
        internal readonly TreeControl Tree;
        private readonly Node owner;

        internal NodeCollection(TreeControl tree) { Tree = tree; }
        internal NodeCollection(Node owner) { this.owner = owner; }

        private TreeNodeCollection Target { get { return owner != null ? owner.TreeNode.Nodes : Tree.InnerTree.Nodes; } }

        public int Count { get { return list.Count; } }
        public Node this[int index] { get { return list[index]; } }
        public int IndexOf(Node node) { return list.IndexOf(node); }
        public bool Contains(Node node) { return list.Contains(node); }

        public Node Add(Node node) { Insert(list.Count, node); return node; }

        public void AddRange(Node[] nodes) { foreach (Node n in nodes) Add(n); }

        public void Insert(int index, Node node)
        {
            if (node.ParentNodes != null) node.ParentNodes.Remove(node);
            list.Insert(index, node);
            node.Parent = owner;
            node.ParentNodes = this;
            Target.Insert(index, node.TreeNode);
            TreeControl t = node.TreeControl;
            if (t != null) t.ApplySubtree(node);
        }

        public void Remove(Node node)
        {
            if (!list.Remove(node)) return;
            node.TreeNode.Remove();
            node.Parent = null;
            node.ParentNodes = null;
        }

        public void RemoveAt(int index) { Remove(list[index]); }

        public void Clear()
        {
            foreach (Node n in list) { n.Parent = null; n.ParentNodes = null; }
            list.Clear();
            Target.Clear();
        }

        public IEnumerator<Node> GetEnumerator() { return list.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return list.GetEnumerator(); }
    }

    /// <summary>The tree control: a TreeView with Node objects, check states and selection events.</summary>
    public class TreeControl : UserControl
    {
        internal readonly TreeView InnerTree;
        private readonly ImageList stateImages;
        private ImageList imageList;
        private ImageList ownImages;
        private CheckStates checkStates = CheckStates.None;
        private TreeBorderStyle borderStyle = TreeBorderStyle.Solid;

        public TreeControl()
        {
            InnerTree = new TreeView { Dock = DockStyle.Fill, HideSelection = false, BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle };
            Controls.Add(InnerTree);
            Nodes = new NodeCollection(this);
            stateImages = new ImageList { ImageSize = new Size(16, 16), ColorDepth = ColorDepth.Depth32Bit };
            foreach (CheckBoxState s in new[] { CheckBoxState.UncheckedNormal, CheckBoxState.CheckedNormal, CheckBoxState.MixedNormal })
                stateImages.Images.Add(DrawCheck(s));
            InnerTree.AfterSelect += (s, e) => { Node n = e.Node == null ? null : e.Node.Tag as Node; if (AfterSelect != null && n != null) AfterSelect(this, new NodeEventArgs(n)); };
            InnerTree.MouseDown += InnerTree_MouseDown;
            InnerTree.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Space && checkStates != CheckStates.None && InnerTree.SelectedNode != null)
                    Toggle(InnerTree.SelectedNode.Tag as Node);
            };
            InnerTree.DoubleClick += (s, e) => OnDoubleClick(e);
            InnerTree.MouseUp += (s, e) => OnMouseUp(e);
        }

        private static Bitmap DrawCheck(CheckBoxState state)
        {
            Bitmap b = new Bitmap(16, 16);
            using (Graphics g = Graphics.FromImage(b))
            {
                Rectangle r = new Rectangle(2, 2, 12, 12);
                g.FillRectangle(Brushes.White, r);
                g.DrawRectangle(Pens.Black, r);
                if (state == CheckBoxState.CheckedNormal)
                    using (Pen p = new Pen(Color.Black, 2)) g.DrawLines(p, new[] { new Point(4, 8), new Point(7, 11), new Point(12, 4) });
                else if (state == CheckBoxState.MixedNormal)
                    g.FillRectangle(Brushes.Gray, new Rectangle(5, 5, 7, 7));
            }
            return b;
        }

        public NodeCollection Nodes { get; private set; }
        public event NodeEventHandler AfterCheck;
        public event NodeEventHandler AfterSelect;

        public bool AutoEdit { get; set; }
        public bool LabelEdit { get { return InnerTree.LabelEdit; } set { InnerTree.LabelEdit = value; } }
        /// <summary>
        /// HotBackColor, HotForeColor and SelectedNoFocusBackColor are only stored and never read
        /// here, so the wrapped TreeView shows no hover colours or colour for a selection without
        /// focus. DotNetMagic's TreeControl paints its nodes itself using these colours.
        /// </summary>
        public Color HotBackColor { get; set; }
        public Color HotForeColor { get; set; }
        public Color SelectedNoFocusBackColor { get; set; }
        /// <summary>
        /// Only None is acted on (mouse-down then selects nothing). Multiple behaves like Single
        /// because the wrapped TreeView holds one SelectedNode, whereas DotNetMagic's TreeControl
        /// can keep several nodes selected in Multiple mode.
        /// </summary>
        public SelectMode SelectMode { get; set; } = SelectMode.Single;
        public Node FocusNode { get { return SelectedNode; } set { SelectedNode = value; } }

        public new TreeBorderStyle BorderStyle
        {
            get { return borderStyle; }
            set { borderStyle = value; InnerTree.BorderStyle = value == TreeBorderStyle.None ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.FixedSingle; }
        }

        public override Font Font { get { return base.Font; } set { base.Font = value; InnerTree.Font = value; } }

        public ImageList ImageList
        {
            get { return imageList; }
            set
            {
                imageList = value;
                ownImages = null;
                InnerTree.ImageList = value;
                foreach (Node n in Nodes) ApplySubtree(n);
            }
        }

        public CheckStates CheckStates
        {
            get { return checkStates; }
            set
            {
                checkStates = value;
                InnerTree.StateImageList = value == CheckStates.None ? null : stateImages;
                foreach (Node n in Nodes) ApplySubtree(n);
            }
        }

        public Node SelectedNode
        {
            get { return InnerTree.SelectedNode == null ? null : InnerTree.SelectedNode.Tag as Node; }
            set { InnerTree.SelectedNode = value == null ? null : value.TreeNode; }
        }

        public void ExpandAll() { InnerTree.ExpandAll(); }
        public void CollapseAll() { InnerTree.CollapseAll(); }
        public void BeginUpdate() { InnerTree.BeginUpdate(); }
        public void EndUpdate() { InnerTree.EndUpdate(); }

        internal void RaiseAfterCheck(Node n) { if (AfterCheck != null) AfterCheck(this, new NodeEventArgs(n)); }

        internal void ApplyCheck(Node n)
        {
            n.TreeNode.StateImageIndex = checkStates == CheckStates.None ? -1 : (int)n.CheckState;
        }

        internal void ApplyImage(Node n)
        {
            if (n.Image == null) return;
            if (ownImages == null)
            {
                // nodes carrying their own images get them from a list of the tree's own
                ownImages = new ImageList { ImageSize = new Size(16, 16), ColorDepth = ColorDepth.Depth32Bit };
                if (imageList != null) foreach (Image i in imageList.Images) ownImages.Images.Add(i);
                InnerTree.ImageList = ownImages;
            }
            int idx = ownImages.Images.Count;
            ownImages.Images.Add(n.Image);
            n.TreeNode.ImageIndex = n.TreeNode.SelectedImageIndex = idx;
        }

        internal void ApplySubtree(Node n)
        {
            ApplyCheck(n);
            ApplyImage(n);
            foreach (Node c in n.Nodes) ApplySubtree(c);
        }

        private void Toggle(Node n)
        {
            if (n == null) return;
            n.CheckState = n.CheckState == CheckState.Checked ? CheckState.Unchecked : CheckState.Checked;
        }

        private void InnerTree_MouseDown(object sender, MouseEventArgs e)
        {
            OnMouseDown(e);
            TreeViewHitTestInfo hit = InnerTree.HitTest(e.Location);
            if (hit.Node == null) return;
            if (SelectMode != SelectMode.None) InnerTree.SelectedNode = hit.Node;
            if (checkStates == CheckStates.None || e.Button != MouseButtons.Left) return;
            // the state image sits left of the node image and text
            int textLeft = hit.Node.Bounds.Left;
            int imageW = InnerTree.ImageList != null ? InnerTree.ImageList.ImageSize.Width + 3 : 0;
            int stateLeft = textLeft - imageW - stateImages.ImageSize.Width;
            if (hit.Location == TreeViewHitTestLocations.StateImage || (e.X >= stateLeft - 2 && e.X < textLeft - imageW))
                Toggle(hit.Node.Tag as Node);
        }
    }
}
