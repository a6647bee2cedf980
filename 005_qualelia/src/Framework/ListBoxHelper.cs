/*
 * ListBoxHelper: sizes a drop-down list box of a property-grid editor to its items (at most 12
 * rows shown; more scroll).
 */
using System;
using System.Windows.Forms;

public static class ListBoxHelper
{
    public static void AdjustHeight(ListBox listBox)
    {
        int rows = Math.Max(1, Math.Min(listBox.Items.Count, 12));
        listBox.Height = rows * listBox.ItemHeight + 4;
    }
}
