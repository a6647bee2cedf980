/*
 * Keeps a tree of resizable tiles inside a dialog and numbers each tile in tree order. Applying a
 * layout, either the initial one or a clicked preset, first disposes the old tiles. It then gives
 * every leaf of the new root a numbered label and hands that root to the tree control, and later
 * moves and side drops renumber the leaves. The leaves list is shared state and must match the
 * tree's current leaves, because hover, renumbering and disposal all walk it. On OK the typed name
 * is checked against the used names, and SelectedLayout reads the name box and the current root
 * each time it is accessed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace qualelia.View.velveNor {
    /// <summary>
    /// Form to select a layout
    /// </summary>
    internal class FormLayout : Form {
        /// <summary>
        /// Builds a new Layout on every read from the name box and the tree's current root, so it
        /// reflects edits made after the dialog opened.
        /// </summary>
        public Layout SelectedLayout => new Layout(tbName.Text, aaTree.Root);

        /// <summary>
        /// Width divided by height, which the tile area is held to whenever the panel is resized.
        /// </summary>
        private float ratio;
        private Timer timerSelection;
        private List<string> usedNames;

        /// <summary>
        /// Leaves of the current root in the order AddSubLeafsTo yields them; the leaf at index i
        /// carries label text i+1.
        /// </summary>
        private List<AALeaf> leaves;

        /// <summary>
        /// Font shared by all tile labels; disposed with the form.
        /// </summary>
        private Font labelFont;

        private AATreeControl aaTree;
        private LayoutPaintArgs paintArgsNormal;
        private LayoutPaintArgs paintArgsSelected;

        private IContainer components;
        private Button btnOk;
        private Button btnCancel;
        private Label label1;
        private TextBox tbName;
        private Label label2;
        private ListBox lbPresets;
        private Panel pnlTree;
        private Button btnXml;

        /// <param name="layout">the initial layout</param>
        /// <param name="usedNames">the existing names</param>
        /// <param name="ratio">the width to height ratio</param>
        public FormLayout(Layout layout, List<string> usedNames, Layout[] presets, float ratio, LayoutPaintArgs normal, LayoutPaintArgs selected) {
            this.ratio = ratio;
            this.usedNames = usedNames;
            this.paintArgsNormal = normal;
            this.paintArgsSelected = selected;
            // Clears the preset selection a quarter second after a pick; see timerSelection_Tick.
            this.timerSelection = new Timer();
            this.timerSelection.Interval = 250;
            this.timerSelection.Tick += new EventHandler(this.timerSelection_Tick);
            this.leaves = new List<AALeaf>();
            // The tree is built before InitializeComponent and only added to pnlTree after
            // ApplyToTree, so it holds the initial layout before it is placed on the form.
            this.aaTree = new AATreeControl();
            this.aaTree.BackColor = Color.LightGray;
            InitializeComponent();
            this.aaTree.AllowDrop = false;
            this.aaTree.ShowSelection = false;
            this.aaTree.AllowMinMaximize = false;
            this.aaTree.AllowLeafDrag = true;
            this.aaTree.AllowLeafResize = true;
            this.aaTree.LeafMoved += new EventHandler(this.aaTree_LeafMoved);
            this.aaTree.ExternalSideDrop += new EventHandler(this.aaTree_ExternalSideDrop);
            ApplyToTree(layout);
            this.pnlTree.Controls.Add(this.aaTree);
            // Sizes the tree to the aspect-fitted area once here, because later sizing only runs
            // on the panel's Resize event.
            this.pnlTree_Resize(this, EventArgs.Empty);
            tbName.Text = layout.Name;
            // lbPresets is Sorted, so presets are listed by their display text rather than in
            // array order.
            foreach (Layout l in presets) {
                lbPresets.Items.Add(l);
            }
        }

        /// <summary>
        /// sets the initial layout in the tree
        /// </summary>
        /// <param name="layout"></param>
        private void ApplyToTree(Layout layout) {
            // Old labels must be unhooked and their leaves disposed before AddChildren clears and
            // refills the shared list.
            RemoveChildren();
            AddChildren(layout.Root);
            this.aaTree.Root = layout.Root;
            this.aaTree.ShowSidePickers = false;
            this.aaTree.ShowRootPicker = true;
            // Stretches the new root over the whole client area of the tree so the tiles fill it
            // at once.
            this.aaTree.Root.Bounds = this.aaTree.ClientRectangle;
        }

        private void AddChildren(AAGroup group) {
            leaves.Clear();
            group.AddSubLeafsTo(leaves);
            for (int i = 0; i < leaves.Count; ++i) {
                Label lbl = GetLabel(i + 1);
                leaves[i].Child = lbl;
                leaves[i].Tree = this.aaTree;
            }
        }

        private void RemoveChildren() {
            foreach (AALeaf leaf in leaves) {
                Control ctrl = leaf.Child;
                // Removing with a freshly created delegate works because delegates to the same
                // method and target compare equal.
                ctrl.MouseEnter -= new EventHandler(lbl_MouseEnter);
                leaf.Dispose();
            }
            leaves.Clear();
        }

        private Label GetLabel(int i) {
            Label lbl = new Label();
            lbl.MouseEnter += new EventHandler(lbl_MouseEnter);
            lbl.AutoSize = false;
            lbl.BackColor = Color.Black;
            lbl.ForeColor = Color.Yellow;
            lbl.Text = i.ToString();
            lbl.TextAlign = ContentAlignment.MiddleCenter;
            if (labelFont == null) {
                labelFont = new Font(Font.FontFamily, 12, FontStyle.Bold);
            }
            lbl.Font = labelFont;
            return lbl;
        }

        /// <summary>
        /// Only the leaf whose label the mouse just entered shows its side picker and all others
        /// hide theirs, so at most one picker is visible.
        /// </summary>
        private void lbl_MouseEnter(object sender, EventArgs e) {
            Control entered = sender as Label;
            foreach (AALeaf leaf in leaves) {
                leaf.ShowSidePicker = (entered == leaf.Child);
            }
        }

        #region Eventhandlers
        /// <summary>
        /// Rebuilds the list from the tree in its new order and rewrites each label's text, so
        /// after a move the numbers run 1 to n in tree order.
        /// </summary>
        private void aaTree_LeafMoved(object sender, EventArgs e) {
            leaves.Clear();
            this.aaTree.Root.AddSubLeafsTo(leaves);
            for (int i = 0; i < leaves.Count; ++i) {
                (leaves[i].Child as Label).Text = (i + 1).ToString();
            }
        }

        private void aaTree_ExternalSideDrop(object sender, EventArgs e) {
            // The -1 text lasts only until the renumbering right after gives the new tile its
            // position number.
            this.aaTree.Insert(GetLabel(-1));
            aaTree_LeafMoved(this, EventArgs.Empty);
        }

        private void pnlTree_Resize(object sender, EventArgs e) {
            Rectangle bounds = pnlTree.ClientRectangle;
            // w is the height that fits the full panel width at the ratio, and h is the width that
            // fits the full height; for example, a 400x400 panel with ratio 16/9 gives w 225,
            // which fits, so the tree sits at Y 87 with height 225.
            int w = (int)Math.Round(bounds.Width / ratio);
            int h = (int)Math.Round(bounds.Height * ratio);
            if (w <= bounds.Height) {
                bounds.Y = (bounds.Bottom - bounds.Top - w) / 2;
                bounds.Height = w;
            } else {
                // Otherwise the full height is kept and the width is trimmed to h and centered
                // horizontally.
                bounds.X = (bounds.Right - bounds.Left - h) / 2;
                bounds.Width = h;
            }
            aaTree.Bounds = bounds;
        }

        private void lbPresets_SelectedIndexChanged(object sender, EventArgs e) {
            int index = lbPresets.SelectedIndex;
            if (index >= 0) {
                Layout layout = lbPresets.Items[index] as Layout;
                // The tree is given the object that Clone returns, not the listed preset item
                // itself.
                ApplyToTree(layout.Clone());
                timerSelection.Start();
            }
        }

        private void timerSelection_Tick(object sender, EventArgs e) {
            // Clearing the selection lets the same preset be clicked again and still raise
            // SelectedIndexChanged; the -1 this causes is skipped by the index check.
            timerSelection.Stop();
            lbPresets.SelectedIndex = -1;
        }

        private void lbPresets_DrawItem(object sender, DrawItemEventArgs e) {
            if (e.Index >= 0) {
                e.DrawBackground();
                // Both paint args objects are shared by all items, so the counter is reset to 1
                // for each preset's tile numbers, and Gfx is cleared after painting so the event's
                // Graphics is not kept.
                LayoutPaintArgs args = ((e.State & DrawItemState.Selected) == 0) ? paintArgsNormal : paintArgsSelected;
                args.LeafCounter = 1;
                args.Gfx = e.Graphics;
                (lbPresets.Items[e.Index] as Layout).Paint(e.Bounds, args);
                args.Gfx = null;
            }
        }

        private void btnOk_Click(object sender, EventArgs e) {
            // The OK button's DialogResult would close the dialog; resetting the form's
            // DialogResult to None keeps it open when the name is taken. The match is exact and
            // case-sensitive.
            if (usedNames.Contains(tbName.Text)) {
                MessageBox.Show(this, Properties.Resources.NameMsgText, Properties.Resources.NameMsgCaption, MessageBoxButtons.OK, MessageBoxIcon.Information);
                this.DialogResult = DialogResult.None;
                tbName.Focus();
            }
        }

        private void btnXml_Click(object sender, EventArgs e) {
            // Writes the current layout as XML to standard output, then ends the line.
            XmlTextWriter xml = new XmlTextWriter(Console.Out);
            SelectedLayout.SaveToXml(xml);
            Console.Out.Write("\n");
        }
        #endregion

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
            if (disposing && labelFont != null) {
                labelFont.Dispose();
                labelFont = null;
            }
        }

        /// <summary>
        /// Text, positions and sizes come from the form's resources through ApplyResources, and OK
        /// and Cancel close the dialog through their DialogResult values.
        /// </summary>
        private void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FormLayout));
            this.btnOk = new Button();
            this.btnCancel = new Button();
            this.label1 = new Label();
            this.tbName = new TextBox();
            this.label2 = new Label();
            this.lbPresets = new ListBox();
            this.pnlTree = new Panel();
            this.btnXml = new Button();
            this.SuspendLayout();
            //
            // btnOk
            //
            resources.ApplyResources(this.btnOk, "btnOk");
            this.btnOk.DialogResult = DialogResult.OK;
            this.btnOk.Name = "btnOk";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new EventHandler(this.btnOk_Click);
            //
            // btnCancel
            //
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            //
            // label1
            //
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            //
            // tbName
            //
            this.tbName.BorderStyle = BorderStyle.FixedSingle;
            resources.ApplyResources(this.tbName, "tbName");
            this.tbName.Name = "tbName";
            //
            // label2
            //
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            //
            // lbPresets
            //
            resources.ApplyResources(this.lbPresets, "lbPresets");
            this.lbPresets.BorderStyle = BorderStyle.FixedSingle;
            this.lbPresets.DrawMode = DrawMode.OwnerDrawFixed;
            this.lbPresets.Name = "lbPresets";
            this.lbPresets.Sorted = true;
            this.lbPresets.DrawItem += new DrawItemEventHandler(this.lbPresets_DrawItem);
            this.lbPresets.SelectedIndexChanged += new EventHandler(this.lbPresets_SelectedIndexChanged);
            //
            // pnlTree
            //
            resources.ApplyResources(this.pnlTree, "pnlTree");
            this.pnlTree.BackColor = Color.Gray;
            this.pnlTree.BorderStyle = BorderStyle.FixedSingle;
            this.pnlTree.Name = "pnlTree";
            this.pnlTree.Resize += new EventHandler(this.pnlTree_Resize);
            //
            // btnXml
            //
            resources.ApplyResources(this.btnXml, "btnXml");
            this.btnXml.Name = "btnXml";
            this.btnXml.UseVisualStyleBackColor = true;
            this.btnXml.Click += new EventHandler(this.btnXml_Click);
            //
            // FormLayout
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.btnXml);
            this.Controls.Add(this.pnlTree);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.tbName);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.lbPresets);
            this.Controls.Add(this.btnOk);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormLayout";
            this.ShowIcon = false;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
