/*
 * Properties dialog of the gauge panel: edits a duplicate container. The tree lists the panel,
 * its dial, linear and numeric gauges with their scales and pointers; the page of the selected
 * element is shown beside it (PanelControl, ScalesControl, PointersControl) next to a preview of
 * the edited container. Gauges are added and removed with the buttons; OK and Apply raise Apply so
 * the view copies the container back.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Dundas.Gauges.WinControl;
using qualelia.Client.View;

namespace qualelia.Views.Gauges
{
    /// <summary>
    /// The form edits the container it is given: it docks that container inside itself as the
    /// preview, so pages and buttons change the caller's object directly.
    /// </summary>
    internal class GaugePropertiesForm : Form
    {
        private GaugeContainer gc;
        private GaugeStyle style;
        private TreeView tree;
        private Panel pagePanel;
        private PanelControl panelPage;
        private ScalesControl scalesPage;
        private PointersControl pointersPage;

        /// <summary>
        /// Raised by both the Apply and the OK button. Cancel does not raise it, yet changes
        /// already made to the container stay in it.
        /// </summary>
        public event EventHandler Apply;

        public GaugePropertiesForm(GaugeContainer gc, GaugeStyle style, IViewHost host)
        {
            this.gc = gc;
            this.style = style;
            Text = Properties.Resources.GaugePanel + " - " + Properties.Resources.Properties;
            Size = new Size(1000, 680);

            tree = new TreeView { Dock = DockStyle.Left, Width = 200, HideSelection = false };
            // Each node's Tag holds the container, a gauge, a scale, a pointer or an indicator;
            // ShowPage chooses the page from its type.
            tree.AfterSelect += (s, e) => ShowPage(e.Node.Tag);

            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            Button apply = new Button { Text = "Apply" };
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            apply.Click += (s, e) => OnApply();
            ok.Click += (s, e) => OnApply();
            buttons.Controls.AddRange(new Control[] { cancel, apply, ok });
            // The bar flows right to left and these are added after Cancel, Apply and OK. The row
            // therefore reads Add dial, Add linear, Add numeric, Remove, OK, Apply, Cancel. The
            // tags c, l and n pick the kind, and the empty tag means remove.
            foreach (string[] add in new[] { new[] { "Remove", "" }, new[] { "Add numeric", "n" }, new[] { "Add linear", "l" }, new[] { "Add dial", "c" } })
            {
                Button b = new Button { Text = add[0], AutoSize = true, Tag = add[1] };
                // The kind is read from the clicked button's Tag rather than captured from the
                // loop.
                b.Click += (s, e) => AddOrRemove((string)((Button)s).Tag);
                buttons.Controls.Add(b);
            }
            AcceptButton = ok;
            CancelButton = cancel;

            pagePanel = new Panel { Dock = DockStyle.Left, Width = 440, AutoScroll = true };
            gc.Dock = DockStyle.Fill;

            // The three pages are built once and reused; ShowPage only swaps which one sits in
            // pagePanel.
            panelPage = new PanelControl(style);
            panelPage.GaugeContainer = gc;
            scalesPage = new ScalesControl();
            pointersPage = new PointersControl(host);

            // Docking is laid out from the last added control backwards. So buttons takes the
            // bottom, tree the left edge, pagePanel the strip beside it, and the container fills
            // the rest.
            Controls.Add(gc);
            Controls.Add(pagePanel);
            Controls.Add(tree);
            Controls.Add(buttons);
            // Selecting the root raises AfterSelect, so the panel page is showing when the form
            // opens.
            FillTree(gc);
        }

        public GaugeContainer GaugeContainer
        {
            get { return gc; }
        }

        public GaugeStyle Style
        {
            get { return style; }
        }

        private void OnApply()
        {
            if (Apply != null)
                Apply(this, EventArgs.Empty);
        }

        /// <summary>
        /// Rebuilds every node from the container and then reselects the node whose Tag is select.
        /// That raises AfterSelect, so the matching page is shown again.
        /// </summary>
        private void FillTree(object select)
        {
            tree.BeginUpdate();
            tree.Nodes.Clear();
            TreeNode root = tree.Nodes.Add(Properties.Resources.GaugePanel);
            root.Tag = gc;
            foreach (CircularGauge g in gc.CircularGauges)
                AddGauge(root, g, g.Name, g.Scales, g.Pointers);
            foreach (LinearGauge g in gc.LinearGauges)
                AddGauge(root, g, g.Name, g.Scales, g.Pointers);
            foreach (NumericIndicator n in gc.NumericIndicators)
                root.Nodes.Add(new TreeNode(n.Name) { Tag = n });
            root.ExpandAll();
            tree.EndUpdate();
            // Falls back to the root when select is null or no longer in the container, for
            // example after a removal.
            tree.SelectedNode = Find(tree.Nodes, select) ?? root;
        }

        /// <summary>
        /// Scale nodes come before pointer nodes under each gauge, so the tree is at most three
        /// levels deep.
        /// </summary>
        private static void AddGauge(TreeNode root, object gauge, string name, System.Collections.IEnumerable scales, System.Collections.IEnumerable pointers)
        {
            TreeNode node = root.Nodes.Add(name);
            node.Tag = gauge;
            foreach (NamedElement s in scales)
                node.Nodes.Add(new TreeNode(s.Name) { Tag = s });
            foreach (NamedElement p in pointers)
                node.Nodes.Add(new TreeNode(p.Name) { Tag = p });
        }

        private static TreeNode Find(TreeNodeCollection nodes, object tag)
        {
            foreach (TreeNode n in nodes)
            {
                // Tags are compared by reference, and a null tag never matches.
                if (n.Tag == tag && tag != null)
                    return n;
                TreeNode f = Find(n.Nodes, tag);
                if (f != null)
                    return f;
            }
            return null;
        }

        private void ShowPage(object element)
        {
            // Clear only detaches the current page without disposing it, which keeps it reusable.
            pagePanel.Controls.Clear();
            if (element is ScaleBase)
            {
                scalesPage.NamedElement = (NamedElement)element;
                pagePanel.Controls.Add(scalesPage);
            }
            else if (element is PointerBase)
            {
                pointersPage.NamedElement = (NamedElement)element;
                pagePanel.Controls.Add(pointersPage);
            }
            else
                pagePanel.Controls.Add(panelPage);
        }

        /// <summary>
        /// Returns the lowest free number. With Dial1 and Dial3 present the next dial is Dial2.
        /// Exists checks every gauge and indicator name.
        /// </summary>
        private string NewName(string prefix)
        {
            int i = 1;
            while (Exists(prefix + i))
                i++;
            return prefix + i;
        }

        private bool Exists(string name)
        {
            foreach (CircularGauge g in gc.CircularGauges) if (g.Name == name) return true;
            foreach (LinearGauge g in gc.LinearGauges) if (g.Name == name) return true;
            foreach (NumericIndicator n in gc.NumericIndicators) if (n.Name == name) return true;
            return false;
        }

        /// <summary>Adds a dial (c), linear gauge (l) or numeric indicator (n), or removes the selected one.</summary>
        private void AddOrRemove(string kind)
        {
            // Counted before adding, so the new gauge takes the next free grid slot. With four
            // existing gauges slot 4 gives X 33.3 and Y 50.
            int count = gc.CircularGauges.Count + gc.LinearGauges.Count + gc.NumericIndicators.Count;
            object added = null;
            if (kind == "c")
            {
                CircularGauge g = new CircularGauge { Name = NewName("Dial") };
                g.Scales.Add(new CircularScale { Name = "Scale1" });
                // The pointer is tied to its scale through the name "Scale1".
                g.Pointers.Add(new CircularPointer { Name = "Pointer1", ScaleName = "Scale1" });
                Place(g.Location, g.Size, count);
                gc.CircularGauges.Add(g);
                // Selecting the new pointer after the rebuild opens the pointer page for it.
                added = g.Pointers[0];
            }
            else if (kind == "l")
            {
                LinearGauge g = new LinearGauge { Name = NewName("Linear") };
                g.Scales.Add(new LinearScale { Name = "Scale1" });
                g.Pointers.Add(new LinearPointer { Name = "Pointer1", ScaleName = "Scale1" });
                Place(g.Location, g.Size, count);
                gc.LinearGauges.Add(g);
                added = g.Pointers[0];
            }
            else if (kind == "n")
            {
                NumericIndicator n = new NumericIndicator { Name = NewName("Numeric") };
                Place(n.Location, n.Size, count);
                // Place sets a height of 50, and the indicator is then capped at 20.
                n.Size.Height = Math.Min(n.Size.Height, 20);
                gc.NumericIndicators.Add(n);
                added = n;
            }
            else if (tree.SelectedNode != null)
            {
                TreeNode node = tree.SelectedNode;
                // Climbs to the child of the root, so a selected scale or pointer removes its
                // whole gauge. With the root selected the Tag is the container, and nothing is
                // removed.
                while (node.Parent != null && node.Parent.Parent != null)
                    node = node.Parent;
                if (node.Tag is CircularGauge) gc.CircularGauges.Remove((CircularGauge)node.Tag);
                else if (node.Tag is LinearGauge) gc.LinearGauges.Remove((LinearGauge)node.Tag);
                else if (node.Tag is NumericIndicator) gc.NumericIndicators.Remove((NumericIndicator)node.Tag);
            }
            // A newly added gauge takes the current preset only when the style index is above 0,
            // and the preset is reapplied to the whole container.
            if (added != null && style.Index > 0)
                style.ApplyTo(gc);
            gc.Invalidate();
            // After a removal added is null, so the root ends up selected.
            FillTree(added);
        }

        /// <summary>Places the n-th gauge in a grid of 3 columns (percent of the container).</summary>
        private static void Place(GaugeLocation loc, GaugeSize size, int n)
        {
            // Three columns of 33.3 percent and rows of 50 percent. n = 4 gives column 1, row 1,
            // that is X 33.3 and Y 50.
            loc.X = (n % 3) * 33.3f;
            loc.Y = (n / 3) * 50f;
            size.Width = 33.3f;
            size.Height = 50f;
        }
    }
}
