/*
 * Editor of a colour axis's ColorList: one row per colour with its position; a double click on a
 * row chooses a new colour. SetRange moves the positions to a new value range.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace qualelia.View.GraphMan
{
    /// <summary>
    /// The rows only hold indices 0..Count-1; each paint reads the colour and position straight
    /// from the ColorList, so a change to a colour only needs an Invalidate.
    /// </summary>
    public class ColorListCtrl : UserControl
    {
        private ColorList list;
        private ListBox listBox;

        public ColorListCtrl(ColorList list)
        {
            this.list = list;
            listBox = new ListBox();
            listBox.Dock = DockStyle.Fill;
            // OwnerDrawFixed leaves all row painting to listBox_DrawItem.
            listBox.DrawMode = DrawMode.OwnerDrawFixed;
            listBox.DrawItem += new DrawItemEventHandler(listBox_DrawItem);
            listBox.DoubleClick += new EventHandler(listBox_DoubleClick);
            Controls.Add(listBox);
            FillList();
        }

        public ColorList List
        {
            get { return list; }
        }

        public bool UsePositions
        {
            get { return list.UsePositions; }
            // Positions are drawn only when UsePositions is set, so the rows are repainted after
            // it changes.
            set { list.UsePositions = value; listBox.Invalidate(); }
        }

        public void SetRange(float min, float max)
        {
            list.UpdateRange(min, max);
            // Rebuilds the rows from the list after the range update.
            FillList();
        }

        private void FillList()
        {
            listBox.Items.Clear();
            for (int i = 0; i < list.Colors.Count; i++)
                listBox.Items.Add(i);
        }

        private void listBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            // The ListBox can request drawing with index -1, for example when it is empty; such
            // calls draw nothing.
            if (e.Index < 0 || e.Index >= list.Colors.Count)
                return;
            e.DrawBackground();
            // A 40-pixel colour swatch at the left of each row; the position text follows 6 pixels
            // to its right.
            Rectangle swatch = new Rectangle(e.Bounds.X + 2, e.Bounds.Y + 1, 40, e.Bounds.Height - 3);
            // Colors holds ARGB integers.
            using (SolidBrush brush = new SolidBrush(Color.FromArgb(list.Colors[e.Index])))
                e.Graphics.FillRectangle(brush, swatch);
            e.Graphics.DrawRectangle(Pens.Black, swatch);
            // Draws a position only when one exists for this row, formatted in the current
            // culture.
            if (list.UsePositions && e.Index < list.Positions.Count)
                e.Graphics.DrawString(list.Positions[e.Index].ToString(CultureInfo.CurrentCulture), e.Font, SystemBrushes.ControlText, swatch.Right + 6, e.Bounds.Y);
            e.DrawFocusRectangle();
        }

        private void listBox_DoubleClick(object sender, EventArgs e)
        {
            // Double-clicking with no selection gives -1 and does nothing.
            int index = listBox.SelectedIndex;
            if (index < 0)
                return;
            using (ColorDialog dlg = new ColorDialog())
            {
                dlg.Color = Color.FromArgb(list.Colors[index]);
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    // Writes the ARGB value straight into the shared ColorList that List also
                    // returns.
                    list.Colors[index] = dlg.Color.ToArgb();
                    listBox.Invalidate();
                }
            }
        }
    }
}
