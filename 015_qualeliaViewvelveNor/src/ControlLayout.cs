/*
 * Shows the scenario's layouts in an owner-drawn list and lets the user add, edit and delete them;
 * each row paints a tile preview and the layout's name. LoadProperties fills the list with clones
 * of settings.Layouts, and SaveProperties writes clones back, so list edits reach the settings
 * only on save. Add and Edit open a FormLayout dialog and pass it the names already taken, the
 * preset grids, the aspect ratio and both sets of paint arguments; the dialog's result is cloned
 * before it enters the list. The two paint argument sets are built once and reused for every row,
 * and Gfx is set only while a row draws.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using qualelia.View.Utility;

namespace qualelia.View.velveNor
{
    /// <summary>
    /// Properties page listing the scenario's layouts; new and edited layouts go through FormLayout.
    /// </summary>
    internal class ControlLayout : UserControl, IViewPropertyControl
    {
        /// <summary>
        /// Read only by LoadProperties and rewritten only by SaveProperties; the list does not
        /// touch it between those calls.
        /// </summary>
        private ScenarioSettings settings;
        private float ratio;
        private ListBox lbLayouts;
        private Button btnAdd, btnEdit, btnDelete;
        /// <summary>
        /// Normal rows and the selected row each have their own shared argument set; DrawItem picks
        /// one for each row, and FormLayout receives both.
        /// </summary>
        private LayoutPaintArgs paintNormal, paintSelected;

        public ControlLayout(ScenarioSettings settings, float ratio)
        {
            this.settings = settings;
            // Invalid ratios fall back to 4:3, so NaN, 0 or -1 all become about 1.333 before
            // FormLayout sees them.
            this.ratio = float.IsNaN(ratio) || ratio <= 0 ? 4f / 3f : ratio;
            Size = new Size(360, 300);

            lbLayouts = new ListBox();
            lbLayouts.DrawMode = DrawMode.OwnerDrawFixed;
            lbLayouts.ItemHeight = 40;
            lbLayouts.Bounds = new Rectangle(8, 8, 250, 284);
            lbLayouts.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            lbLayouts.DrawItem += new DrawItemEventHandler(lbLayouts_DrawItem);
            // SelectedIndex is -1 when nothing is selected, and that disables both Edit and
            // Delete.
            lbLayouts.SelectedIndexChanged += delegate { btnEdit.Enabled = btnDelete.Enabled = lbLayouts.SelectedIndex >= 0; };
            // Double-click reuses the Edit handler, which ignores the click when nothing is
            // selected.
            lbLayouts.DoubleClick += new EventHandler(btnEdit_Click);

            btnAdd = NewButton(Properties.Resources.img_plus, 8, "Add");
            btnAdd.Click += new EventHandler(btnAdd_Click);
            btnEdit = NewButton(Properties.Resources.img_edit, 38, "Edit");
            btnEdit.Click += new EventHandler(btnEdit_Click);
            btnDelete = NewButton(Properties.Resources.remove_small, 68, "Delete");
            btnDelete.Click += new EventHandler(btnDelete_Click);
            // Both start disabled because the list is empty and nothing is selected until
            // LoadProperties runs.
            btnEdit.Enabled = btnDelete.Enabled = false;
            Controls.AddRange(new Control[] { lbLayouts, btnAdd, btnEdit, btnDelete });

            // NewArgs reads Font, so both argument sets keep the font the control has at
            // construction time.
            paintNormal = NewArgs(SystemColors.WindowText, Color.WhiteSmoke);
            paintSelected = NewArgs(SystemColors.HighlightText, SystemColors.Highlight);
        }

        private Button NewButton(Image image, int top, string text)
        {
            Button b = new Button();
            b.Text = text;
            b.Image = image;
            b.ImageAlign = ContentAlignment.MiddleLeft;
            // Every button sits in the column at x 266, right of the list, and is anchored right
            // so it follows the edge when the control widens; the callers space the tops 30 pixels
            // apart.
            b.Bounds = new Rectangle(266, top, 86, 26);
            b.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            return b;
        }

        private LayoutPaintArgs NewArgs(Color fore, Color back)
        {
            LayoutPaintArgs a = new LayoutPaintArgs();
            a.DrawText = true;
            a.DrawNumbers = true;
            a.Font = Font;
            a.ForePen = new Pen(fore);
            // The side pen uses the text color at alpha 75 of 255, a faint version of the
            // foreground.
            a.SidePen = new Pen(Color.FromArgb(75, fore));
            a.ForeBrush = new SolidBrush(fore);
            a.BackBrush = new SolidBrush(back);
            return a;
        }

        /// <summary>The layouts offered as starting points in FormLayout.</summary>
        public static Layout[] Presets
        {
            get
            {
                // A new array and new group trees are built on every read, so a caller may change
                // the returned layouts without affecting later reads.
                return new Layout[] {
                    new Layout("1 x 1", Grid(1, 1)),
                    new Layout("1 x 2", Grid(1, 2)),
                    new Layout("2 x 1", Grid(2, 1)),
                    new Layout("2 x 2", Grid(2, 2)),
                    new Layout("3 x 3", Grid(3, 3)),
                };
            }
        }

        /// <summary>
        /// Builds a vertical group of rows, each row a horizontal group of leaves, but a single row
        /// is returned on its own: Grid(1, 3) is one horizontal group of three leaves, while
        /// Grid(2, 2) is a vertical group holding two horizontal groups of two. With zero rows the
        /// empty vertical group is returned.
        /// </summary>
        private static AAGroup Grid(int rows, int columns)
        {
            AAGroup root = new AAGroup(Align.Vertical);
            for (int r = 0; r < rows; r++)
            {
                AAGroup row = new AAGroup(Align.Horizontal);
                for (int c = 0; c < columns; c++)
                    row.Add(new AALeaf(null, row, null));
                if (rows == 1)
                    return row;
                root.Add(row);
            }
            return root;
        }

        /// <summary>
        /// Layouts are compared by reference, so the layout being edited is left out and may keep
        /// its own name in the dialog.
        /// </summary>
        private List<string> UsedNames(Layout except)
        {
            List<string> names = new List<string>();
            foreach (Layout l in lbLayouts.Items)
                if (l != except)
                    names.Add(l.Name);
            return names;
        }

        /// <summary>
        /// Returns a clone of the dialog's chosen layout on OK and null for any other result; the
        /// dialog is disposed either way.
        /// </summary>
        private Layout EditLayout(Layout layout, Layout except)
        {
            using (FormLayout dlg = new FormLayout(layout, UsedNames(except), Presets, ratio, paintNormal, paintSelected))
            {
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    Layout result = dlg.SelectedLayout.Clone();
                    return result;
                }
            }
            return null;
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            // A new layout starts with an empty name and a single leaf, and because nothing is
            // excluded, every listed name counts as taken.
            Layout l = EditLayout(new Layout("", Grid(1, 1)), null);
            if (l != null)
            {
                lbLayouts.Items.Add(l);
                lbLayouts.SelectedItem = l;
            }
        }

        private void btnEdit_Click(object sender, EventArgs e)
        {
            int index = lbLayouts.SelectedIndex;
            if (index >= 0)
            {
                Layout old = lbLayouts.Items[index] as Layout;
                // The dialog works on a clone, so Cancel leaves the listed layout untouched; the
                // original is passed as the exclusion so its own name is not reported as taken.
                Layout l = EditLayout(old.Clone(), old);
                if (l != null)
                {
                    // Replacing at the same index keeps the list order, and reselecting restores
                    // the selection after the replacement.
                    lbLayouts.Items[index] = l;
                    lbLayouts.SelectedIndex = index;
                }
            }
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            int index = lbLayouts.SelectedIndex;
            if (index >= 0)
            {
                lbLayouts.Items.RemoveAt(index);
                // Selects the item that moved into the freed slot, or the new last item: removing
                // index 2 of 3 items selects index 1. Deleting the only item sets -1, which clears
                // the selection and disables Edit and Delete.
                lbLayouts.SelectedIndex = Math.Min(index, lbLayouts.Items.Count - 1);
            }
        }

        private void lbLayouts_DrawItem(object sender, DrawItemEventArgs e)
        {
            // A negative index carries no item, so nothing is drawn for it.
            if (e.Index >= 0)
            {
                e.DrawBackground();
                LayoutPaintArgs args = ((e.State & DrawItemState.Selected) == 0) ? paintNormal : paintSelected;
                // The args object is shared by all rows, so tile numbering restarts at 1 for each
                // row; Gfx is cleared after drawing so the shared args keep no graphics object
                // between paints.
                args.LeafCounter = 1;
                args.Gfx = e.Graphics;
                (lbLayouts.Items[e.Index] as Layout).Paint(e.Bounds, args);
                args.Gfx = null;
            }
        }

        public void LoadProperties()
        {
            lbLayouts.Items.Clear();
            foreach (Layout l in settings.Layouts)
                lbLayouts.Items.Add(l.Clone());
        }

        public void SaveProperties()
        {
            // Saving replaces the whole collection with clones, so later edits in the list don't
            // reach the saved layouts.
            settings.Layouts.Clear();
            foreach (Layout l in lbLayouts.Items)
                settings.Layouts.Add(l.Clone());
        }

        public void CancelProperties()
        {
        }

        public void CloseProperties()
        {
        }
    }
}
